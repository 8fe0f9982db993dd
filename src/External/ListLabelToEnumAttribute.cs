/*
 * Property attribute that keeps the Type given to its constructor, readable through the type
 * property.
 */
using System;
using UnityEngine;

namespace External {
  /// <summary>
  /// リストラベルにEnumを使用する属性
  /// </summary>
  public class ListLabelToEnumAttribute : PropertyAttribute {
    public Type type { get; private set; }

    public ListLabelToEnumAttribute(Type type) {
      this.type = type;
    }
  }
}
