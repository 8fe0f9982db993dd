/*
 * Plays the countdown telop before a round. StartCountdown shows the renderer, stores the callback
 * and queues the countdown clip. When that clip stops, the callback fires once and the open clip
 * plays, after which the object destroys itself. Transitions use the same queued-state and
 * entry-edge pattern as the game's other state machines, and until StartCountdown runs, the state
 * stays None and Update does nothing.
 */
using System;
using UnityEngine;

public class TelopCountdown : MonoBehaviour
{
    [SerializeField, Tooltip("アニメーション")]
    SimpleAnimation m_simpleAnimation = default;
    [SerializeField, Tooltip("レンダラー")]
    SpriteRenderer m_renderer = default;

    readonly string AnimCountdown = "Default";
    readonly string AnimOpen = "open";

    public enum State
    {
        None,
        Idle,
        AnimCountdown,
        AnimOpen,
    }
    State m_currState = default;
    State m_nextState = default;
    bool m_isStateEdge = default;

    Action m_endCountdownAction = default;

    void Start()
    {
    }

    void Update()
    {
        m_isStateEdge = false;

        if (m_nextState != State.None)
        {
            m_currState = m_nextState;
            m_nextState = State.None;
            m_isStateEdge = true;
        }

        switch (m_currState)
        {
            case State.Idle:
                if (m_isStateEdge)
                {
                    m_renderer.enabled = false;
                }
                break;
            case State.AnimCountdown:
                if (m_isStateEdge)
                {
                    m_simpleAnimation.Rewind(AnimCountdown);
                    m_simpleAnimation.Play(AnimCountdown);
                    SoundManager.instance.PlaySe(SoundManager.SeId.CountDown);
                }

                // The callback is cleared after it runs, so it cannot fire twice even if this
                // branch repeats before the state changes.
                if (!m_simpleAnimation.IsPlaying(AnimCountdown))
                {
                    if (m_endCountdownAction != null)
                    {
                        m_endCountdownAction();
                        m_endCountdownAction = null;
                    }

                    // The callback runs before the open clip, so the caller's next state begins
                    // while the telop is still animating.
                    m_nextState = State.AnimOpen;
                }
                break;
            case State.AnimOpen:
                if (m_isStateEdge)
                {
                    m_simpleAnimation.Rewind(AnimOpen);
                    m_simpleAnimation.Play(AnimOpen);
                }

                if (!m_simpleAnimation.IsPlaying(AnimOpen))
                {
                    // The telop removes its whole GameObject, so whoever created it never has to
                    // clean it up.
                    Destroy(this.gameObject);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// カウントダウンを開始する.
    /// </summary>
    /// <param name="endCountdownAction">カウントが終了すると呼ばれる.</param>
    public void StartCountdown(Action endCountdownAction)
    {
        m_renderer.enabled = true;
        m_endCountdownAction = endCountdownAction;
        m_nextState = State.AnimCountdown;
    }
}
