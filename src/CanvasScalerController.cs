/*
 * Sets the CanvasScaler once at start to match height when the screen is wider than the reference
 * aspect, and width otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScalerController : MonoBehaviour
{
    [SerializeField]
    [Tooltip("CanvasScaler制御")]
    CanvasScaler m_canvasScaler;

    void Start()
    {
        if (m_canvasScaler == null)
        {
            m_canvasScaler = this.gameObject.GetComponent<CanvasScaler>();
        }

        var screenAspectRatio = (float)Screen.width / Screen.height;
        // 1440x1920 (0.75) matches height, while 1080x2400 (0.45) matches width.
        if (AppDefine.ScreenAspectRatio < screenAspectRatio)
        {
            m_canvasScaler.matchWidthOrHeight = 1.0f;
        }
        else
        {
            m_canvasScaler.matchWidthOrHeight = 0.0f;
        }
    }
}
