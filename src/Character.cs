/*
 * Drives the shopkeeper character's animation through a small state machine. Sale, Disposal and
 * Failed only queue a next state and choose a hand clip. Update applies the queued state at the
 * start of its next run and raises an edge flag, so each state's one-time setup runs once on
 * entry. Sale and Disposal queue Idle again when their hand clip stops playing, while Failed has
 * no exit of its own. SetSprite should run before any state change, because the default and smile
 * sprites start unset.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
    [SerializeField, Tooltip("体アニメーション")]
    SimpleAnimation m_bodyAnim;
    [SerializeField, Tooltip("右手アニメーション")]
    SimpleAnimation m_rHandAnim;
    [SerializeField, Tooltip("左手アニメーション")]
    SimpleAnimation m_lHandAnim;
    [SerializeField, Tooltip("体")]
    SpriteRenderer m_body;
    [SerializeField, Tooltip("右手")]
    SpriteRenderer m_rHand;
    [SerializeField, Tooltip("キャラのパーツ(服など)")]
    SpriteRenderer m_parts;

    readonly string AnimIdle = "Default";
    readonly string AnimName01 = "anim01";
    readonly string AnimName02 = "anim02";
    readonly string AnimShock = "shock";

    public enum State
    {
        None,
        Idle,
        Sale,
        Disposal,
        Failed,
    }
    /// <summary>
    /// None in m_nextState means no change is pending. m_isStateEdge is true only during the Update
    /// that entered m_currState.
    /// </summary>
    State m_currState = default;
    State m_nextState = default;
    bool m_isStateEdge = default;

    string m_animName = "";

    Sprite m_defaultSprite = default;
    Sprite m_smileSprite = default;

    void Start()
    {
        // Idle is queued rather than assigned, so that Update's edge branch runs Idle's setup on
        // the first frame.
        m_nextState = State.Idle;
    }

    void Update()
    {
        // The edge flag is cleared every frame, so entry work runs only on the frame the queued
        // state is applied.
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
                    m_lHandAnim.Play(AnimIdle);
                    m_rHandAnim.Play(AnimIdle);
                    m_body.sprite = m_defaultSprite;
                }

                break;
            case State.Sale:
                if (m_isStateEdge)
                {
                    m_rHandAnim.Play(AnimIdle);

                    // Rewinding before Play restarts the clip from its start, so back-to-back
                    // sales each play in full.
                    m_lHandAnim.Rewind(m_animName);
                    m_lHandAnim.Play(m_animName);

                    m_body.sprite = m_smileSprite;
                }

                // Once the sale clip ends, Idle is queued and takes effect on the next Update.
                if(!m_lHandAnim.IsPlaying(m_animName))
                {
                    m_nextState = State.Idle;
                }

                break;
            case State.Disposal:
                if (m_isStateEdge)
                {
                    m_lHandAnim.Play(AnimIdle);

                    m_rHandAnim.Rewind(m_animName);
                    m_rHandAnim.Play(m_animName);
                }

                if (!m_rHandAnim.IsPlaying(m_animName))
                {
                    m_nextState = State.Idle;
                }

                break;
            case State.Failed:
                if (m_isStateEdge)
                {
                    m_bodyAnim.Rewind(AnimShock);
                    m_bodyAnim.Play(AnimShock);

                    m_rHandAnim.Rewind(m_animName);
                    m_rHandAnim.Play(m_animName);
                }

                // While the shock clip plays, the right hand copies the body's color every frame,
                // so both sprites share one tint.
                if(m_bodyAnim.IsPlaying(AnimShock))
                {
                    m_rHand.color = m_body.color;
                }

                break;
        }
    }

    public void Sale()
    {
        m_nextState = State.Sale;
        // The clip name is fixed at call time from the current level, and the state's entry step
        // uses it on the next Update.
        m_animName = GetAnimName();
    }

    public void Disposal()
    {
        m_nextState = State.Disposal;
        m_animName = GetAnimName();
    }

    public void Failed()
    {
        m_nextState = State.Failed;
        m_animName = GetAnimName();
    }

    public void SetSprite(Sprite defaultSprite, Sprite smileSprite)
    {
        m_defaultSprite = defaultSprite;
        m_smileSprite = smileSprite;
        m_body.sprite = defaultSprite;
    }

    public void SetParts(Sprite sprite)
    {
        m_parts.sprite = sprite;
    }

    string GetAnimName()
    {
        // At the maximum level the second clip set is used; every lower level uses the first.
        if (GameLevelManager.instance.isLevelMax)
        {
            return AnimName02;
        }

        return AnimName01;
    }
}
