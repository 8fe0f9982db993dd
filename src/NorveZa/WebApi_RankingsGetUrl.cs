/*
 * Asks the server for a ranking display URL through a POST carrying the access token and ranking
 * id. The reply's token refreshes the stored access token, and its url goes to ParamManager
 * through SetUrl, where a later GetUrl call collects it once.
 */
using System;
using External;
using UnityEngine;

namespace NorveZa {
  /// <summary>
  /// WEBAPI : ランキング表示用 URL の取得
  /// </summary>
  public class WebApi_RankingsGetUrl : WebApi {
    public override string ApiUrl {
      get { return "/api/rankings/geturl.json"; }
    }

    public override HttpMethodType HttpMethod {
      get { return HttpMethodType.Post; }
    }

    public WebApi_RankingsGetUrl() {
      // Each instance owns one RequestParam, which SetRequestParam casts back and fills.
      requestParam = new RequestParam();
    }

    [Serializable]
    public class RequestParam : RequestParamBase {
      public string access_token;
      public int ranking_id;

      public override bool IsValid {
        // Rejects an empty token or a ranking id of 0 or below.
        get { return !String.IsNullOrEmpty(access_token) && ranking_id > 0; }
      }
    }

    [Serializable]
    public class ResponseParam : ResponseParamBase {
      public string token;
      public UrlData data;
    }

    [Serializable]
    public class UrlData {
      public string url;
    }

    // --- ここから Public ファンクション

    /// <summary>
    /// リクエスト用パラメータをセットする
    /// </summary>
    public bool SetRequestParam(string accessToken, int rankingId) {
      // Values are stored even when invalid; the return value only reports IsValid, and callers
      // decide whether to Send.
      var param = (RequestParam)requestParam;
      param.access_token = accessToken;
      param.ranking_id = rankingId;

      return param.IsValid;
    }

    /// <summary>
    /// レスポンスの JSON 文字列からレスポンス用パラメータクラスにセットする
    /// </summary>
    /// <param name="json">JSON 文字列</param>
    public override void ResponseParamFromJson(string json) {
      var param = SetResponseParam<ResponseParam>(json);

      bool isSaveRequired = false;

      // The token is set with save = false and saved once below only if it changed. An empty token
      // keeps the stored one.
      if (!String.IsNullOrEmpty(param.token) && ParamManager.instance.SetAcessToken(param.token, false)) {
        isSaveRequired = true;
      }

      Debug.Log("URL = " + param.data.url);
      ParamManager.instance.SetUrl(param.data.url);

      if (isSaveRequired) {
        ParamManager.instance.Save();
      }
    }
  }
}
