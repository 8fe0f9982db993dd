/*
 * Runs the same four-state cycle as the particle bird, but shows an Animator's GameObject and
 * hides it after its current animation has played through once. Delays default to 3 to 10 whole
 * seconds. The owner calls Initialize once and then UpdateBird every frame.
 */
using UnityEngine;

/// <summary>
/// UIクレジットの鳥
/// </summary>
public class UICreditBird : MonoBehaviour {
  // =============
  // SerializeField
  // =============
  [SerializeField, Tooltip("次の出現までの最低秒数")]
  private int m_minAppearTime = 3;

  [SerializeField, Tooltip("次の出現までの最大秒数")]
  private int m_maxAppearTime = 10;

  [SerializeField, Tooltip("アニメーター")]
  private Animator m_animator;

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
    m_animator.gameObject.SetActive(false);
    // The + 1 offsets the exclusive maximum of integer Random.Range, so 3 and 10 give any whole
    // value from 3 to 10 seconds.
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
    // Overshoot below zero is discarded, since UpdateOut draws a fresh delay.
    if (m_timer <= 0) {
      m_state = State.In;
    }
  }

  /// <summary>
  /// 表示中の更新
  /// </summary>
  private void UpdateIn() {
    m_animator.gameObject.SetActive(true);
    m_state = State.Idle;
  }

  /// <summary>
  /// 居座り中の更新
  /// </summary>
  private void UpdateIdle() {
    // normalizedTime of layer 0 counts completed loops plus the fraction of the current one. A
    // value of 1.02 means one full pass is done and the bird hides; a state that never passes 1
    // keeps it in Idle.
    if (1 < m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime) {
      m_state = State.Out;
    }
  }

  /// <summary>
  /// 非表示中の更新
  /// </summary>
  private void UpdateOut() {
    // The bird is hidden before the new delay is drawn, so the timer only runs while it is off
    // screen.
    m_animator.gameObject.SetActive(false);
    m_state = State.Hide;
    m_timer = UnityEngine.Random.Range(m_minAppearTime, m_maxAppearTime + 1);
  }
}
