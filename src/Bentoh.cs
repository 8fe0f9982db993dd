/*
 * Drives one bento box through a per-frame state machine. Move sends it from inAnchoredPosition to
 * standbyAnchoredPosition, where it waits for a level-dependent time; Disposal or Failed send it
 * to outAnchoredPosition, and it comes to rest in NoMove. Requests only set m_nextState, and
 * Update applies that at the start of the next frame, marking it as the edge frame on which each
 * state runs its one-time setup. Initialize must be called before Move, because it fetches the
 * Image and adds the RTMover that Update relies on. Tap and flick input comes from the
 * BentohHandler base.
 */
using UnityEngine;
using UnityEngine.UI;

public class Bentoh : BentohHandler
{
    /// <summary>
    /// 移動時間
    /// </summary>
    readonly float MoveTime = 0.2f;

    /// <summary>
    /// NoMove is the resting state, reached when Out finishes, when the standby time runs out, or
    /// through Stop; None does nothing and is also used as "no pending change" for m_nextState.
    /// </summary>
    public enum State
    {
        None,
        In,
        Standby,
        Out,
        NoMove,
    }

    public enum Type
    {
        Sale,      //売る
        Disposal,  //捨てる
    }

    /// <summary>
    /// 弁当のタイプ
    /// </summary>
    [SerializeField]
    [Tooltip("弁当のタイプ")]
    private Type m_type;

    /// <summary>
    /// イメージ
    /// </summary>
    Image m_image;

    /// <summary>
    /// 場所移動管理クラス
    /// </summary>
    private RTMover m_mover;

    /// <summary>
    /// RectTransform(弁当の位置とか変えるのに使用)
    /// </summary>
    RectTransform m_myRectTransform;

    /// <summary>
    /// 状態
    /// </summary>
    State m_currState;

    /// <summary>
    /// 次の状態
    /// </summary>
    State m_nextState;

    /// <summary>
    /// 状態が変わったとき
    /// </summary>
    bool m_isStateEdge;

    /// <summary>
    /// 次の状態の経過時間
    /// </summary>
    float m_standbyTime;

    /// <summary>
    /// 経過時間
    /// </summary>
    float m_currTime;

    /// <summary>
    /// 次のスプライト
    /// </summary>
    Sprite m_nextSprite;

    public Type type
    {
        get { return m_type; }
    }

    public bool isDiscarded
    {
        get;
        private set;
    }

    public bool isFailed
    {
        get;
        private set;
    }

    /// <summary>
    /// True only once the state has settled, so a pending transition makes it false even while the
    /// box is still in Standby.
    /// </summary>
    public bool isStandby
    {
        get { return m_currState == State.Standby && m_nextState == State.None; }
    }

    public bool isNoMove
    {
        get { return m_currState == State.NoMove && m_nextState == State.None; }
    }

    public Vector3 inAnchoredPosition
    {
        get;
        set;
    }

    public Vector3 standbyAnchoredPosition
    {
        get;
        set;
    }

    public Vector3 outAnchoredPosition
    {
        get;
        set;
    }

    /// <summary>
    /// 0.0~1.0
    /// </summary>
    public float standbyRate
    {
        // m_currTime counts down from m_standbyTime, so the rate falls from 1 toward 0. For
        // example, with a standby time of 2 and 0.5 s elapsed, 1.5 / 2 gives 0.75; it can dip just
        // below 0 on the frame the timer runs out.
        get
        {
            if (m_standbyTime <= 0f)
            {
                return 1f;
            }
            return m_currTime / m_standbyTime;
        }
    }

    /// <summary>
    /// Spriteを設定
    /// </summary>
    public void Initialize(Type type, Sprite sprite)
    {
        // Components are cached lazily so Initialize can be called again for every new box, and
        // the RTMover is added only on the first call.
        if (m_myRectTransform == null)
        {
            m_myRectTransform = (RectTransform)transform;
        }

        if (m_image == null)
        {
            m_image = GetComponent<Image>();
        }

        if (m_mover == null)
        {
            m_mover = gameObject.AddComponent<RTMover>();
        }

        m_type = type;
        // The sprite is held back and only shown on the In edge, so the old image stays visible
        // until the box is sent in.
        m_nextSprite = sprite;

        isDiscarded = false;
        isFailed = false;
        // Resetting both states also cancels any pending transition, so the box stays still until
        // Move is called.
        m_currState = State.None;
        m_nextState = State.None;
        m_isStateEdge = false;
        m_standbyTime = 0f;
        m_currTime = 0f;
    }

    ///<summary>
    /// 初期位置に戻す
    /// </summary>
    public void InitializePosition()
    {
        if (m_myRectTransform == null)
        {
            m_myRectTransform = (RectTransform)transform;
        }
        m_myRectTransform.anchoredPosition3D = inAnchoredPosition;
    }

    /// <summary>
    /// The edge flag is cleared every frame and set only on the frame a transition is applied, so
    /// each edge block runs once per entry into its state.
    /// </summary>
    private void Update()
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
            case State.None:
                break;
            case State.In:
                // スプライトに切り替えて画面外の右から指定位置に移動
                if (m_isStateEdge)
                {
                    m_image.sprite = m_nextSprite;
                    m_myRectTransform.anchoredPosition3D = inAnchoredPosition;
                    m_mover.StartMove(MoveTime, standbyAnchoredPosition);
                }

                // The check also runs on the edge frame; Standby starts the frame after the mover
                // reports arrival.
                if (m_mover.isMovedToTarget)
                {
                    m_nextState = State.Standby;
                }
                break;
            case State.Standby:
                // 指定位置で経過時間を加算しながら待機
                if (m_isStateEdge)
                {
                    // Just after a level up the wait uses the previous level's parameters; on the
                    // next box it is halfway between the previous and current level's values, and
                    // only then the current level's.
                    if (GameLevelManager.instance.isFirstSinceLevelup)
                    {
                        var levelParam = GameLevelManager.instance.GetPrevParam();
                        m_standbyTime = levelParam.standbyTime;
                    }
                    else if (GameLevelManager.instance.isSecondSinceLevelup)
                    {
                        var prevParam = GameLevelManager.instance.GetPrevParam();
                        var currParam = GameLevelManager.instance.GetCurrParam();
                        // For example, a previous standby time of 2.0 and a current one of 1.0
                        // give 1.5.
                        m_standbyTime = Mathf.Lerp(prevParam.standbyTime, currParam.standbyTime, 0.5f);
                    }
                    else
                    {
                        var currParam = GameLevelManager.instance.GetCurrParam();
                        m_standbyTime = currParam.standbyTime;
                    }
                    // The timer starts full and counts down to zero.
                    m_currTime = m_standbyTime;
                }
                m_currTime -= Time.deltaTime;
                if (m_currTime <= 0f)
                {
                    // A timeout goes straight to NoMove without Out, so the box stays at its
                    // standby position.
                    m_nextState = State.NoMove;
                }
                break;
            case State.Out:
                // 指定位置から画面外の左に移動
                if (m_isStateEdge)
                {
                    // Out starts from wherever the box currently is, which need not be the standby
                    // position.
                    m_mover.StartMove(MoveTime, outAnchoredPosition);
                }

                if (m_mover.isMovedToTarget)
                {
                    m_nextState = State.NoMove;
                }
                break;
            case State.NoMove:
                // 動かない状態
                if (m_isStateEdge)
                {

                }
                break;
        }
    }

    /// <summary>
    /// 開始
    /// </summary>
    public void Move()
    {
        // Takes effect on the next Update, which then shows the pending sprite and starts the
        // slide in.
        m_nextState = State.In;
    }

    /// <summary>
    /// 処理された弁当
    /// </summary>
    public void Disposal()
    {
        // Disposal and Failed both send the box out; the flags let callers tell the two outcomes
        // apart, and Initialize clears both.
        isDiscarded = true;
        m_nextState = State.Out;
    }

    /// <summary>
    /// 処理が失敗した
    /// </summary>
    public void Failed()
    {
        isFailed = true;
        m_nextState = State.Out;
    }

    /// <summary>
    /// 止める
    /// </summary>
    public void Stop()
    {
        // Halts the mover at once, while the switch to NoMove happens on the next frame.
        m_mover.Stop();
        m_nextState = State.NoMove;
    }

    public string GetSpriteName()
    {
        // Needs Initialize to have cached the Image and a sprite to be assigned.
        return m_image.sprite.name;
    }
}
