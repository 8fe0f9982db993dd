/*
 * Static helpers that read device information through Unity's Android Java bridge: the ANDROID_ID
 * secure setting, the build model, the OS release string and the API level. The language helper
 * returns Unity's systemLanguage, and the remaining locale and battery helpers return fixed values
 * (empty strings, Unknown and 0). The Java-backed calls work only in an Android player.
 */
using UnityEngine;

/// <summary>
/// 端末情報
/// </summary>
public class TerminalInfo : MonoBehaviour
{
    /// <summary>
    /// デバイスID＆情報取得
    /// </summary>
    public static string GetID()
    {
        //コンテキストを作成
        using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (var currentActivityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        using (var context = currentActivityObject.Call<AndroidJavaObject>("getContentResolver"))
        //デバイスIDの取得
        using (var secure = new AndroidJavaClass("android.provider.Settings$Secure"))
        {
            // The call goes from UnityPlayer.currentActivity to its ContentResolver and then to
            // Settings.Secure.getString with the "android_id" key; the using blocks dispose of
            // each Java reference after the call.
            return secure.CallStatic<string>("getString", context, "android_id");
        }
    }

    /// <summary>
    /// 世代
    /// </summary>
    public static string GetGeneration()
    {
        // Reads the static Build.MODEL field.
        return new AndroidJavaClass("android.os.Build").GetStatic<string>("MODEL");
    }

    /// <summary>
    /// システムバージョン
    /// </summary>
    public static string GetSystemVersion()
    {
        return new AndroidJavaClass("android.os.Build$VERSION").GetStatic<string>("RELEASE");
    }

    /// <summary>
    /// api_level
    /// </summary>
    public static int GetAPILevel()
    {
        // Reads Build.VERSION.SDK_INT as an int.
        return new AndroidJavaClass("android.os.Build$VERSION").GetStatic<int>("SDK_INT");
    }

    /// <summary>
    /// 言語取得
    /// </summary>
    public static SystemLanguage GetLanguage()
    {
        return Application.systemLanguage;
    }

    /// <summary>
    /// android言語取得
    /// </summary>
    public static string GetLanguageFromDevice()
    {
        return "";
    }

    /// <summary>
    /// android地域取得
    /// </summary>
    public static string GetRegionFromDevice()
    {
        return "";
    }

    /// <summary>
    /// ロケール取得
    /// </summary>
    public static string GetLocaleFromDevice()
    {
        return "";
    }

    /// <summary>
    /// バッテリー状態enum
    /// </summary>
    public enum BatteryStatus
    {
        Unknown,
        NotCharging,
        Charging,
        Full
    }

    /// <summary>
    /// バッテリー状態
    /// </summary>
    public static BatteryStatus GetBatteryStatus()
    {
        return BatteryStatus.Unknown;
    }

    /// <summary>
    /// バッテリーパーセント
    /// </summary>
    public static float GetBatteryLevel()
    {
        return 0;
    }
}
