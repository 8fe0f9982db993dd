using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI用ゲージ
/// </summary>
public class UIGauge : MonoBehaviour
{
	[SerializeField, Tooltip("ゲージ")]
	private Image m_image = null;

	/// <summary>
	/// ゲージ設定
	/// </summary>
	/// <param name="rate"></param>
	public void SetGauge( float rate)
	{
		// Input is clamped, so values below 0 or above 1 show an empty or full gauge.
		m_image.fillAmount = Mathf.Clamp01( rate);
	}

	/// <summary>
	/// ひょうじ
	/// </summary>
	public void Show()
	{
		m_image.enabled = true;
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		m_image.enabled = false;
	}
}
