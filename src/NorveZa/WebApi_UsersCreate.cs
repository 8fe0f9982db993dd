/*
 * Registers a user through a POST with the device id, OS id, app id, nickname and headers. The
 * reply's id, token and password go into ParamManager together through SetParam, which writes only
 * the values that differ and saves once.
 */
using System;
using External;
using UnityEngine;

namespace NorveZa {
  /// <summary>
  /// WEBAPI : 対象ユーザーとメトリックのデータ生成
  /// </summary>
  public class WebApi_UsersCreate : WebApi {
    public override string ApiUrl {
      get { return "/api/users/create.json"; }
    }

    public override HttpMethodType HttpMethod {
      get { return HttpMethodType.Post; }
    }

    public WebApi_UsersCreate() {
      requestParam = new RequestParam();
    }

    [Serializable]
    public class RequestParam : RequestParamBase {
      /// <summary>端末ID</summary>
      public string uniqueid;
      /// <summary>OSのID</summary>
      public string osid;
      /// <summary>アプリケーションID</summary>
      public string contentid;
      /// <summary>ニックネーム</summary>
      public string nickname;
      /// <summary>HTTPヘッダー</summary>
      public string headers;

      public override bool IsValid {
        // Only uniqueid is checked, so osid, contentid, nickname and headers may be empty.
        get { return !string.IsNullOrEmpty(uniqueid); }
      }
    }

    [Serializable]
    public class ResponseParam : ResponseParamBase {
      public string token;
      public UserData data;
    }

    /// <summary>
    /// リクエスト用パラメータをセットする
    /// </summary>
		public bool SetRequestParam(string terminalId, string osId, string appId, string nickName, string headers) {
      // All five fields are overwritten on every call, valid or not.
      var param = (RequestParam)requestParam;
      param.uniqueid = terminalId;
      param.osid = osId;
      param.contentid = appId;
      param.nickname = nickName;
      param.headers = headers;

      return param.IsValid;
    }

    /// <summary>
    /// レスポンスの JSON 文字列からレスポンス用パラメータクラスにセットする
    /// </summary>
    /// <param name="json">JSON 文字列</param>
    public override void ResponseParamFromJson(string json) {
      var param = SetResponseParam<ResponseParam>(json);

      // There is no guard for empty values here, unlike the check reply. A reply with token "" or
      // uuid 0 replaces stored values that differ, and SetParam then saves once.
      ParamManager.instance.SetParam(param.data.uuid, param.token, param.data.mpw);
		}
  }
}
