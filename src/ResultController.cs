/*
 * Runs the result screen. Start either shows the continue offer, when isDispContinue is set, or
 * goes straight to the score panel and saves a new high score. Continue plays a video ad in the
 * CrMovie coroutine. Once the ad closes, it flags isContinue and reloads the game scene; a failed
 * or unprepared ad instead frees the buttons and opens the system window. Buttons are ignored
 * after a scene change begins or while the window is open, and ChangeScene hides the footer banner
 * before loading.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using SocialConnector;
using External;

public class ResultController : MonoBehaviour
{
	/// <summary>
	/// Shown in the system window when the ad reports NotPrepared or Failure.
	/// </summary>
	private static readonly string MovieErrorText = "ネットワークに\n接続できないため\n動画広告の再生に\n失敗しました。";

	[SerializeField, Tooltip("動画再生下地")]
	private GameObject		m_baseMovie		= null;

	[SerializeField, Tooltip("リザルト下地")]
	private GameObject		m_baseResult	= null;

	[SerializeField, Tooltip("シェアボタン")]
	private GameObject		m_buttonShare	= null;

	[SerializeField, Tooltip("本日の売上テキスト")]
	private Text			m_scoreText		= null;

	[SerializeField, Tooltip("最高売上テキスト")]
	private Text			m_highScoreText	= null;

	[SerializeField, Tooltip("紙吹雪エフェクト")]
	private GameObject		m_effectConfetti = null;

	[SerializeField, Tooltip("システムウインドウ")]
	private UISystemWindow	m_systemWindow	= null;

	[SerializeField, Tooltip("背景")]
	private Image			m_bg			= null;

	[SerializeField, Tooltip("通常用背景スプライト")]
	private Sprite			m_sprite		= null;

	/// <summary>
	/// ビデオ広告終了
	/// </summary>
	private bool			m_movieEnd		= false;
	/// <summary>
	/// ビデオ失敗
	/// </summary>
	private bool			m_movieError	= false;

	private bool m_isEnd = false;

	private void Start()
	{
		// サウンド再生
		SoundManager.instance.PlayBgm( SoundManager.BgmId.OutGame);

		// 動画を再生できる場合
		GameCommonManager gameCommonManager = GameCommonManager.instance;

		if( gameCommonManager.isDispContinue)
		{
			m_baseMovie.SetActive( true);
			m_baseResult.SetActive( false);
			m_buttonShare.SetActive( false);
		}
		else
		{
			// 最高売り上げ状況
			if( gameCommonManager.isHighScore)
			{
				// サウンド再生
				SoundManager.instance.PlaySe( SoundManager.SeId.ResultGreat);

				m_effectConfetti.SetActive( true);
				gameCommonManager.SaveHighScore();
			}
			else
			{
				// サウンド再生
				SoundManager.instance.PlaySe( SoundManager.SeId.Result);
			}

			m_baseMovie.SetActive( false);
			m_baseResult.SetActive( true);
			m_buttonShare.SetActive( true);
		}
		m_scoreText.text		= gameCommonManager.Score.ToString();
		m_highScoreText.text	= gameCommonManager.HighScore.ToString();
		// Closed up front because IsOpen gates every button; a window left open would block the
		// whole screen.
		m_systemWindow.Close();

		// 通常時はスプライトを戻す
		if( !gameCommonManager.isHighScore)
		{
			// The background is swapped to m_sprite only when there is no new high score;
			// otherwise the scene's own sprite stays.
			m_bg.sprite = m_sprite;
		}

		// フッターバナー表示
		AdfurikunManager.instance.ShowFooterBanner( true);
	}
	private void Update()
	{
		
	}

	/// <summary>
	/// Continueボタン押下
	/// </summary>
	public void OnClickContinue()
	{
		if( m_isEnd)
		{
			return;
		}
		if( m_systemWindow.IsOpen())
		{
			return;
		}
		// サウンド再生
		SoundManager.instance.PlaySe( SoundManager.SeId.ButtonDecide);

		// CrMovie sets m_isEnd before its first yield, so a second Continue press cannot start
		// another ad.
		StartCoroutine( CrMovie());
	}
	
	/// <summary>
	/// Resultボタン押下
	/// </summary>
	public void OnClickResult()
	{
		if( m_isEnd)
		{
			return;
		}
		if( m_systemWindow.IsOpen())
		{
			return;
		}
		// サウンド再生
		SoundManager.instance.PlaySe( SoundManager.SeId.ButtonDecide);
		
		// 最高売り上げ状況
		if( GameCommonManager.instance.isHighScore)
		{
			// サウンド再生
			SoundManager.instance.PlaySe( SoundManager.SeId.ResultGreat);
			
			m_effectConfetti.SetActive( true);
			GameCommonManager.instance.SaveHighScore();
		}
		else
		{
			// サウンド再生
			SoundManager.instance.PlaySe( SoundManager.SeId.Result);
		}
		
		m_baseMovie.SetActive( false);
		m_baseResult.SetActive( true);
		m_buttonShare.SetActive( true);
	}
	
	/// <summary>
	/// Retryボタン押下
	/// </summary>
	public void OnClickRetry()
	{
		if( m_isEnd)
		{
			return;
		}
		if( m_systemWindow.IsOpen())
		{
			return;
		}
		// サウンド再生
		SoundManager.instance.PlaySe( SoundManager.SeId.ButtonDecide);

		// サウンド停止
		SoundManager.instance.StopBgm();

		// ゲームデータ初期化
		GameCommonManager.instance.ResetGameData();

		ChangeScene( SceneLoadManager.SceneGame);
	}

	/// <summary>
	/// Titleボタン押下
	/// </summary>
	public void OnClickTitle()
	{
		if( m_isEnd)
		{
			return;
		}
		if( m_systemWindow.IsOpen())
		{
			return;
		}
		// サウンド再生
		SoundManager.instance.PlaySe( SoundManager.SeId.ButtonDecide);

		ChangeScene( SceneLoadManager.SceneTitle);
	}

	/// <summary>
	/// Twitterボタン押下
	/// </summary>
	public void OnClickTwitter()
	{
		if( m_isEnd)
		{
			return;
		}
		if( m_systemWindow.IsOpen())
		{
			return;
		}

		StartCoroutine( Share());
	}

	/// <summary>
	/// システムディアログOkボタン押下
	/// </summary>
	public void OnClickSystemWindowOk()
	{
		// Ok and Cancel both just close the window; they differ only in the sound played.
		if( !m_systemWindow.IsOpen())
		{
			return;
		}
		
		// サウンド再生
		SoundManager.instance.PlaySe( SoundManager.SeId.ButtonDecide);
		
		m_systemWindow.Close();
	}

	/// <summary>
	/// システムディアログキャンセルボタン押下
	/// </summary>
	public void OnClickSystemWindowCancel()
	{
		if( !m_systemWindow.IsOpen())
		{
			return;
		}

		// サウンド再生
		SoundManager.instance.PlaySe( SoundManager.SeId.ButtonCancel);

		m_systemWindow.Close();
	}

	/// <summary>
	/// シーンを変更
	/// </summary>
	/// <param name="scene"></param>
	private void ChangeScene( string scene)
	{
		// フッターバナー非表示
		AdfurikunManager.instance.ShowFooterBanner( false);

		m_isEnd = true;

		SceneLoadManager.instance.LoadNextScene( scene);
	}

	/// <summary>
	/// 動画コールバック
	/// </summary>
	/// <param name="result"></param>
	private void MovieCallback(AdfurikunManager.MovieInterstitialResult result )
	{
		Debug.Log( "MovieCallback - " + result);
		switch( result)
		{
		case AdfurikunManager.MovieInterstitialResult.NotPrepared:
			// NotPrepared and Failure end the wait with an error and Close ends it without one.
			// Start and Success change nothing, so a completed ad still waits for its Close.
			m_movieEnd		= true;
			m_movieError	= true;
			break;
		case AdfurikunManager.MovieInterstitialResult.Failure:
			m_movieEnd		= true;
			m_movieError	= true;
			break;
		case AdfurikunManager.MovieInterstitialResult.Close:
			m_movieEnd = true;
			break;
		}
	}

	private IEnumerator CrMovie()
	{
		// Set before any yield so the other buttons stay blocked for the whole ad.
		m_isEnd = true;

		// サウンド停止
		SoundManager.instance.StopBgm();
		
		// Reset before the play call because PlayMovieInterstitial may answer NotPrepared
		// synchronously; if reset afterwards, that answer would be lost and the loop below would
		// never end.
		m_movieError	= false;
		m_movieEnd		= false;
		AdfurikunManager.instance.PlayMovieInterstitial( MovieCallback);
		
		// Polls once per frame; in the synchronous NotPrepared case the flag is already true and
		// the loop is skipped.
		while( !m_movieEnd)
		{
			yield return null;
		}
		
		// エラー発生
		if( m_movieError)
		{
			Debug.Log( "movieError");

			// Clearing m_isEnd hands control back to the buttons so the player can retry or leave
			// after closing the window.
			m_isEnd = false;
			
			SoundManager.instance.PlayBgm( SoundManager.BgmId.OutGame);
			
			// システムウインドウ開く
			m_systemWindow.Open( MovieErrorText);
			
			yield break;
		}

		// ゲームデータに続行を通知
		GameCommonManager.instance.isContinue = true;

		ChangeScene( SceneLoadManager.SceneGame);
	}

	/// <summary>
	/// 画像付きシェア処理
	/// </summary>
	private IEnumerator Share()
	{
		// Replaces "Bento" with "Share" in the sprite name, so Bento03 becomes Share03.png under
		// AppDefine.ShareFilePath.
		string spriteName	= GameCommonManager.instance.shareSpriteName.Replace( "Bento", "Share");
		string filePath		= AppDefine.ShareFilePath + "/" + spriteName + ".png";

		Handheld.SetActivityIndicatorStyle( AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator();
		using ( UnityWebRequest request = UnityWebRequest.Get( filePath))
		{
			yield return request.SendWebRequest();

			// ぐるぐる非表示
			Handheld.StopActivityIndicator();

			string filePathTmp = Application.temporaryCachePath + "/" + AppDefine.ShareFileName;
			// The downloaded bytes are copied to a file in the temporary cache path, and that file
			// path is what SocialConnector.Share receives.
			System.IO.File.WriteAllBytes( filePathTmp, request.downloadHandler.data);
			
			// 画像付きでシェアへ
			SocialConnector.SocialConnector.Share( AppDefine.ShareText, AppDefine.ShareUrl, filePathTmp);
		}
	}
}
