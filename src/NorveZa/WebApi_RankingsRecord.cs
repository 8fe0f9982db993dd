/*
 * Records a score on a ranking through a POST with the access token, ranking id and score. The
 * reply may carry a new token, which replaces the stored one. The rank data stays in the response
 * parameters, readable through GetResponseParam.
 */
using System;
using External;
using UnityEngine;

namespace NorveZa {
  /// <summary>
  /// WEBAPI : ランキングへの記録
  /// </summary>
  public class WebApi_RankingsRecord : WebApi {
    public override string ApiUrl {
      get { return "/api/rankings/record.json"; }
    }

    public override HttpMethodType HttpMethod {
      get { return HttpMethodType.Post; }
    }

    public WebApi_RankingsRecord() {
      requestParam = new RequestParam();
    }

    [Serializable]
    public class RequestParam : RequestParamBase {
      public string access_token;
      public int ranking_id;
      public int score;

      public override bool IsValid {
        // A score of 0 is accepted, while the ranking id must be at least 1 and the token
        // non-empty.
        get { return !String.IsNullOrEmpty(access_token) &&
                     ranking_id > 0 && score >= 0; }
      }
    }

    [Serializable]
    public class ResponseParam : ResponseParamBase {
      public string token;
      public RankingData data;
    }

    [Serializable]
    public class RankingData {
      public int ranking_id;
      public int rank_num;
    }

    // --- ここから Public ファンクション

    /// <summary>
    /// リクエスト用パラメータをセットする
    /// </summary>
    public bool SetRequestParam(string accessToken, int rankingId, int score) {
      // The fields are overwritten even when the result is false.
      var param = (RequestParam)requestParam;
      param.access_token = accessToken;
      param.ranking_id = rankingId;
      param.score = score;

      return param.IsValid;
    }

    /// <summary>
    /// レスポンスの JSON 文字列からレスポンス用パラメータクラスにセットする
    /// </summary>
    /// <param name="json">JSON 文字列</param>
    public override void ResponseParamFromJson(string json) {
      var param = SetResponseParam<ResponseParam>(json);

      if (!String.IsNullOrEmpty(param.token)) {
        // Uses the default save = true instead of batching with ParamManager.Save. An empty token
        // leaves the stored one alone, and an unchanged one writes nothing.
        ParamManager.instance.SetAcessToken(param.token);
      }
    }
  }
}
