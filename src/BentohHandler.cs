using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns EventSystem pointer events on this UI object into flags that are polled. isTap is raised
/// by a click and lowered one frame later. The four flick flags are raised during a drag once the
/// finger has moved past a threshold, and are cleared when the drag ends; starting a drag also
/// clears isTap.
/// </summary>
public class BentohHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    /// フリック判定の閾値
    readonly float FlickThreshold = 20.0f;

    /// <summary>
    /// 指が置かれたかどうかのフラグ
    /// </summary>
    public virtual bool isTap
    {
        get;
        private set;
    }

    /// <summary>
    /// 右へフリック
    /// </summary>
    public virtual bool isFlickRight
    {
        get;
        private set;
    }

    /// <summary>
    /// 左へフリック
    /// </summary>
    public virtual bool isFlickLeft
    {
        get;
        private set;
    }

    /// <summary>
    /// 上へフリック
    /// </summary>
    public virtual bool isFlickTop
    {
        get;
        private set;
    }

    /// <summary>
    /// 下へフリック
    /// </summary>
    public virtual bool isFlickBottom
    {
        get;
        private set;
    }

    /// <summary>
    /// With frame 0 the loop is skipped and the action runs inside StartCoroutine itself.
    /// </summary>
    private IEnumerator CoDelayFrame(int frame, System.Action action)
    {
        for (int i = 0; i < frame; i++)
        {
            yield return null;
        }
        action?.Invoke();
    }

    /// <summary>
    /// 指が画面に置かれたこと
    /// </summary>
    /// <param name="eventData"></param>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        // Each click starts its own one-frame coroutine, so the flag stays true until the next
        // frame's coroutine step.
        isTap = true;
        // 弁当側で使用した時にフラグが立ったままになるので、1フレーム開けて少し遅らせてフラグを下す
        StartCoroutine(CoDelayFrame(frame: 1, action: () =>
        {
            isTap = false;
        }));
    }

    /// スワイプ開始時
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        // ドラッグしたらタップフラグを下す
        isTap = false;
    }
    
    /// ドラッグ
    public virtual void OnDrag(PointerEventData eventData)
    {
        // 始点と終点
        var pos = eventData.position - eventData.pressPosition;
        // フリックしたかどうかの判定
        if (Mathf.Max(Mathf.Abs(pos.x), Mathf.Abs(pos.y)) > FlickThreshold)
        {
            // x軸かy軸でそれぞれ大きい方向に判別する
            if (Mathf.Abs(pos.x) > Mathf.Abs(pos.y))
            {
                // x軸
                if (pos.x > 0)
                {
                    // Offset from the press point: (30, -10) exceeds 20 on x and |x| is larger, so
                    // the drag is a right flick; (15, 15) stays below the threshold; on a tie the
                    // vertical branch wins. Flags are only set here, so a drag that changes
                    // direction can leave two flags true until OnEndDrag.
                    isFlickRight = true;
                }
                else
                {
                    isFlickLeft = true;
                }
            }
            else
            {
                // y軸
                if (pos.y > 0)
                {
                    isFlickTop = true;
                }
                else
                {
                    isFlickBottom = true;
                }
            }
        }
    }

    /// ドラック終了
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        // フリック履歴を毎度リセット
        isFlickRight = false;
        isFlickLeft = false;
        isFlickTop = false;
        isFlickBottom = false;
    }
}
