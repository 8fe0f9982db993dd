/*
 * Shrinks this object's local position and scale once, when the camera is narrower than the
 * reference aspect, then removes the component.
 */
using UnityEngine;

public class AdjustSizeForEachResolution : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // 解像度毎の調整
        var resolusionAspectRatio = 1.0f;
        if (Camera.main.aspect < AppDefine.ScreenAspectRatio)
        {
            // For example, a camera aspect of 0.45 against the 0.5625 reference gives 0.8; wider
            // cameras keep 1.
            resolusionAspectRatio = Camera.main.aspect / AppDefine.ScreenAspectRatio;
        }
        transform.localPosition = transform.localPosition * resolusionAspectRatio;
        transform.localScale = new Vector3(resolusionAspectRatio, resolusionAspectRatio, resolusionAspectRatio);
        Destroy(this);
    }
}
