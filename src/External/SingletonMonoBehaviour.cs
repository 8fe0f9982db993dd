using UnityEngine;

namespace External {
  /// <summary>
  /// シングルトンのMonoBehaviour
  /// </summary>
  public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T> {
    private static T m_instance;

    /// <summary>
    /// The live instance; looked up in the scene when none is set, and a destroyed one counts as none.
    /// </summary>
    public static T instance {
      get {
        if (m_instance == null) {
          m_instance = FindObjectOfType<T>();
        }
        return m_instance;
      }
    }

    protected virtual void Awake() {
      // A second instance removes itself and the first one stays.
      if (instance != this) {
        Destroy(this);
        return;
      }
      Initialize();
    }

    /// <summary>
    /// 初期化 (最初のインスタンスのAwakeで一度だけ呼ばれる)
    /// </summary>
    protected virtual void Initialize() {
    }
  }
}
