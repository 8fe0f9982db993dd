/*
 * Cycles a particle effect through four states. It stays hidden for a random whole number of
 * seconds, is shown, stays until the particle system stops playing, then hides again with a new
 * delay. The owner must call Initialize once and then UpdateBird every frame, and each call
 * advances at most one state.
 */
using UnityEngine;

/// <summary>
/// UI鳥
/// </summary>
public class UIBird : MonoBehaviour {
  // =============
  // SerializeField
  // =============
  [SerializeField, Tooltip("次の出現までの最低秒数")]
  private int m_minAppearTime = 1;

  [SerializeField, Tooltip("次の出現までの最大秒数")]
  private int m_maxAppearTime = 5;

  [SerializeField, Tooltip("パーティクル")]
  private ParticleSystem m_particle;

  // =============
  // 定義
  // =============

  /// <summary>
  /// 状態
  /// </summary>
  private enum State {
    Hide,   // 非表示
    In,     // 表示中
    Idle,   // 居座り中
    Out,    // 非表示中
  }

  // =============
  // フィールド
  // =============
  private State m_state;
  private float m_timer;

  // =============
  // ファンクション
  // =============

  /// <summary>
  /// 初期化
  /// </summary>
  public void Initialize() {
    m_particle.gameObject.SetActive(false);
    // Integer Random.Range excludes its maximum, so the + 1 makes the delay inclusive: defaults 1
    // and 5 give 1, 2, 3, 4 or 5 seconds. Without Initialize the timer is 0 and the bird appears
    // on the first update.
    m_timer = UnityEngine.Random.Range(m_minAppearTime, m_maxAppearTime + 1);
  }

  /// <summary>
  /// 更新
  /// </summary>
  public void UpdateBird() {
    switch (m_state) {
      case State.Hide:
        UpdateHide();
        break;

      case State.In:
        UpdateIn();
        break;

      case State.Idle:
        UpdateIdle();
        break;

      case State.Out:
        UpdateOut();
        break;
    }
  }

  /// <summary>
  /// 非表示中の更新
  /// </summary>
  private void UpdateHide() {
    m_timer -= Time.deltaTime;
    // Leftover negative time is dropped, since UpdateOut draws a fresh delay.
    if (m_timer <= 0) {
      m_state = State.In;
    }
  }

  /// <summary>
  /// 表示中の更新
  /// </summary>
  private void UpdateIn() {
    m_particle.gameObject.SetActive(true);
    m_state = State.Idle;
  }

  /// <summary>
  /// 居座り中の更新
  /// </summary>
  private void UpdateIdle() {
    // Checked on the UpdateBird call after activation. A looping system that keeps playing holds
    // the bird in Idle.
    if (!m_particle.isPlaying) {
      m_state = State.Out;
    }
  }

  /// <summary>
  /// 非表示中の更新
  /// </summary>
  private void UpdateOut() {
    m_particle.gameObject.SetActive(false);
    m_state = State.Hide;
    m_timer = UnityEngine.Random.Range(m_minAppearTime, m_maxAppearTime + 1);
  }
}
