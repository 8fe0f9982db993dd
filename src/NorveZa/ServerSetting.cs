/*
 * Inspector-editable asset holding one server's base URL, a port and an authentication flag,
 * created from the NorveZa asset menu.
 */
using UnityEngine;

namespace NorveZa {
  /// <summary>
  /// サーバー設定
  /// </summary>
  [CreateAssetMenu(menuName="NorveZa/Create New Server Setting")]
  public class ServerSetting : ScriptableObject {
    /// <summary>未使用ポート番号定義</summary>
    private const int UnusePort = -1;

    /// <summary>認証するかどうか</summary>
    [Tooltip("認証")]
		public bool authentication;

    /// <summary>
    /// True for every value except -1, including 0.
    /// </summary>
    public bool IsUsePort {
      get { return port != UnusePort; }
    }

    /// <summary>サーバーURL</summary>
    [Tooltip("サーバーURL")]
    public string url = "";

    /// <summary>ポート番号 (-1:使用しない)</summary>
    [Tooltip("ポート番号 (-1:使用しない")]
    public int port = UnusePort;
  }
}
