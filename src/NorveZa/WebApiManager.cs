/*
 * Sends WebApi requests as coroutines to one of three ServerSetting assets, chosen by
 * connectionTarget, and reports the outcome through string callbacks. Send starts Request, which
 * serializes the API's request parameters to JSON, joins the server base URL with the API path,
 * and runs a GET or POST. HandleResponse then lets the API object parse a 200 reply before
 * actionSuccess runs. The class also supplies device and app identifiers, and reads the stored
 * password from ParamManager.
 */
using External;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace NorveZa {
  /// <summary>
  /// WEBAPI 管理
  /// </summary>
  public class WebApiManager : SingletonMonoBehaviour<WebApiManager> {
    /// <summary>
    /// サーバー接続先
    /// </summary>
    public enum ConnectionTarget {
      Debug, Staging, Release
    }

    /// <summary>サーバー接続先</summary>
    [SerializeField, Tooltip("接続対象")]
    private ConnectionTarget connectionTarget;

    [SerializeField, Tooltip("開発環境サーバー設定")]
    private ServerSetting settingForDebug;
    [SerializeField, Tooltip("ステージング環境サーバー設定")]
    private ServerSetting settingForStaging;
    [SerializeField, Tooltip("本番環境サーバー設定")]
    private ServerSetting settingForRelease;

    [SerializeField, Tooltip("テスト用端末識別ID")]
    private string testTerminalId;

    [SerializeField, Tooltip("パスワード")]
    private string password;

    // =========
    // Unity
    // =========

    /// <summary>
    /// 開始
    /// </summary>
    private void Start() {
    }

    // =========
    // Public
    // =========

    public void SetConnectionTarget(ConnectionTarget connectionTarget) {
      this.connectionTarget = connectionTarget;
    }

    /// <summary>
    /// Debug and Release have no fallback, while Staging falls back to the Debug asset when its
    /// slot is empty. A still-null result throws NullReferenceException naming the target, so a
    /// missing asset surfaces on the first request.
    /// </summary>
    public ServerSetting GetServerSetting() {
      ServerSetting setting = null;
      switch (connectionTarget) {
        case ConnectionTarget.Debug:
          setting = settingForDebug;
          break;
        case ConnectionTarget.Staging:
          setting = settingForStaging;
          // ステージング設定が無ければ開発環境を使う
          if (setting == null) {
            setting = settingForDebug;
          }
          break;
        case ConnectionTarget.Release:
          setting = settingForRelease;
          break;
        default:
          throw new ArgumentException("Invalid Value : " + connectionTarget.ToString());
      }
      if (setting == null) {
        throw new NullReferenceException("Setting is null : " + connectionTarget.ToString());
      }

      return setting;
    }

    /// <summary>
    /// Throws when TerminalInfo.GetID() gives null or an empty string, so callers never receive an
    /// empty id.
    /// </summary>
    public string GetTerminalId() {
      string terminalId = null;
      terminalId = TerminalInfo.GetID();
      if (string.IsNullOrEmpty(terminalId)) {
        throw new NullReferenceException("端末識別ID が不正な値 :" + terminalId);
      }

      return terminalId;
    }

    /// <summary>
    /// Returns the fixed "Android", or "android" when lower is true.
    /// </summary>
    public string GetOsId(bool lower = false) {
      string osid = null;
      osid = "Android";
      if (string.IsNullOrEmpty(osid)) {
        throw new NullReferenceException("OSID が不正な値 :" + osid);
      }
      if (lower) {
        osid = osid.ToLower();
      }
      return osid;
    }

    /// <summary>
    /// Underscores in Application.identifier become hyphens, so "a.b_c" gives "a.b-c".
    /// </summary>
    public string GetContentId() {
      return Application.identifier.Replace('_', '-');
    }

    /// <summary>
    /// Reads the password ParamManager loaded from its store, not the password field set on this
    /// component.
    /// </summary>
    public string GetPassword() {
      return ParamManager.instance.Password;
    }

    /// <summary>
    /// WebAPI の送信
    /// </summary>
    /// <param name="webApi">API</param>
    /// <param name="actionSuccess">通信が成功した場合に呼ばれるコールバック</param>
    /// <param name="actionError">通信がエラーした場合に呼ばれるコールバック</param>
    public void Send(WebApi webApi, UnityAction<string> actionSuccess, UnityAction<string> actionError) {
      // Returns immediately. The callbacks fire from the coroutine on later frames, and only while
      // this component keeps running it.
      StartCoroutine(Request(webApi, actionSuccess, actionError));
    }

    // 通信処理
    private IEnumerator Request(WebApi webApi, UnityAction<string> actionSuccess, UnityAction<string> actionError) {
      string json = webApi.RequestParamToJson();

      // リクエスト用のバイナリデータに変換する.
      byte[] binaryRequest = Encoding.UTF8.GetBytes(json);

      // The base url and ApiUrl are joined with no separator added, and each ApiUrl shown starts
      // with "/".
      string url = GetServerSetting().url + webApi.ApiUrl;
      Debug.Log(url);

      switch (webApi.HttpMethod) {
        case WebApi.HttpMethodType.Get:
          // The GET branch sends no body, so the JSON built above is used only by POST. Only
          // network errors stop here; HTTP error codes go on to HandleResponse.
          using (var request = UnityWebRequest.Get(url)) {
            yield return request.SendWebRequest();

            if (request.isNetworkError) {
              string error = request.error;
              Debug.LogError("Request error: " + error);
              if (actionError != null) {
                actionError(error);
              }
              yield break;
            }

            HandleResponse(webApi, request, actionSuccess, actionError);
          }
          break;

        case WebApi.HttpMethodType.Post:
          // The empty form body is replaced by a raw upload handler carrying the UTF-8 JSON, with
          // a JSON content type and an Accept header.
          using (var request = UnityWebRequest.Post(url, "")) {
            request.uploadHandler = new UploadHandlerRaw(binaryRequest);
            request.uploadHandler.contentType = "application/json; charset=UTF-8";
            request.SetRequestHeader("Accept", "application/json");
            // The request is started without yielding on it, so the loop below can poll isDone
            // each frame and count down the timeout.
            request.SendWebRequest();

            // タイムアウト監視 (0 以下なら無制限)
            float timeout = webApi.Timeout;
            // The timeout counts frame time. With Timeout 5 and 0.02 s frames, about 250 frames
            // pass before actionError gets "Timeout : 5 sec. ...". The yield break leaves the
            // using block, so the request is disposed.
            float remainTime = timeout;
            while (!request.isDone) {
              if (timeout > 0) {
                remainTime -= Time.deltaTime;
                if (remainTime <= 0 && !request.isDone) {
                  string message = string.Format("Timeout : {0} sec. URL = \"{1}\"", timeout, request.url);
                  Debug.LogWarning(message);
                  if (actionError != null) {
                    actionError(message);
                  }
                  yield break;
                }
              }
              yield return null;
            }

            if (request.isNetworkError) {
              string error = request.error;
              Debug.LogError("Request error: " + error);
              if (actionError != null) {
                actionError(error);
              }
              yield break;
            }

            HandleResponse(webApi, request, actionSuccess, actionError);
          }
          break;

        // Delete, Put and any other method send nothing and call neither callback.
        case WebApi.HttpMethodType.Delete:
        default:
          break;
      }
    }

    // レスポンス処理
    private void HandleResponse(WebApi webApi, UnityWebRequest request, UnityAction<string> actionSuccess, UnityAction<string> actionError) {
      // Only status 200 counts as success. Any other code, 201 included, goes to actionError with
      // the code and request.error.
      if (request.responseCode == 200) {
        string json = Encoding.UTF8.GetString(request.downloadHandler.data);
        Debug.Log("Success: " + request.url);
        // ResponseParamFromJson runs before actionSuccess, so the callback already sees the parsed
        // response and any values the API pushed into ParamManager.
        webApi.ResponseParamFromJson(json);
        if (actionSuccess != null) {
          actionSuccess(json);
        }
      } else {
        string error = "ResponseCode = " + request.responseCode + ": " + request.error;
        Debug.LogError("Request error: " + error);
        if (actionError != null) {
          actionError(error);
        }
      }
    }
  }
}
