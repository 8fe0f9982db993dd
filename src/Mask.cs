/*
 * Swaps the sprite shown by the serialized mask Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mask : MonoBehaviour
{
    [SerializeField]
    [Tooltip("マスク画像")]
    Image m_mask;

    public void SetImage(Sprite sprite)
    {
        this.m_mask.sprite = sprite;
    }
}
