/*
 * Looks up the user for a device unique id through a POST. The reply's token, user id and password
 * each replace the stored value only when present and different. All changes are written with save
 * = false and flushed by a single ParamManager.Save at the end.
 */
using System;
using External;
using UnityEngine;

namespace NorveZa {
  /// <summary>
  /// WEBAPI : ユーザー情報の取得
  /// </summary>
  public class WebApi_UsersCheck : WebApi {
    public override string ApiUrl {
      get { return "/api/users/check.json"; }
    }

    public override HttpMethodType HttpMethod {
      get { return HttpMethodType.Post; }
    }

    public WebApi_UsersCheck() {
      requestParam = new RequestParam();
    }

    [Serializable]
    public class RequestParam : RequestParamBase {
      public string uniqueid;

      public override bool IsValid {
        // Only uniqueid is required, and both null and "" count as invalid.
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
    public bool SetRequestParam(string uniqueId) {
      // The id is stored even if invalid.
      var param = (RequestParam)requestParam;
      param.uniqueid = uniqueId;

      return param.IsValid;
    }

    /// <summary>
    /// レスポンスの JSON 文字列からレスポンス用パラメータクラスにセットする
    /// </summary>
    /// <param name="json">JSON 文字列</param>
    public override void ResponseParamFromJson(string json) {
      var param = SetResponseParam<ResponseParam>(json);

      bool isSaveRequired = false;

      // An empty token keeps the stored one.
      if (!String.IsNullOrEmpty(param.token) && ParamManager.instance.SetAcessToken(param.token, false)) {
        isSaveRequired = true;
      }

      // A reply without a user id (0) keeps the stored id.
      if (param.data.uuid > 0 && ParamManager.instance.SetUserId(param.data.uuid, false)) {
        isSaveRequired = true;
      }

      // An empty mpw keeps the stored password.
      if (!String.IsNullOrEmpty(param.data.mpw) && ParamManager.instance.SetPassword(param.data.mpw, false)) {
        isSaveRequired = true;
      }

      // Nothing is saved when the reply matches what ParamManager already holds.
      if (isSaveRequired) {
        ParamManager.instance.Save();
      }
    }
  }
}
