/*
 * JsonUtility-serializable shape of a token plus a nested data object with a long user id and an
 * mpw string.
 */
using System;
using UnityEngine;

namespace NorveZa {
  /// <summary>
  /// ユーザーパラメータ
  /// </summary>
  [Serializable]
	public class UserParam {
    public string token;

    public Data data;

    [Serializable]
		public class Data {
      /// <summary>ユーザーID</summary>
      public long uuid;
      /// <summary>マスターパスワード</summary>
			public string mpw;
    }
	}
}
