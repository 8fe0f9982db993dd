/*
 * Plays the game through the console player as a user would. A test launches to Title, clicks
 * buttons, taps or flicks the Bentoh box, and advances game time frame by frame. It then asserts
 * on loaded scenes, labels, sprites, active objects and music. Helpers read live state from
 * Engine, and reach private fields by reflection. Until counts the frames it runs, so timings can
 * be checked against ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ConsolePlayer;
using External;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game's jobs tried as a new user would, through the player's scenes, frames and inputs.
/// </summary>
public class GameTests : GameTest {
  /// <summary>
  /// One frame of game time, about 1/60 s.
  /// </summary>
  const string Frame = "wait 0.017";

  public GameTests() {
    // The engine's Random is static; reseeding it for each test makes box types and the continue
    // lottery repeat from run to run.
    UnityEngine.Random.InitState(7);
  }

  // --- Jobs

  [Fact]
  public void Boot_OpensTitleAfterTheSplashWithTheSavedHighScore() {
    // Saved before Start so that the player reads it while booting.
    EncryptedPlayerPrefs.SaveInt(AppDefine.KeyHighScore, 42, true);
    Start();
    // 0.9 s is still inside the one-second splash, so Boot is the loaded scene.
    Run("wait 0.9");
    Assert.Equal("Boot", Scene);
    // Title must follow within 0.05 to 0.2 s of that, right after the splash ends at 1 s.
    Assert.InRange(Until(() => Scene == "Title"), 0.05f, 0.2f);
    Run(Frame);
    Assert.Equal("42", Label("HighScoreText"));
  }

  [Fact]
  public void Title_ButtonsBirdsMusicAndBanner() {
    // A first launch, so StartButton at the end leads to Help rather than to Game.
    Launch(first: true);
    Assert.Equal("OutGame", Bgm());
    Assert.Contains("[ad] show banner 0", Output());
    Click("TwitterButton");
    Assert.Contains("[OpenURL] " + AppDefine.NorveZaTwitterLink, Output());
    Assert.Equal("Title", Scene);

    var birds = new[] { "BirdParticle", "CreditBirdAnimation" };
    // Neither bird shows at first; the loop records a bird once it has been seen active and then
    // inactive, and stops when both have come and gone or after 20 s.
    Assert.DoesNotContain(birds, Active);
    var came = new HashSet<string>();
    var went = new HashSet<string>();
    Until(() => {
      foreach (var bird in birds) {
        if (Active(bird)) came.Add(bird);
        else if (came.Contains(bird)) went.Add(bird);
      }
      return went.Count == birds.Length;
    }, 20f);
    Assert.Equal(birds.Length, went.Count);

    Click("HelpButton");
    Assert.Equal("Help", Scene);
    Assert.Contains("[ad] hide banner 0", Output());
    Run("load Title", Frame);
    Click("CreditButton");
    Assert.Equal("Credit", Scene);
    Run("load Title", Frame);
    Click("StartButton");
    Assert.Equal("Help", Scene);
  }

  [Fact]
  public void Title_OnALaterLaunchStartsTheGameWithItsDataReset() {
    // A later launch, so StartButton goes straight to Game.
    Launch();
    Click("StartButton");
    Assert.Equal("Game", Scene);
    SellUntil(1);
    LetTimeOut();
    ShowResults();
    Click("TitleButton");
    Click("StartButton");
    Assert.Equal("Game", Scene);
    Run("wait 0.1");
    // A new game after Title starts with sales at zero and the tutorial taps refilled.
    Assert.Equal("0", Label("SalesText"));
    Assert.Equal(AppDefine.TutorialTapNum, GameCommonManager.instance.tutorialTapCount);
  }

  [Fact]
  public void Help_NextStartAndCancel() {
    Launch(first: true);
    Click("StartButton");
    Assert.True(Active("NextButton"));
    Assert.False(Active("StartButton"));
    Click("NextButton");
    Assert.False(Active("BG1"));
    Assert.True(Active("StartButton"));
    Click("CancelButton");
    Assert.Equal("Title", Scene);

    Click("StartButton");
    Click("NextButton");
    Click("StartButton");
    Assert.Equal("Game", Scene);
    Run("load Title", Frame);
    Click("StartButton");
    // Starting from Help marked the first launch done, so StartButton now skips Help; after Quit
    // saves the prefs and Start reloads them, it still does.
    Assert.Equal("Game", Scene);
    Quit();
    Start();
    Run("wait 1.2");
    Click("StartButton");
    Assert.Equal("Game", Scene);
  }

  [Fact]
  public void Credit_PlaysItsMusicThenReturnsToTitle() {
    Launch();
    Click("CreditButton");
    Assert.Equal("Credit", Scene);
    Assert.Equal("Credit", Bgm());
    // Credit returns to Title on its own about 4 s after opening.
    Assert.InRange(Until(() => Scene == "Title"), 3.8f, 4.2f);
  }

  [Fact]
  public void Game_OpensCountsDownSellsThrowsAwayAndRunsTheGauge() {
    Launch();
    Click("StartButton");
    Run("wait 0.25");
    // Partway through the opening, the shutter is between closed (0) and fully open (1920, the
    // screen height).
    Assert.InRange(ShutterY(), 1f, 1919f);
    Run("wait 0.3");
    Assert.Equal(1920f, ShutterY());
    Assert.True(Active("CountdownTelop(Clone)"));
    Assert.Contains("[audio] CountDown", Output());
    // The box is ready about 3.1 to 3.4 s later, once the countdown has run.
    Assert.InRange(Until(() => Box.isStandby), 3.1f, 3.4f);

    float fill = Gauge.fillAmount;
    Run("wait 1");
    // The gauge loses a third of its fill per second of game time, checked to two decimals.
    Assert.Equal(fill - 1f / 3f, Gauge.fillAmount, 2);

    bool sold = false, thrown = false;
    // Boxes are dealt until one has been sold and one thrown away, in whatever order the seeded
    // random gives.
    while (!sold || !thrown) {
      var box = Standby();
      int sales = Sales;
      if (box.type == Bentoh.Type.Sale) {
        // The tutorial hint shows only on the first box of each kind.
        if (!sold) Assert.True(Active("TutorialTap(Clone)"));
        Run("tap Bentoh");
        Assert.Equal(sales + 1, Sales);
        Assert.True(Active("MoneyEffect01(Clone)"));
        Assert.False(Active("TutorialTap(Clone)"));
        sold = true;
      } else {
        if (!thrown) Assert.True(Active("TutorialFlick(Clone)"));
        Run("flick Bentoh right");
        Assert.Equal(sales, Sales);
        Assert.False(Active("TutorialFlick(Clone)"));
        thrown = true;
      }
      Assert.False(Box.isStandby);
      Standby();
      Assert.Equal("Game", Scene);
    }
  }

  [Fact]
  public void Game_EachFailureShowsItsEffectClosesTheShutterAndOpensResult() {
    Launch();
    Click("StartButton");
    // All three failure kinds run in one session, with RetryButton starting the next game.
    foreach (var kind in new[] { GameController.FailedType.Sale, GameController.FailedType.Disposal, GameController.FailedType.Time }) {
      if (kind == GameController.FailedType.Time) {
        Standby();
        Until(() => Gauge.fillAmount == 0f);
      } else {
        // Disposal needs a good box thrown away, Sale needs a bad box tapped. For Disposal, good
        // is true, so boxes that are not Sale are dealt correctly until a Sale box stands by, and
        // that box is then flicked.
        var good = kind == GameController.FailedType.Disposal;
        while ((Standby().type == Bentoh.Type.Sale) != good) Deal();
        Run(good ? "flick Bentoh right" : "tap Bentoh");
      }
      bool scream = false, failed = false, closed = false;
      // The flags latch with |= because the effects may be gone by the time Result opens.
      float seconds = Until(() => {
        scream |= Active("ScreamEffect(Clone)");
        failed |= Active("FailedEffect(Clone)");
        closed |= Scene == "Game" && ShutterY() == 0f && Image("Shutter") == "ShutterClosed";
        return Scene == "Result";
      });
      Assert.Equal(kind == GameController.FailedType.Sale, scream);
      Assert.Equal(kind == GameController.FailedType.Disposal, failed);
      Assert.True(closed);
      // The shutter takes 0.5 s; the scream and failed effects 1.5 s before it.
      bool time = kind == GameController.FailedType.Time;
      // A time-out only closes the shutter, so 0.5 to 0.7 s; the other failures add 1.5 s of
      // effect first, so 2 to 2.5 s.
      Assert.InRange(seconds, time ? 0.5f : 2f, time ? 0.7f : 2.5f);
      ShowResults();
      Click("RetryButton");
    }
  }

  [Fact]
  public void Levels_TelopAndSceneryAtEachTargetAndSpaceAtTheTop() {
    Launch();
    Click("StartButton");
    var telop = Find("TelopLevelup").GetComponent<CanvasGroup>();
    for (int level = 2; level <= 5; level++) {
      // Each level starts at five more sales: levels 2 to 5 at 5, 10, 15 and 20.
      int target = (level - 1) * 5;
      SellUntil(target - 1);
      Assert.Equal(level - 1, GameLevelManager.instance.currLevel);
      Assert.Equal(0f, telop.alpha);
      SellUntil(target);
      // The telop shows within 0.1 s while the old scenery stays; the background switches within
      // 1.2 s.
      Until(() => telop.alpha == 1f, 0.1f);
      Assert.Equal(1f, telop.alpha);
      AssertScenery(level - 1);
      Until(() => Image("Background") == "Background0" + level, 1.2f);
      AssertScenery(level);
      // Only level 5 changes the music to Cosmos and adds the floating bird and alien.
      Assert.Equal(level == 5 ? "Cosmos" : "InGame", Bgm());
      Assert.Equal(level == 5, Active("FloatingBird(Clone)"));
      Assert.Equal(level == 5, Active("FloatingAlien(Clone)"));
    }
  }

  [Fact]
  public void Result_ShowsScoresAndConfettiSavesTheHighScoreRetriesAndGoesToTitle() {
    Launch();
    Click("StartButton");
    SellUntil(1);
    LetTimeOut();
    ShowResults();
    Assert.Equal("1", Label("ScoreText"));
    Assert.Equal("1", Label("HighScoreText"));
    // A score of 1 beats the high score on this launch, so confetti shows.
    Assert.True(Active("Confetti"));

    Click("RetryButton");
    Assert.Equal("Game", Scene);
    Assert.Equal("0", Label("SalesText"));
    Assert.Equal(1, GameLevelManager.instance.currLevel);
    LetTimeOut();
    ShowResults();
    Assert.Equal("0", Label("ScoreText"));
    Assert.Equal("1", Label("HighScoreText"));
    // The retry scores 0, so the high score stays 1 and no confetti shows.
    Assert.False(Active("Confetti"));

    Click("TitleButton");
    Assert.Equal("Title", Scene);
    Quit();
    Start();
    Run("wait 1.2");
    // After Quit and Start, the label is filled from the saved prefs.
    Assert.Equal("1", Label("HighScoreText"));
  }

  // --- Rules

  [Theory]
  [InlineData(4, 1)]
  [InlineData(5, 2)]
  [InlineData(6, 2)]
  [InlineData(19, 4)]
  [InlineData(20, 5)]
  [InlineData(25, 5)]
  [InlineData(99, 5)]
  public void Level_FromSalesAtAndAroundATarget(int sales, int level) {
    Launch();
    // Game is loaded directly; one frame lets GameLevelManager start.
    Run("load Game", "wait 0.1");
    var levels = GameLevelManager.instance;
    // CheckLevel is true only when the level changes. Sales of 19 give level 4 (19 / 5 + 1), 99
    // stops at 5, and 4 stays at 1, so it returns false.
    Assert.Equal(level > 1, levels.CheckLevel(sales));
    Assert.Equal(level, levels.currLevel);
    // Asking again with the same sales changes nothing.
    Assert.False(levels.CheckLevel(sales));
  }

  [Fact]
  public void Standby_FirstBoxAfterALevelUpWaitsThePreviousLevelsTimeTheSecondTheMidpoint() {
    Launch();
    Click("StartButton");
    // The box's wait time is a private field, read by reflection.
    var field = typeof(Bentoh).GetField("m_standbyTime", BindingFlags.Instance | BindingFlags.NonPublic);
    var times = new Dictionary<int, List<float>> { [2] = new List<float>(), [3] = new List<float>() };
    // Records the wait of each box dealt at levels 2 and 3 until level 3 has three.
    while (times[3].Count < 3) {
      var box = Standby();
      int level = GameLevelManager.instance.currLevel;
      if (times.ContainsKey(level)) times[level].Add((float)field.GetValue(box));
      Deal();
    }
    // At level 2, the first box waits level 1's 3 s, the second waits 2.75 s (midway to 2.5), and
    // the third waits level 2's own 2.5 s; level 3 repeats this from 2.5 down to 2.
    Assert.Equal(new[] { 3f, 2.75f, 2.5f }, times[2].Take(3));
    Assert.Equal(new[] { 2.5f, 2.25f, 2f }, times[3].Take(3));
  }

  [Theory]
  [InlineData(2, false)]
  [InlineData(1, true)]
  public void HighScore_OnlyWhenStrictlyHigher(int saved, bool isNew) {
    EncryptedPlayerPrefs.SaveInt(AppDefine.KeyHighScore, saved, true);
    Launch();
    Click("StartButton");
    SellUntil(2);
    LetTimeOut();
    ShowResults();
    Assert.Equal(isNew, Active("Confetti"));
    Assert.Equal("2", Label("HighScoreText"));
    Assert.Equal(2, EncryptedPlayerPrefs.LoadInt(AppDefine.KeyHighScore));
  }

  // --- Helpers

  static string Scene => string.Join(",", Engine.loadedScenes);
  static Bentoh Box => Find("Bentoh").GetComponent<Bentoh>();
  static Image Gauge => Find("TimeGauge").GetComponent<Image>();
  static int Sales => int.Parse(Label("SalesText"));
  static string Label(string name) => Find(name).GetComponent<Text>().text;
  /// <summary>
  /// Null when the image has no sprite.
  /// </summary>
  static string Image(string name) => Find(name).GetComponent<Image>().sprite?.name;
  /// <summary>
  /// The shutter's y position is 0 when closed and the screen height when open.
  /// </summary>
  static float ShutterY() => ((RectTransform)Find("Shutter").transform).anchoredPosition3D.y;
  /// <summary>
  /// True when any object of that name is active, clones included.
  /// </summary>
  static bool Active(string name) => Engine.objects.Any(o => o.name == name && Engine.IsActive(o));

  static string Bgm() {
    // The music source is private to SoundManager; "-" means nothing is playing.
    var bgm = (AudioSource)typeof(SoundManager).GetField("m_bgmSrc", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SoundManager.instance);
    return bgm.isPlaying ? bgm.clip.name : "-";
  }

  /// <summary>Starts the player (a first launch or a later one) and waits for Title.</summary>
  void Launch(bool first = false) {
    // On a later launch StartUp is saved as false first, so Title skips Help.
    if (!first) EncryptedPlayerPrefs.SaveBool(AppDefine.KeyStartUp, false, true);
    Start();
    // 1.2 s clears the one-second splash and the load of Title.
    Run("wait 1.2");
    Assert.Equal("Title", Scene);
  }

  /// <summary>Runs frames until done holds (or the limit); the seconds that took.</summary>
  float Until(Func<bool> done, float limit = 10f) {
    int frames = 0;
    // Stops at the limit too; the elapsed time is returned either way, 0 if done already holds, so
    // callers assert afterwards.
    while (!done() && frames * Player.FrameTime < limit) {
      Run(Frame);
      frames++;
    }
    return frames * Player.FrameTime;
  }

  /// <summary>Clicks a button, then runs a frame so that a scene it opens has started.</summary>
  void Click(string button) {
    Run("click " + button, Frame);
  }

  Bentoh Standby() {
    Until(() => Box.isStandby);
    Assert.True(Box.isStandby);
    return Box;
  }

  /// <summary>Deals the next box right: a good one is sold, a bad one thrown away.</summary>
  void Deal() {
    // A box of type Sale is tapped and any other is flicked right; both are the correct moves, so
    // neither fails the game.
    Run(Standby().type == Bentoh.Type.Sale ? "tap Bentoh" : "flick Bentoh right");
  }

  /// <summary>
  /// Sales rise only when Sale boxes are tapped; the others are thrown away until the label reaches
  /// the target.
  /// </summary>
  void SellUntil(int sales) {
    while (Sales < sales) Deal();
  }

  void LetTimeOut() {
    // After the box stands by, no input is given, so the gauge runs out and Result opens.
    Standby();
    Until(() => Scene == "Result");
    Assert.Equal("Result", Scene);
  }

  /// <summary>Skips the continue offer when the lottery made one.</summary>
  void ShowResults() {
    Run(Frame);
    // BaseMovie is the continue offer; ResultButton skips it to reach the scores.
    if (Active("BaseMovie")) Click("ResultButton");
    Assert.True(Active("BaseResult"));
  }

  void AssertScenery(int level) {
    // "00" pads the level, so level 3 expects names such as Background03 and Desk03.
    string n = level.ToString("00");
    var param = GameProductionManager.instance.GetParam(level);
    Assert.Equal("Background" + n, Image("Background"));
    Assert.Equal("Desk" + n, Image("Desk"));
    Assert.Equal("Sale" + n, Image("SaleImage"));
    Assert.Equal("Mask" + n, Image("Mask1"));
    Assert.Equal("Mask" + n, Image("Mask2"));
    Assert.StartsWith("Chara" + n, Find("Body").GetComponent<SpriteRenderer>().sprite.name);
    Assert.Equal("Parts" + n, Find("Parts").GetComponent<SpriteRenderer>().sprite.name);
    Assert.Equal(param.saleColor, Find("SaleImage").GetComponent<Image>().color);
    Assert.Equal(param.saleNumColor, Find("SalesText").GetComponent<Text>().color);
  }
}
