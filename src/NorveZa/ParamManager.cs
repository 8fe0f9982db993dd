/*
 * Keeps the user id, access token and password in memory and mirrors each change into
 * EncryptedPlayerPrefs under a fixed key; Start calls Load to fill them from the store. Each
 * setter returns false and writes nothing when the value is unchanged, so callers changing several
 * values pass save = false and then call Save once. A one-shot URL also passes through SetUrl and
 * GetUrl but is never stored.
 */
using External;

namespace NorveZa {
  /// <summary>
  /// パラメータマネージャ
  /// </summary>
  public class ParamManager : SingletonMonoBehaviour<ParamManager> {
    /// <summary>ユーザーID</summary>
    private const string Key_UserId = "UserId";
    /// <summary>アクセストークン</summary>
    private const string Key_AccessToken = "AccessToken";
    /// <summary>パスワード</summary>
    private const string Key_Password = "Password";

    public int UserId { get { return userId; } }
    private int userId;

    public string AccessToken { get { return accessToken; } }
    private string accessToken;

    public string Password { get { return password; } }
    private string password;

    private string url;

    // =========
    // Unity
    // =========

    /// <summary>
    /// 開始
    /// </summary>
    private void Start() {
      Load();
    }

    // =========
    // Public
    // =========

    public bool SetUserId(int userId, bool save = true) {
      if (this.userId == userId) {
        return false;
      }

      this.userId = userId;

      EncryptedPlayerPrefs.SaveInt(Key_UserId, userId, save);
      return true;
    }

    public bool SetAcessToken(string accessToken, bool save = true) {
      if (this.accessToken == accessToken) {
        return false;
      }

      this.accessToken = accessToken;

      EncryptedPlayerPrefs.SaveString(Key_AccessToken, accessToken, save);
      return true;
    }

    public bool SetPassword(string password, bool save = true) {
      if (this.password == password) {
        return false;
      }

      this.password = password;

      EncryptedPlayerPrefs.SaveString(Key_Password, password, save);
      return true;
    }

    public void Save() {
      EncryptedPlayerPrefs.Save();
    }

    /// <summary>
    /// All three setters run with save = false, and Save runs once if any of them changed a value.
    /// A new token alone gives one Save; no change gives none.
    /// </summary>
    public void SetParam(int userId, string accessToken, string password) {
      bool isSaveRequired = false;
      if (SetUserId(userId, false)) {
        isSaveRequired = true;
      }
      if (SetAcessToken(accessToken, false)) {
        isSaveRequired = true;
      }
      if (SetPassword(password, false)) {
        isSaveRequired = true;
      }

      if (isSaveRequired) {
        Save();
      }
    }

    public void SetUrl(string u) { url = u; }
    /// <summary>
    /// Reading consumes the URL by default, so a second GetUrl() returns "".
    /// </summary>
    public string GetUrl(bool clear = true) {
      string u = url;
      if (clear) { url = ""; }
      return u;
    }

    public void Load() {
      userId = EncryptedPlayerPrefs.LoadInt(Key_UserId);
      accessToken = EncryptedPlayerPrefs.LoadString(Key_AccessToken);
      password = EncryptedPlayerPrefs.LoadString(Key_Password);
      // Load clears url, since it is kept only in memory.
      url = "";
    }
  }
}
