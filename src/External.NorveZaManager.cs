/*
 * Fronts the NorveZa ranking web API: user creation, account check, ranking URL fetch and score
 * recording. Each request goes through WebApiManager with a timeout of 3 and is answered through
 * one (bool, string) callback. SetNorveZaApiCallback allows one request at a time by holding that
 * callback until CallResultNorveZaApi clears and invokes it, so a request made while another is
 * pending is refused with "Requesting". Only a successful create or check sets isUseNetwork, and
 * the two ranking requests fail at once without it or without a nonzero user id.
 */
using UnityEngine;
using NorveZa;
using External;

/// <summary>
/// ランキングを管理する
/// </summary>
public class NorveZaManager : SingletonMonoBehaviour< NorveZaManager>
{
	/// <summary>
	/// ランキング結果コールバック
	/// </summary>
	private System.Action< bool, string>	m_OnResultNorveZaApi	= null;

	/// <summary>
	/// 通信はできるか
	/// </summary>
	private bool							isUseNetwork			= false;

	/// <summary>
	/// NorveZaに登録済みか
	/// </summary>
	public bool isRegisteredNorveZa			{ get { return NorveZa.ParamManager.instance.UserId != 0; } }

	/// <summary>
	/// ランキングURL
	/// </summary>
	public string rankingUrl					{ get; set; }

	/// <summary>
	/// ランキング使うか
	/// </summary>
	/// <returns></returns>
	public bool IsUseRanking()
	{
		// Returns false unconditionally; no state of this class is consulted.
		return false;
	}
	
	/// <summary>
	/// ユーザー作成要求
	/// </summary>
	/// <param name="onResult"></param>
	public void RequestUsersCreate( string nickname, System.Action< bool, string> onResult)
	{
		// A refused call has already been answered with "Requesting", so it just returns here.
		if( !SetNorveZaApiCallback( onResult))
		{
			return;
		}
		
		// すでに領域作っているときは登録要求しない
		if( isRegisteredNorveZa)
		{
			// 作成済み
			CallResultNorveZaApi( false, "Already registered");
			return;
		}

		WebApiManager webApiManager	= WebApiManager.instance;
		WebApi_UsersCreate request	= new WebApi_UsersCreate();
		request.Timeout				= 3f;
		request.SetRequestParam( webApiManager.GetTerminalId(), webApiManager.GetOsId( true), webApiManager.GetContentId(), nickname, "");
		
		webApiManager.Send( request, OnSuccessUsersCreate, OnErrorUsersCreate);
	}
	
	/// <summary>
	/// ユーザー作成成功
	/// </summary>
	/// <param name="data"></param>
	private void OnSuccessUsersCreate( string data)
	{
		// Success of either user call is what opens the ranking requests; the response data itself
		// is not read.
		isUseNetwork = true;
		CallResultNorveZaApi( true, "");
	}
	
	/// <summary>
	/// ユーザー作成失敗
	/// </summary>
	/// <param name="error"></param>
	private void OnErrorUsersCreate( string error)
	{
		// A failed create or check closes the ranking requests again, even if an earlier call had
		// succeeded.
		isUseNetwork = false;
		CallResultNorveZaApi( false, error);
	}
	
	/// <summary>
	/// アカウント存在確認要求
	/// </summary>
	/// <param name="onResult"></param>
	public void RequestUsersCheck( System.Action< bool, string> onResult)
	{
		if( !SetNorveZaApiCallback( onResult))
		{
			return;
		}
		
		WebApiManager webApiManager	= WebApiManager.instance;
		WebApi_UsersCheck request	= new WebApi_UsersCheck();
		request.Timeout				= 3f;
		request.SetRequestParam( webApiManager.GetTerminalId());
		
		webApiManager.Send( request, OnSuccessUsersCheck, OnErrorUsersCheck);
	}
	
	/// <summary>
	/// アカウント存在確認成功
	/// </summary>
	/// <param name="data"></param>
	private void OnSuccessUsersCheck( string data)
	{
		isUseNetwork = true;
		CallResultNorveZaApi( true, "");
	}
	
	/// <summary>
	/// アカウント存在確認失敗
	/// </summary>
	/// <param name="error"></param>
	private void OnErrorUsersCheck( string error)
	{
		isUseNetwork = false;
		
		CallResultNorveZaApi( false, error);
	}
	
	/// <summary>
	/// ランキングURL取得要求
	/// </summary>
	/// <param name="onResult"></param>
	public void RequestRankingsGetUrl( System.Action< bool, string> onResult)
	{
		if( !SetNorveZaApiCallback( onResult))
		{
			return;
		}
		
		// Network is checked before registration, so a device with no successful user call gets
		// "Unuse Network" even when it is also unregistered.
		if( !isUseNetwork)
		{
			// 通信不可能
			CallResultNorveZaApi( false, "Unuse Network");
			return;
		}
		
		// アカウント未作成
		if( !isRegisteredNorveZa)
		{
			CallResultNorveZaApi( false, "Not registered");
			return;
		}

		WebApi_RankingsGetUrl request	= new WebApi_RankingsGetUrl();
		request.Timeout					= 3f;
		request.SetRequestParam( External.SingletonMonoBehaviour<NorveZa.ParamManager>.instance.AccessToken, AppDefine.RankingId);

		External.SingletonMonoBehaviour<NorveZa.WebApiManager>.instance.Send( request, OnSuccessUsersLogin, OnErrorUsersLogin);
	}
	
	/// <summary>
	/// ランキングURL取得成功
	/// </summary>
	/// <param name="data"></param>
	private void OnSuccessUsersLogin( string data)
	{
		// The URL is taken from ParamManager.GetUrl(true); the response string is not used.
		rankingUrl = External.SingletonMonoBehaviour<NorveZa.ParamManager>.instance.GetUrl( true);
		CallResultNorveZaApi( true, "");
	}
	
	/// <summary>
	/// ランキングURL取得失敗
	/// </summary>
	/// <param name="error"></param>
	private void OnErrorUsersLogin( string error)
	{
		CallResultNorveZaApi( false, error);
	}
	
	/// <summary>
	/// スコア記録要求
	/// </summary>
	/// <param name="score"></param>
	/// <param name="onResult"></param>
	public void RequestRankingsRecord( int score, System.Action< bool, string> onResult)
	{
		if( !SetNorveZaApiCallback( onResult))
		{
			return;
		}
		
		if( !isUseNetwork)
		{
			// 通信不可能
			CallResultNorveZaApi( false, "Unuse Network");
			return;
		}
		
		if( !isRegisteredNorveZa)
		{
			// This message reads "No registered", unlike "Not registered" in
			// RequestRankingsGetUrl, so callers matching on text must handle both.
			CallResultNorveZaApi( false, "No registered");
			return;
		}

		WebApi_RankingsRecord request	= new WebApi_RankingsRecord();
		request.Timeout					= 3f;
		request.SetRequestParam( External.SingletonMonoBehaviour<NorveZa.ParamManager>.instance.AccessToken, AppDefine.RankingId, score);

		External.SingletonMonoBehaviour<NorveZa.WebApiManager>.instance.Send( request, OnSuccessRankingsRecord, OnErrorRankingsRecord);
	}

	/// <summary>
	/// スコア記録要求
	/// </summary>
	/// <param name="onResult"></param>
	public void RequestRankingsRecord( System.Action< bool, string> onResult)
	{
		// Records the score held by GameCommonManager at call time.
		RequestRankingsRecord( External.SingletonMonoBehaviour<GameCommonManager>.instance.score, onResult);
	}
	
	/// <summary>
	/// スコア記録成功
	/// </summary>
	/// <param name="data"></param>
	private void OnSuccessRankingsRecord( string data)
	{
		CallResultNorveZaApi( true, "");
	}
	
	/// <summary>
	/// スコア記録失敗
	/// </summary>
	/// <param name="error"></param>
	private void OnErrorRankingsRecord( string error)
	{
		CallResultNorveZaApi( false, error);
	}
		
	/// <summary>
	/// コールバック登録
	/// </summary>
	/// <param name="onResult"></param>
	/// <returns></returns>
	private bool SetNorveZaApiCallback( System.Action< bool, string> onResult)
	{
		// 通信中は廃棄
		if( m_OnResultNorveZaApi != null)
		{
			// A null onResult passes this check and is stored as null below, leaving no pending
			// marker, so such a request neither receives a result nor blocks the next one.
			if( onResult != null)
			{
				onResult( false, "Requesting");
			}
			return false;
		}
		
		m_OnResultNorveZaApi = onResult;
		return true;
	}
	
	/// <summary>
	/// 結果
	/// </summary>
	/// <param name="result"></param>
	private void CallResultNorveZaApi( bool result, string error)
	{
		if( m_OnResultNorveZaApi != null)
		{
			// Cleared before invoking so the callback can start the next request from inside
			// itself without being refused as busy.
			System.Action< bool, string> callback	= m_OnResultNorveZaApi;
			m_OnResultNorveZaApi					= null;
			callback( result, error);
		}
	}
}
