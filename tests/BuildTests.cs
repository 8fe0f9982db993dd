/*
 * Drives the console player through Boot, Title and Game, then checks engine behaviour the game
 * depends on, not game rules. These behaviours are: prefs written encrypted and read back after a
 * restart; the GameCommon singleton surviving a second Boot load and being replaced after it is
 * destroyed; single loads keeping only objects marked to survive; cloned prefabs animating apart
 * from their source; coroutines stopping when their object is deactivated. ToTitle and ToGame
 * share the start-up path, so each test begins from a fresh player with its own prefs file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using External;
using NorveZa;
using UnityEngine;
using Xunit;

/// <summary>
/// What the build makes real: encrypted prefs, the singleton, the frame loop, and the engine rules the game rests on.
/// </summary>
public class BuildTests : GameTest {
  const int HighScore = 987654;

  void ToTitle() {
    Start();
    // 1.5 s of game time covers the one-second splash and the Title load queued at the end of that
    // frame.
    Run("wait 1.5");
  }

  void ToGame() {
    ToTitle();
    // Clearing isFirst sends StartButton straight to Game instead of to Help, which a first launch
    // gets.
    GameCommonManager.instance.isFirst = false;
    Run("click StartButton", "wait 0.1");
  }

  [Fact]
  public void HighScoreSavedEncryptedReadsBackAfterPrefsReload() {
    ToTitle();
    // A missing key gives the default: StartUp is true, a first launch.
    Assert.True(GameCommonManager.instance.isFirst);
    GameCommonManager.instance.highScore = HighScore;
    GameCommonManager.instance.SaveHighScore();
    // The raw prefs file must contain neither the key name nor the score digits, so both are
    // stored encoded.
    string file = File.ReadAllText(PlayerPrefs.path);
    Assert.DoesNotContain(AppDefine.KeyHighScore, file);
    Assert.DoesNotContain(HighScore.ToString(), file);

    // Only what save wrote to the file is read back.
    PlayerPrefs.path = PlayerPrefs.path;
    // ToTitle calls Start again, which restarts the player on the same prefs file, so the score
    // can only come from what was saved.
    ToTitle();
    Assert.Equal(HighScore, GameCommonManager.instance.highScore);
    Assert.Equal("999", Find("HighScoreText").GetComponent<UnityEngine.UI.Text>().text);
  }

  [Fact]
  public void SecondBootLoadDestroysItsManagersAndKeepsTheLiveOnes() {
    ToTitle();
    var first = GameCommonManager.instance;
    first.score = 5;
    // Discards what the first start printed, so the banner check below sees only output from the
    // second Boot load.
    Output();
    Run("load Boot", "wait 1.5");

    // The single load replaced Boot, so Title is the only loaded scene.
    Assert.Equal(new[] { "Title" }, Engine.loadedScenes);
    Assert.Same(first, GameCommonManager.instance);
    Assert.Equal(5, first.score);
    Assert.Same(first.gameObject, SoundManager.instance.gameObject);
    Assert.Same(first.gameObject, SceneLoadManager.instance.gameObject);
    // Initialize ran on the first only: the second's object was not kept.
    Assert.Single(Engine.objects, o => o.name == "GameCommon");
    Assert.Single(Engine.objects.SelectMany(Engine.Components).OfType<GameCommonManager>());
    // The second's Start never ran: no second banner, and the video still reports to the live manager.
    Assert.DoesNotContain("[ad] banner", Output());
    var results = new List<AdfurikunManager.MovieInterstitialResult>();
    AdfurikunManager.instance.PlayMovieInterstitial(results.Add);
    Assert.Contains(AdfurikunManager.MovieInterstitialResult.Close, results);
  }

  [Fact]
  public void DestroyedGameCommonIsNullAndTheNextOneReplacesIt() {
    ToTitle();
    var old = GameCommonManager.instance;
    old.score = 5;
    // Destroy takes effect at the end of the frame, so a frame is run before the checks.
    UnityEngine.Object.Destroy(old);
    Run("wait 0.1");
    // The C# reference still exists; it only compares equal to null and converts to false through
    // the engine's overloaded operators.
    Assert.True(old == null);
    Assert.False(old);
    Assert.Null(GameCommonManager.instance);

    GameCommonManager.CreateGameCommon();
    var next = GameCommonManager.instance;
    Assert.NotNull(next);
    Assert.Equal(0, next.score);
    // A fresh manager starts from defaults: score 0 and the full tutorial tap count.
    Assert.Equal(AppDefine.TutorialTapNum, next.tutorialTapCount);
    // Loading a scene afterwards must not replace the manager CreateGameCommon made.
    Run("load Title");
    Assert.Same(next, GameCommonManager.instance);
  }

  [Fact]
  public void SingleLoadKeepsOnlyDontDestroyOnLoadObjects() {
    Start();
    // Boot's objects are captured before the wait so that their destruction by the Title load can
    // be checked.
    var boot = UnityEngine.Object.FindObjectOfType<BootController>();
    var common = Find("GameCommon");
    var ads = Find("Adfurikun");
    Run("wait 1.5");
    Assert.Equal(new[] { "Title" }, Engine.loadedScenes);
    Assert.True(boot == null);
    Assert.Same(common, Find("GameCommon"));
    Assert.Same(ads, Find("Adfurikun"));
  }

  [Fact]
  public void CountdownCloneDrivesItsOwnAnimationAndRemovesItself() {
    ToGame();
    Run("wait 0.6");
    var clone = Find("CountdownTelop(Clone)");
    // The source prefab keeps its own name while the instance gets "(Clone)", so the two animation
    // states are checked separately.
    var prefab = Engine.objects.Single(o => o.name == "CountdownTelop");
    Assert.True(clone.GetComponent<SimpleAnimation>().IsPlaying("Default"));
    Assert.False(prefab.GetComponent<SimpleAnimation>().IsPlaying("Default"));
    Run("wait 4");
    Assert.True(clone == null);
    Assert.Contains("[audio] CountDown", Output());
  }

  [Fact]
  public void CoroutineStopsWhenItsObjectIsDeactivated() {
    Start();
    var handler = new GameObject("Handler").AddComponent<BentohHandler>();
    // A click with no event data sets isTap and starts a coroutine that clears it within 0.05 s.
    handler.OnPointerClick(null);
    Assert.True(handler.isTap);
    Run("wait 0.05");
    Assert.False(handler.isTap);

    handler.OnPointerClick(null);
    // Deactivating stops that coroutine and reactivating does not restart it, so isTap stays true.
    handler.gameObject.SetActive(false);
    Run("wait 0.05");
    handler.gameObject.SetActive(true);
    Run("wait 0.05");
    Assert.True(handler.isTap);
  }

  [Fact]
  public void WebApiJsonHasPublicFieldsOnly() {
    var api = new WebApi_RankingsRecord();
    api.SetRequestParam("token", 1, 42);
    // Only public fields appear in the serialized request, in declaration order.
    Assert.Equal("{\"access_token\":\"token\",\"ranking_id\":1,\"score\":42}", api.RequestParamToJson());

    api.ResponseParamFromJson("{\"message\":\"ok\",\"data\":{\"ranking_id\":1,\"rank_num\":3}}");
    Assert.Equal(3, api.GetResponseParam<WebApi_RankingsRecord.ResponseParam>().data.rank_num);
  }
}
