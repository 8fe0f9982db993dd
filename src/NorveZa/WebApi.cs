using System;
using External;
using UnityEngine;
using UnityEngine.Networking;

namespace NorveZa {
  /// <summary>
  /// WEB API 基底クラス
  /// </summary>
  public abstract class WebApi {
    /// <summary>
    /// HTTP メソッドの種別
    /// </summary>
    public enum HttpMethodType {
      Post, Get, Put, Delete,
    }

    /// <summary>リクエストパラメータ</summary>
    protected RequestParamBase requestParam;

    #region リクエスト/レスポンス用クラス定義

    /// <summary>
    /// リクエスト用パラメータの基底クラス
    /// </summary>
    [Serializable] public class RequestParamBase {
      /// <summary>
      /// 中身が有効な値かどうか
      /// </summary>
      public virtual bool IsValid {
        // Subclasses override this with their field checks, and their SetRequestParam returns it.
        get { return true; }
      }
    }

    /// <summary>
    /// レスポンス用パラメータの基底クラス
    /// </summary>
    [Serializable] public class ResponseParamBase {
      /// <summary>メッセージ</summary>
      public string message;
    }

    /// <summary>
    /// ユーザー情報
    /// </summary>
    [Serializable] public class UserData {
      /// <summary>ユーザーID</summary>
      public int uuid;
      /// <summary>マスターパスワード</summary>
      public string mpw;
    }
    #endregion

    /// <summary>レスポンスパラメータ</summary>
    protected ResponseParamBase responseParam;

    // --- Public

    /// <summary>
    /// API の URL 文字列
    /// </summary>
    public abstract string ApiUrl { get; }

    /// <summary>
    /// HTTP メソッドの種類
    /// </summary>
    public abstract HttpMethodType HttpMethod { get; }

    /// <summary>
    /// WebApiManager reads this only for POST, where zero or below means no limit; new instances
    /// start at 0.
    /// </summary>
    protected float timeout;
    public float Timeout {
      get { return timeout; }
      set { timeout = value; }
    }

    /// <summary>
    /// HTTP メソッドの名称
    /// </summary>
    /// <returns>HTTP メソッドの名称</returns>
    public string GetHttpMethodName() {
      switch (HttpMethod) {
        case HttpMethodType.Post:
          return "POST";

        case HttpMethodType.Get:
          return "GET";

        case HttpMethodType.Put:
          return "PUT";

        case HttpMethodType.Delete:
          return "DELETE";

        default:
          // Reached only when an enum member is added without a name here.
          throw new ArgumentOutOfRangeException("Invalid Value: " + HttpMethod);
      }
    }

    /// <summary>
    /// リクエストパラメータを取得する
    /// </summary>
    protected virtual RequestParamBase GetRequestParam() {
      return requestParam;
    }

    /// <summary>
    /// リクエスト用パラメータクラスから JSON 文字列を取得する
    /// </summary>
    public virtual string RequestParamToJson() {
      // JsonUtility serializes the runtime subclass, so its public fields become the request body.
      return JsonUtility.ToJson(GetRequestParam());
    }

    /// <summary>
    /// レスポンスの JSON 文字列からレスポンス用パラメータクラスにセットする
    /// </summary>
    /// <param name="json">JSON 文字列</param>
    public virtual void ResponseParamFromJson(string json) {
    }

    /// <summary>
    /// レスポンス用パラメータをセットする
    /// </summary>
    /// <param name="json">JSON 文字列</param>
    protected T SetResponseParam<T>(string json) where T : ResponseParamBase
    {
      // T must be the concrete response type so that JsonUtility fills the subclass fields.
      responseParam = JsonUtility.FromJson<T>(json);
      return GetResponseParam<T>();
    }

    /// <summary>
    /// レスポンスパラメータを取得する
    /// </summary>
    /// <returns>レスポンスパラメータ</returns>
    public T GetResponseParam<T>() where T : ResponseParamBase {
      // Returns null before any response and throws InvalidCastException if T differs from the
      // type last parsed.
      return (T)responseParam;
    }
  }
}
