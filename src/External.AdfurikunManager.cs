/*
 * Wraps the Adfurikun ad SDK as a singleton that persists across scenes and manages one
 * custom-size footer banner and the video interstitial. Start builds the banner first, which is
 * created only on Android and sized from three inspector vectors, and then hooks the video utility
 * to this GameObject. Callers toggle the banner with ShowFooterBanner and request a video with
 * PlayMovieInterstitial. Its callback is stored and then fed by MovieInterstitialCallback as
 * status reports arrive, until a Failure or Close drops it.
 */
using System.Collections;
using UnityEngine;
using External;

public class AdfurikunManager : SingletonMonoBehaviour< AdfurikunManager>
{
	// 動画広告の表示結果
	public enum MovieInterstitialResult
	{
		NotPrepared,			// 再生準備未完了
		Start,					// 再生開始
		Success,				// 再生完了
		Failure,				// 再生失敗
		Close,					// 動画を閉じた
	}

	[SerializeField, Tooltip("バナー情報")]				private AdfurikunBannerAd	m_BannerAd	= null;
	[SerializeField, Tooltip("バナーサイズ")]				private Vector2		m_BannerSize;
	[SerializeField, Tooltip("スクリーンサイズ")]			private Vector2		m_ScreenSize;
	[SerializeField, Tooltip("バナー表示サイズ")]			private Vector2		m_BannerDispSize;

	/// <summary>
	/// Index given to showBannerAd and hideBannerAd; it stays 0 because InitBanner adds just one
	/// banner.
	/// </summary>
	private static int				BANNER_AD_INDEX         = 0;							// アダプターが1つであることを前提とした場合、常に0を入れておく。

	private AdfurikunUtility m_BannerUtility		= null;									// バナー広告の基本部分。
	/// <summary>
	/// Also passed to addCustomSizeAd when the banner is created, so a ShowFooterBanner call made
	/// before Start changes what is passed there.
	/// </summary>
	private bool m_IsBannerShowing					= false;								// 現在表示しているかどうかの状態

	private AdfurikunMovieInterstitialUtility movieInterstitialUtility = null;				// 動画広告の基本部分。
	private System.Action< MovieInterstitialResult>	movieInterstitialCallback	= null;		// 動画広告のコールバック


	/// <summary>
	/// 現在の表示状態
	/// </summary>
	public bool isBannerShowing { get { return m_IsBannerShowing; } }

	/// <summary>
	/// 動画広告の実行準備ができたか
	/// </summary>
	public bool isPreparedMovieInterstitial { get { return movieInterstitialUtility != null && movieInterstitialUtility.isPreparedMovieInterstitial(); } }

	protected override void Initialize()
	{
		// シーンをまたいで保持する
		DontDestroyOnLoad( gameObject);
	}

	private void Start()
	{
		// バナー初期化
		InitBanner();
		// 動画初期化
		SetupMovieInterstitial();
	}

	/// <summary>
	/// バナー情報初期化
	/// </summary>
	private void InitBanner()
	{
		// m_BannerUtility is assigned before the app id check, so this guard also blocks a second
		// attempt after an earlier call returned without creating a banner.
		if( m_BannerUtility != null)
		{
			return;
		}

		m_BannerUtility = AdfurikunUtility.instance;
		string appId = null;
		if( Application.platform == RuntimePlatform.Android)
		{
			appId = m_BannerAd.androidAppID;
		}
		
		// Every non-Android platform leaves appId null, so no banner is created there.
		if( string.IsNullOrEmpty( appId))
		{
			return;
		}

		// 表示座標を計算
		float screenToDispScale	= m_ScreenSize.y * m_BannerSize.y / m_BannerDispSize.y;
		// Combined with the line above, height = Screen.height * m_BannerDispSize.y /
		// m_ScreenSize.y; e.g. a display height of 100 on a 1136 reference gives 200 on a
		// 2272-pixel screen. All three y sizes must be nonzero or the result is not finite.
		float adsSizeY			= m_BannerSize.y * Screen.height / screenToDispScale;
		
		float adsPosY = Screen.height - adsSizeY;
		// Width keeps the banner's aspect ratio and x centres it; with m_BannerSize 320x50 the 200
		// height gives width 1280, and a 1440-wide screen puts x at 80.
		float adsSizeX = (m_BannerSize.x / m_BannerSize.y) * adsSizeY;
		float adsPosX = (Screen.width - adsSizeX)/2f;
		
		Debug.Log( string.Format( "InitBanner x:{0} y:{1} w:{2} h:{3}", adsPosX, adsPosY, adsSizeX, adsSizeY));

		// バナー広告を作成
		m_BannerUtility.addCustomSizeAd( appId, adsPosX, adsPosY, adsSizeX, adsSizeY
		                                , m_BannerAd.transition, m_IsBannerShowing);
	}
	
	/// <summary>
	/// バナーを表示・非表示にする。
	/// </summary>
	/// <param name="bShow"></param>
	public void ShowFooterBanner( bool bShow)
	{
		// Repeating the current state does nothing; the flag is stored before the utility check,
		// so it is kept even when the SDK instance is missing.
		if (m_IsBannerShowing == bShow)
		{
			return;
		}

		m_IsBannerShowing = bShow;
		AdfurikunUtility utility = AdfurikunUtility.instance;
		if( utility == null)
		{
			return;
		}
		
		if (m_IsBannerShowing) {
			Debug.Log("showBannerAd : " + BANNER_AD_INDEX);
			utility.showBannerAd(BANNER_AD_INDEX);
		} else {
			Debug.Log("hideBannerAd : " + BANNER_AD_INDEX);
			utility.hideBannerAd(BANNER_AD_INDEX);
		}		
	}

	/// <summary>
	/// 動画初期化
	/// </summary>
	private void SetupMovieInterstitial()
	{
		movieInterstitialUtility = AdfurikunMovieInterstitialUtility.instance;
		if( movieInterstitialUtility != null)
		{
			movieInterstitialUtility.setMovieInterstitialSrcObject( gameObject);
		}
	}
	
	public void PlayMovieInterstitial( System.Action< MovieInterstitialResult> callback)
	{
		if( callback == null)
		{
			return;
		}
		if( movieInterstitialUtility == null)
		{
			callback( MovieInterstitialResult.NotPrepared);
			return;
		}
		// Both unprepared cases answer NotPrepared before this method returns and leave any
		// earlier stored callback in place.
		if( !isPreparedMovieInterstitial)
		{
			callback( MovieInterstitialResult.NotPrepared);
			return;
		}
		movieInterstitialCallback = callback;
		Debug.Log( "PlayMovieInterstitial : callback = " + callback);
		movieInterstitialUtility.playMovieInterstitial();
	}

	public void MovieInterstitialCallback(ArrayList vars)
	{	
		// Elements 0 to 2 are cast to status, app id and ad network key; a shorter list or other
		// element types throw here.
		AdfurikunMovieInterstitialUtility.ADF_MovieStatus status	= (AdfurikunMovieInterstitialUtility.ADF_MovieStatus)vars[0];
		string					appID	= (string)vars[1];
		string					adnetworkKey	= (string)vars[2];		
		
		switch(status)
		{
		case AdfurikunMovieInterstitialUtility.ADF_MovieStatus.NOT_PREPARED:	// 広告の表示準備が未完了
			Debug.Log( appID + ":準備が未完了");
			CallMovieInterstitialCallback( MovieInterstitialResult.NotPrepared);
			break;
		// PREPARED is only logged, so callers never receive a result for it.
		case AdfurikunMovieInterstitialUtility.ADF_MovieStatus.PREPARED:		// 広告の表示準備が完了
			Debug.Log(appID + ":準備完了");
			break;
		case AdfurikunMovieInterstitialUtility.ADF_MovieStatus.START:			// 動画の再生が開始される直前				
			Debug.Log( appID + ":再生開始 (" + adnetworkKey + ")");
			CallMovieInterstitialCallback( MovieInterstitialResult.Start);
			break;
		case AdfurikunMovieInterstitialUtility.ADF_MovieStatus.FINISH:			// 再生完了
			Debug.Log( appID + ":再生完了");
			CallMovieInterstitialCallback( MovieInterstitialResult.Success);
			break;
		case AdfurikunMovieInterstitialUtility.ADF_MovieStatus.ERROR:			// 動画を再生中にエラー発生
			Debug.Log( appID + ":再生失敗");
			CallMovieInterstitialCallback( MovieInterstitialResult.Failure);
			break;
		case AdfurikunMovieInterstitialUtility.ADF_MovieStatus.CLOSE:			// 動画を閉じた
			Debug.Log( appID + ":動画を閉じた");
			CallMovieInterstitialCallback( MovieInterstitialResult.Close);
			break;
		}
	}

	/// <summary>
	/// 動画コールバック
	/// </summary>
	/// <param name="result"></param>
	private void CallMovieInterstitialCallback( MovieInterstitialResult result)
	{
		if( movieInterstitialCallback != null)
		{
			// Start and Success leave the callback registered so the Close that follows still
			// reaches the same caller.
			movieInterstitialCallback( result);

			// 失敗時と閉じた時にコールバック破棄する
			switch( result)
			{
			case MovieInterstitialResult.Failure:
			case MovieInterstitialResult.Close:
				movieInterstitialCallback = null;
				break;
			}
		}
	}
}
