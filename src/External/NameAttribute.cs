using UnityEngine;

namespace External {
  /// <summary>
  /// 表示名属性
  /// </summary>
  public class NameAttribute : PropertyAttribute {
    private readonly string m_name;

    public string name { get { return m_name; } }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="name">表示名</param>
    public NameAttribute(string name) {
      // The display name is fixed at construction and exposed read-only through name.
      this.m_name = name;
    }
  }
}
