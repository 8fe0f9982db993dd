/*
 * Drives the title screen. Start shows the high score, initializes both birds, starts the out-game
 * BGM and shows the footer banner, and Update steps the two birds every frame. Each button handler
 * plays a sound and then either opens the social link or moves to another scene through
 * ChangeScene. ChangeScene sets m_isEnd, so later clicks are ignored while the load runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// タイトル
/// </summary>
public class TitleController : MonoBehaviour {
  // =============
  // SerializeField
  // =============
  [SerializeField, Tooltip("最高売上テキスト")]
  private Text m_highScoreText;

  [SerializeField, Tooltip("クレジット鳥")]
  private UICreditBird m_creditBird;

  [SerializeField, Tooltip("鳥")]
  private UIBird m_bird;

  // =============
  // フィールド
  // =============
  private bool m_isEnd;

  // =============
  // ファンクション
  // =============

  /// <summary>
  /// 開始
  /// </summary>
  private void Start() {
    m_highScoreText.text = GameCommonManager.instance.HighScore.ToString();
    // The birds are initialized before the first Update steps them, so each starts with a random
    // delay.
    m_creditBird.Initialize();
    m_bird.Initialize();
    SoundManager.instance.PlayBgm(SoundManager.BgmId.OutGame);
    AdfurikunManager.instance.ShowFooterBanner(true);
  }

  /// <summary>
  /// 更新
  /// </summary>
  private void Update() {
    // Neither bird updates itself, so they stop moving if this component is disabled.
    m_creditBird.UpdateBird();
    m_bird.UpdateBird();
  }

  /// <summary>
  /// スタートボタンを押した
  /// </summary>
  public void OnClickStart() {
    // 終了中は無視
    if (m_isEnd) {
      return;
    }

    AdfurikunManager.instance.ShowFooterBanner(false);
    SoundManager.instance.PlaySe(SoundManager.SeId.ButtonDecide);
    // The first play goes to Help without resetting game data; later plays reset the data before
    // loading Game.
    if (GameCommonManager.instance.isFirst) {
      // 初回はHelp
      ChangeScene(SceneLoadManager.SceneHelp);
    } else {
      // 2回目以降はGame
      GameCommonManager.instance.ResetGameData();
      ChangeScene(SceneLoadManager.SceneGame);
    }
  }

  /// <summary>
  /// ヘルプボタンを押した
  /// </summary>
  public void OnClickHelp() {
    // 終了中は無視
    if (m_isEnd) {
      return;
    }

    SoundManager.instance.PlaySe(SoundManager.SeId.ButtonDecide);
    ChangeScene(SceneLoadManager.SceneHelp);
  }

  /// <summary>
  /// ツイッターボタンを押した
  /// </summary>
  public void OnClickTwitter() {
    // 終了中は無視
    if (m_isEnd) {
      return;
    }

    SoundManager.instance.PlaySe(SoundManager.SeId.ButtonDecide);
    // There is no scene change here, so m_isEnd stays false and the title stays usable after the
    // link opens.
    Application.OpenURL(AppDefine.NorveZaTwitterLink);
  }

  /// <summary>
  /// クレジット鳥を押した
  /// </summary>
  public void OnClickCredit() {
    // 終了中は無視
    if (m_isEnd) {
      return;
    }

    SoundManager.instance.PlaySe(SoundManager.SeId.ButtonBird);
    ChangeScene(SceneLoadManager.SceneCredit);
  }

  /// <summary>
  /// シーンを変更する
  /// </summary>
  private void ChangeScene(string scene) {
    // Hides the banner again, since Help and Credit reach here without hiding it first.
    AdfurikunManager.instance.ShowFooterBanner(false);
    // Set before the load starts, so a second click in the same frame or during loading returns
    // early.
    m_isEnd = true;
    SceneLoadManager.instance.LoadNextScene(scene);
  }
}
