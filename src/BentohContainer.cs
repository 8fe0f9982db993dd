/*
 * Owns one Bentoh and, in Start, sets its entry, standby and exit anchored positions from this
 * RectTransform's width. StartMoveBentoh picks a weighted random index, takes that entry from a
 * random production parameter's bento sprites, reinitializes the box and starts it moving.
 */
using UnityEngine;

public class BentohContainer : MonoBehaviour
{
    /// <summary>
    /// 出現確率
    /// </summary>
    public readonly int[] BentohRate = {70, 20, 9, 1};

    /// <summary>
    /// 弁当用のオフセット
    /// </summary>
    readonly float BentohOffsetY = 3.4f;

    /// <summary>
    /// 弁当
    /// </summary>
    [SerializeField]
    [Tooltip("弁当")]
    private Bentoh m_bentoh;

    /// <summary>
    /// RectTransform(弁当の位置とか変えるのに使用)
    /// </summary>
    private RectTransform m_myRectTransform;

    // カメラ情報
    private Vector2 m_leftBottom = Vector2.zero;
    private Vector2 m_rightTop = Vector2.zero;

    public Bentoh bentoh
    {
        get { return m_bentoh; }
    }

    void Start()
    {
        this.m_myRectTransform = (RectTransform)base.transform;

        var camera = Camera.main;
        this.m_leftBottom = camera.ViewportToWorldPoint(Vector2.zero);
        this.m_rightTop = camera.ViewportToWorldPoint(Vector2.one);

        // 左右のスタート位置と移動位置を決める
        m_bentoh.inAnchoredPosition = new Vector3(this.m_myRectTransform.rect.width, BentohOffsetY, 0);
        // The box enters one container width to the right, waits at zero and leaves one width to
        // the left, all at the same Y offset.
        m_bentoh.outAnchoredPosition = new Vector3(-this.m_myRectTransform.rect.width, BentohOffsetY, 0f);
        m_bentoh.standbyAnchoredPosition = new Vector3(0f, BentohOffsetY, 0);
    }

    void Update()
    {
    }

    /// <summary>
    /// rand is 1 to 100 inclusive and is compared against running totals of the weights. For
    /// example, rand 85 passes 70 but not 90, giving index 1, and rand 100 reaches 100 only at the
    /// last weight, giving index 3. If the weights summed to less than rand, index 0 would be
    /// returned.
    /// </summary>
    private int GetIndexFromBentohRate()
    {
        int index = 0;
        int num = 0;
        int rand = UnityEngine.Random.Range(1, 101);
        for (var i = 0; i < BentohRate.Length; i++)
        {
            num += BentohRate[i];
            if (rand <= num)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// ベントウ出現
    /// </summary>
    public void StartMoveBentoh()
    {
        var productionParam = GameProductionManager.instance.GetRandomParam();
        var i = this.GetIndexFromBentohRate();
        // サゲモノは売る
        Bentoh.Type type = i == 0 ? Bentoh.Type.Sale : Bentoh.Type.Disposal;
        // Index 0 is the sale bento and every other index a disposal one; the sprite array must
        // have at least as many entries as BentohRate.
        m_bentoh.Initialize(type, productionParam.bentoh[i]);
        m_bentoh.Move();
    }

    ///<summary>
    /// 初期位置に戻す
    /// </summary>
    public void InitializePositionBentoh()
    {
        m_bentoh.InitializePosition();
    }
}
