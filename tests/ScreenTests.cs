/*
 * Drives the game through a console player with scripted commands (click, tap, flick, wait, call,
 * load, show) and checks its printed output, scene objects and component fields. Most tests call
 * Start, walk Title and Help into a round with ToGame, and end the round with SellThenTimeOut,
 * which seeds UnityEngine.Random just before the round runs out so the continue lottery comes out
 * the same every run. Output is called before a step to discard earlier text, so each check sees
 * only what the following commands printed. Show, WaitFor, Active, Commons and Field read state
 * from the engine, or from private fields through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

/// <summary>
/// The result screen (continue, video error, share), sound, the sample scene, screen sizes, the
/// logger switch and the common object, each tried through the player as a new user would.
/// </summary>
public class ScreenTests : GameTest {
  // Seeds of UnityEngine.Random for the lottery at the end of a level-1 round.
  const int OfferSeed = 1;
  const int NoOfferSeed = 2;
  /// <summary>
  /// Exact text expected in SystemWindow when the video cannot be prepared.
  /// </summary>
  const string MovieErrorText = "ネットワークに\n接続できないため\n動画広告の再生に\n失敗しました。";

  [Fact]
  public void Continue_PlaysTheVideoAndTheRoundGoesOnFromTheKeptScore() {
    Start();
    ToGame();
    // Selling two boxes on the offering seed ends on the movie panel, with no result or share
    // button yet.
    SellThenTimeOut(2, OfferSeed);
    Assert.True(Active("BaseMovie"));
    Assert.False(Active("BaseResult"));
    Assert.False(Active("ShareButton"));
    Output();

    // The short wait lets the ad print its line and the Game scene load again.
    Run("click ContinueButton", "wait 0.1");
    string output = Output();
    Assert.Contains("[ad] video plays", output);
    Assert.Contains("scenes: Game", Show());
    // 4.4 seconds lets the first box slide in; the sales counter still shows the 2 kept from
    // before.
    Run("wait 4.4");
    Assert.Equal("2", Find("SalesText").GetComponent<Text>().text);

    // The same seed would offer again; after a continue it must not.
    SellThenTimeOut(1, OfferSeed);
    Assert.False(Active("BaseMovie"));
    Assert.True(Active("BaseResult"));
    // The 2 kept sales plus 1 new sale give a score of 3.
    Assert.Equal("3", Find("ScoreText").GetComponent<Text>().text);
  }

  [Fact]
  public void Continue_UnpreparedVideoShowsTheNetworkMessageAndResultButtonShowsResults() {
    Start();
    ToGame();
    SellThenTimeOut(1, OfferSeed);
    // The flag is set only after the round has ended, so the continue press is the first thing to
    // meet the unprepared video.
    AdfurikunMovieInterstitialUtility.unpreparedForTest = true;
    Output();

    Run("click ContinueButton");
    Assert.Equal(MovieErrorText, Find("SystemWindow").GetComponent<Text>().text);
    Output();
    // The other buttons do nothing while the window is open.
    Run("click ContinueButton", "click ResultButton", "wait 0.1");
    Assert.DoesNotContain("[audio]", Output());
    Assert.True(Active("BaseMovie"));
    Run("click CancelButton");
    Assert.Contains("[audio] ButtonCancel", Output());
    Assert.False(Active("SystemWindow"));
    // OK closes the window as well as Cancel does.
    Run("click ContinueButton", "click OkButton");
    Assert.False(Active("SystemWindow"));

    Run("click ResultButton");
    Assert.False(Active("BaseMovie"));
    Assert.True(Active("BaseResult"));
    Assert.True(Active("ShareButton"));
    // Without a continue the score is just the single sale.
    Assert.Equal("1", Find("ScoreText").GetComponent<Text>().text);
    string output = Output();
    Assert.DoesNotContain("[ad] video plays", output);
    Assert.DoesNotContain("scenes: Game", Show());
  }

  [Fact]
  public void ShareButton_CopiesThePictureOfTheLastBoxAndSharesIt() {
    Start();
    ToGame();
    // The non-offering seed goes straight to the results, so the share button can be pressed at
    // once.
    string lastBox = SellThenTimeOut(1, NoOfferSeed);
    Assert.Equal(lastBox, GameCommonManager.instance.shareSpriteName);
    Output();

    Run("click ShareButton");
    // The picture is copied in the background, so frames run until the share line appears.
    string output = WaitFor("[share]");
    // The share picture is found by swapping Bento for Share in the box's sprite name, so a box
    // named Bento3 would map to Texture/Share3.png.
    string picture = Path.Combine(Application.streamingAssetsPath, "Texture", lastBox.Replace("Bento", "Share") + ".png");
    string copy = Application.temporaryCachePath + "/azaben.png";
    // The printed line carries the copy's path and the byte length of the source picture.
    Assert.Contains($"[share] まごころ込めて販売中！ #アザ弁 https://twitter.com/example_studio {copy} ({new FileInfo(picture).Length} bytes)", output);
    Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(copy));
  }

  [Fact]
  public void Sound_BgmFadesInAndOutAndSesTakeTheSourcesInTurnUntilStopped() {
    Start();
    // At 1.2 seconds the title music is still fading in; half a second later it is at full volume.
    Run("wait 1.2");
    var bgm = Field<AudioSource>("m_bgmSrc");
    Assert.Equal("OutGame", bgm.clip.name);
    Assert.InRange(bgm.volume, 0.2f, 0.45f);
    Run("wait 0.5");
    Assert.Equal(1f, bgm.volume);
    // StopBgm fades out: a quarter second in, the music still plays at about half volume, and it
    // has stopped by 0.55 seconds.
    Run("call SoundManager.StopBgm", "wait 0.25");
    Assert.True(bgm.isPlaying);
    Assert.InRange(bgm.volume, 0.4f, 0.6f);
    Run("wait 0.3");
    Assert.False(bgm.isPlaying);

    // Two clicks play ButtonDecide twice, then Money and Result follow. The expected order shows
    // the sources are taken in turn, with Result landing in the first source.
    Run("click TwitterButton", "click TwitterButton", "call SoundManager.PlaySe Money", "call SoundManager.PlaySe Result");
    var se = Field<List<AudioSource>>("m_seSrc");
    Assert.Equal(new[] { "Result", "ButtonDecide", "ButtonDecide", "Money" }, se.Select(s => s.clip.name));
    Assert.All(se, s => Assert.True(s.isPlaying));
    // StopSe with an id stops only the sources playing that clip and leaves the others running.
    Run("call SoundManager.StopSe " + (int)SoundManager.SeId.ButtonDecide);
    Assert.Equal(new[] { true, false, false, true }, se.Select(s => s.isPlaying));
    Run("call SoundManager.StopSeAll");
    Assert.All(se, s => Assert.False(s.isPlaying));
  }

  [Fact]
  public void Samples_ShowDeviceLinesCountDownAndSwitchAnimations() {
    Start();
    Run("load Samples", "wait 0.1");
    var lines = Find("TerminalInfoText").GetComponent<Text>().text.Split('\n');
    // Four lines: a 16-digit hex ID, generation, OS version and API level.
    Assert.Equal(4, lines.Length);
    Assert.Matches("^ID : [0-9a-f]{16}$", lines[0]);
    Assert.Equal("Generation : Console Player", lines[1]);
    Assert.Equal("SystemVersion : " + Environment.OSVersion.Version, lines[2]);
    Assert.Equal("API Level : 34", lines[3]);

    var countdown = Find("CountdownText").GetComponent<Text>();
    Run("call UICountdownText.StartCountdown 3");
    var shown = new List<string> { countdown.text };
    for (int i = 0; i < 5; i++) {
      // Samples are taken at 0, 0.5, 1.5, 2.5, 3.5 and 4.5 seconds, so the count shows 3 twice,
      // then the closing message, then nothing.
      Run(i == 0 ? "wait 0.5" : "wait 1");
      shown.Add(countdown.text);
    }
    Assert.Equal(new[] { "3", "3", "2", "1", "はじめ！", "" }, shown);

    var animation = Find("SimpleAnimationTest").GetComponent<SimpleAnimation>();
    Run("call SimpleAnimationTest.Change Jump");
    Assert.True(animation.IsPlaying("Jump"));
    Output();
    // An unknown clip logs an error and leaves the current animation playing.
    Run("call SimpleAnimationTest.Change Walk");
    Assert.Contains("[error] Walkというアニメーションがありません!", Output());
    Assert.True(animation.IsPlaying("Jump"));
  }

  [Fact]
  public void Screen_WideScreenMatchesHeightAndTallScreenShrinksTheCharacter() {
    // A 1536x2048 screen is wide enough for the canvas to match height (1.0), while the default
    // size matches width (0.0).
    Start(1536, 2048);
    Run("wait 1.2");
    Assert.Contains("Canvas: match 1.0", Show());

    Start();
    Run("wait 1.2");
    Assert.Contains("Canvas: match 0.0", Show());

    // A 1080x2400 screen is tall enough that the character is scaled to 0.8 and moved down to y =
    // -1.6.
    Start(1080, 2400);
    ToGame();
    Assert.Contains("Character: scale 0.80", Show());
    Assert.Equal(-1.6f, Find("Character").transform.localPosition.y, 3);
  }

  [Fact]
  public void LoggerDisable_OnLogsNothing() {
    Engine.RegisterScene("LoggerTest", () => {
      var logger = new GameObject("LoggerDisable").AddComponent<LoggerDisable>();
      // The disable flag is private, so it is switched on through reflection.
      typeof(LoggerDisable).GetField("disable", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(logger, true);
    });
    Start();
    Run("load LoggerTest");
    // Boot's LoggerDisable is off: the banner set-up logs in the first frame.
    Assert.Contains("[log] InitBanner", Output());

    // Once the flagged logger is loaded, the banner still shows but nothing is logged.
    Run("load Title", "wait 0.1");
    string output = Output();
    Assert.Contains("[ad] show banner 0", output);
    Assert.DoesNotContain("[log]", output);
  }

  [Fact]
  public void CreateGameCommon_CreatesTheObjectOnlyWhenThereIsNone() {
    // Resetting and registering scenes without Start means Boot never runs, so Samples begins with
    // no GameCommon.
    Engine.Reset();
    ConsolePlayer.Scenes.Register();
    Run("load Samples");
    Assert.Equal(0, Commons());
    Run("call GameCommonManager.CreateGameCommon");
    Assert.Equal(1, Commons());
    Assert.Equal("GameCommon", GameCommonManager.instance.gameObject.name);
    Run("call GameCommonManager.CreateGameCommon");
    Assert.Equal(1, Commons());

    // After a normal Start, Boot has already made the object, so the call adds none.
    Start();
    Run("call GameCommonManager.CreateGameCommon");
    Assert.Equal(1, Commons());
  }

  [Fact]
  public void ContinueLottery_OffersWithinTheLevelsRangeAndNeverAfterAContinue() {
    Start();
    var common = GameCommonManager.instance;
    // Over 4000 seeded draws, level 3 offers a continue 20–33% of the time and level 4 offers it
    // 33–50% of the time.
    Assert.InRange(OfferedFraction(common, 3), 0.20, 0.33);
    Assert.InRange(OfferedFraction(common, 4), 0.33, 0.50);
    // Once a continue has been used, no draw offers another.
    common.isContinue = true;
    Assert.Equal(0, OfferedFraction(common, 5));
  }

  [Fact]
  public void VideoError_NotPreparedAnswersAtOnceAndAPlayedVideoCloses() {
    Start();
    // A prepared video plays and reports Close; with the flag set, NotPrepared comes back straight
    // from the same call.
    Run("wait 1.2", "call AdfurikunManager.PlayMovieInterstitial");
    Assert.Contains("[callback] Close", Output());
    AdfurikunMovieInterstitialUtility.unpreparedForTest = true;
    Run("call AdfurikunManager.PlayMovieInterstitial");
    Assert.Contains("[callback] NotPrepared", Output());
  }

  // --- Helpers

  /// <summary>A first launch: Title, Help, then the Game until the first box has slid in.</summary>
  void ToGame() {
    // Title, Help, then the Game; the final 4.5 seconds lets the first box slide in.
    Run("wait 1.2", "click StartButton", "wait 0.1", "click NextButton", "click StartButton", "wait 4.5");
  }

  /// <summary>
  /// Sells boxes (throwing bad ones away), then leaves the next box until the gauge empties; the
  /// lottery at the round's end runs on the seed. Returns the last box's sprite name.
  /// </summary>
  string SellThenTimeOut(int sales, int seed) {
    // Only taps count as sales: boxes that are not for sale are flicked away, and 0.6 seconds
    // brings in the next box.
    for (int sold = 0; sold < sales;) {
      if (Find("Bentoh").GetComponent<Bentoh>().type == Bentoh.Type.Sale) {
        Run("tap Bentoh");
        sold++;
      } else {
        Run("flick Bentoh right");
      }
      Run("wait 0.6");
    }
    // The sprite is read before time runs out, because this box is the one left when the round
    // ends.
    string lastBox = Find("Bentoh").GetComponent<Image>().sprite.name;
    // Seeding right before the round ends fixes the lottery result without affecting the sales
    // above.
    Random.InitState(seed);
    Run("wait 4");
    Assert.Contains("scenes: Result", Show());
    return lastBox;
  }

  /// <summary>Runs frames until the text is printed: the file is read in the background, in real time.</summary>
  string WaitFor(string text) {
    string output = "";
    // At most 100 tries, roughly two seconds of real time plus frames, before returning whatever
    // was printed.
    for (int i = 0; i < 100 && !output.Contains(text); i++) {
      Thread.Sleep(20);
      Run("wait 0.1");
      output += Output();
    }
    return output;
  }

  /// <summary>
  /// True if any object with this name is active.
  /// </summary>
  static bool Active(string name) => Engine.objects.Any(o => o.name == name && Engine.IsActive(o));

  /// <summary>The GameCommon objects left after a frame (a second manager destroys itself, not its object).</summary>
  int Commons() {
    Run("wait 0.1");
    // One frame lets a duplicate manager remove itself before the objects are counted.
    return Engine.objects.Count(o => o.name == "GameCommon");
  }

  string Show() {
    // Earlier text is discarded so only the show output is returned.
    Output();
    Run("show");
    return Output();
  }

  /// <summary>
  /// Reads a private field of the live SoundManager.
  /// </summary>
  static T Field<T>(string name) =>
    (T)typeof(SoundManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SoundManager.instance);

  static double OfferedFraction(GameCommonManager common, int level) {
    const int Draws = 4000;
    // Seeding by level makes each fraction repeatable.
    Random.InitState(level);
    int offered = 0;
    for (int i = 0; i < Draws; i++) {
      common.ContinueLottery(level);
      // isDispContinue holds the latest draw's result, so it is read after every call.
      if (common.isDispContinue) offered++;
    }
    return (double)offered / Draws;
  }
}
