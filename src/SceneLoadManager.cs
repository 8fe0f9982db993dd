using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// シーンロードマネージャ
/// </summary>
public class SceneLoadManager : External.SingletonMonoBehaviour<SceneLoadManager> {
  // =============
  // 定数定義
  // =============

  /// <summary>
  /// シーン名 : Title
  /// </summary>
  public static readonly string SceneTitle = "Title";

  /// <summary>
  /// シーン名 : Game
  /// </summary>
  public static readonly string SceneGame = "Game";

  /// <summary>
  /// シーン名 : Help
  /// </summary>
  public static readonly string SceneHelp = "Help";

  /// <summary>
  /// シーン名 : Result
  /// </summary>
  public static readonly string SceneResult = "Result";

  /// <summary>
  /// シーン名 : Credit
  /// </summary>
  public static readonly string SceneCredit = "Credit";

  // =============
  // フィールド
  // =============
  private AsyncOperation m_asyncLoad;

  // =============
  // プロパティ
  // =============

  /// <summary>
  /// ロード完了
  /// </summary>
  public bool isLoaded {
    // False until a load has been requested, and it tracks only the most recent request.
    get { return m_asyncLoad != null && m_asyncLoad.isDone; }
  }

  /// <summary>
  /// 次のシーンをロードします
  /// </summary>
  /// <param name="sceneName"></param>
  public void LoadNextScene(string sceneName) {
    // Replaces the tracked operation, so isLoaded follows this load only; Unity unloads the
    // current scenes when this load finishes.
    m_asyncLoad = SceneManager.LoadSceneAsync(sceneName);
  }

  /// <summary>
  /// シーンを追加でロードします
  /// </summary>
  /// <param name="sceneName"></param>
  public void LoadAddtiveScene(string sceneName) {
    // Additive loading keeps the open scenes, and it also overwrites the tracked operation.
    m_asyncLoad = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
  }
}
