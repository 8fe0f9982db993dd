using UnityEngine;
using UnityEngine.UI;

public class UISystemWindow : MonoBehaviour
{
	[SerializeField, Tooltip("テキスト")]
	private Text m_text = null;

	/// <summary>
	/// ウインドウを開く
	/// </summary>
	/// <param name="text"></param>
	public void Open( string text)
	{
		m_text.text = text;
		gameObject.SetActive( true);
	}

	/// <summary>
	/// ウインドウを閉じる
	/// </summary>
	public void Close()
	{
		gameObject.SetActive( false);
	}

	/// <summary>
	/// ウインドウを開いているかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsOpen()
	{
		// activeSelf reflects only this object's own flag, not whether its parents are active.
		return gameObject.activeSelf;
	}
}
