using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace External {
  /// <summary>
  /// 暗号化して保存するPlayerPrefs
  /// </summary>
  public static class EncryptedPlayerPrefs {
    /// <summary>
    /// Keys are encrypted with a fixed IV so that the same key always finds its entry.
    /// </summary>
    private static readonly byte[] m_key = SHA256.HashData(Encoding.UTF8.GetBytes(Application.identifier + ".EncryptedPlayerPrefs"));
    private static readonly byte[] m_keyIv = new byte[16];

    public static void SaveInt(string key, int value, bool save) {
      SaveString(key, value.ToString(), save);
    }

    public static void SaveBool(string key, bool value, bool save) {
      SaveString(key, value.ToString(), save);
    }

    public static void SaveString(string key, string value, bool save) {
      PlayerPrefs.SetString(Encrypt(key, m_keyIv), Encrypt(value ?? "", RandomNumberGenerator.GetBytes(16)));
      if (save) {
        Save();
      }
    }

    public static int LoadInt(string key, int defaultValue = 0) {
      return int.TryParse(LoadString(key, null), out int value) ? value : defaultValue;
    }

    public static bool LoadBool(string key, bool defaultValue) {
      return bool.TryParse(LoadString(key, null), out bool value) ? value : defaultValue;
    }

    /// <summary>
    /// A missing or unreadable entry gives the default.
    /// </summary>
    public static string LoadString(string key, string defaultValue = "") {
      string encryptedKey = Encrypt(key, m_keyIv);
      if (!PlayerPrefs.HasKey(encryptedKey)) {
        return defaultValue;
      }
      try {
        byte[] data = Convert.FromBase64String(PlayerPrefs.GetString(encryptedKey));
        using (Aes aes = Aes.Create()) {
          aes.Key = m_key;
          return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
        }
      } catch (Exception) {
        return defaultValue;
      }
    }

    public static void Save() {
      PlayerPrefs.Save();
    }

    /// <summary>
    /// The IV is stored in front of the cipher text.
    /// </summary>
    private static string Encrypt(string text, byte[] iv) {
      using (Aes aes = Aes.Create()) {
        aes.Key = m_key;
        byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
        byte[] data = new byte[iv.Length + cipher.Length];
        iv.CopyTo(data, 0);
        cipher.CopyTo(data, iv.Length);
        return Convert.ToBase64String(data);
      }
    }
  }
}
