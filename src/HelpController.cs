/*
 * Drives the two-page help screen: Next swaps the first background for the second, Start clears
 * the first-launch flag in memory and in saved prefs, resets game data and loads the game scene,
 * and Cancel returns to the title.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using External;

public class HelpController : MonoBehaviour
{
	[SerializeField, Tooltip("BG1")]
	private GameObject	m_bgFirst	= null;

	[SerializeField, Tooltip("BG2")]
	private GameObject	m_bgSecond	= null;

	private bool		m_isEnd		= false;
	
	private void Start()
	{
		m_bgFirst.SetActive( true);
		m_bgSecond.SetActive( false);
	}
	
	private void Update()
	{
		
	}
	public void OnClickNext()
	{
		// m_isEnd is set only by Start and Cancel; once a scene load is requested, all three
		// buttons ignore further presses.
		if( m_isEnd)
		{
			return;
		}
		// サウンド再生
		SoundManager.instance.PlaySe( SoundManager.SeId.ButtonDecide);

		m_bgFirst.SetActive( false);
		m_bgSecond.SetActive( true);
	}

	public void OnClickStart()
	{
		if( m_isEnd)
		{
			return;
		}
		// サウンド再生
		SoundManager.instance.PlaySe( SoundManager.SeId.ButtonDecide);

		if( GameCommonManager.instance.isFirst)
		{
			GameCommonManager.instance.isFirst = false;
			EncryptedPlayerPrefs.SaveBool( AppDefine.KeyStartUp, false, true);
		}

		// ゲームデータ初期化
		GameCommonManager.instance.ResetGameData();

		// サウンド停止
		SoundManager.instance.StopBgm();

		// 終了フラグオン
		m_isEnd = true;

		// シーン遷移
		SceneLoadManager.instance.LoadNextScene( SceneLoadManager.SceneGame);

	}

	public void OnClickCancel()
	{
		if( m_isEnd)
		{
			return;
		}
		// サウンド再生
		SoundManager.instance.PlaySe( SoundManager.SeId.ButtonCancel);

		// 終了フラグオン
		m_isEnd = true;

		// シーン遷移
		SceneLoadManager.instance.LoadNextScene( SceneLoadManager.SceneTitle);

	}
}
