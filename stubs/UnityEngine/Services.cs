// Stand-in for the Unity engine: PlayerPrefs, JsonUtility, UnityWebRequest and the Android device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
  /// <summary>Kept in memory; Save writes them to a file that the next start reads back.</summary>
  public static class PlayerPrefs {
    static Dictionary<string, string> s_values;
    static string s_path = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
      Application.identifier, "playerprefs.json");

    /// <summary>The file; setting it reads the prefs anew from there.</summary>
    public static string path {
      get { return s_path; }
      set { s_path = value; s_values = null; }
    }

    static Dictionary<string, string> values =>
      s_values ??= File.Exists(s_path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_path)) : new Dictionary<string, string>();

    public static void SetString(string key, string value) => values[key] = value;
    public static string GetString(string key) => values.TryGetValue(key, out var value) ? value : "";
    public static bool HasKey(string key) => values.ContainsKey(key);

    public static void Save() {
      Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_path)));
      File.WriteAllText(s_path, JsonSerializer.Serialize(values));
    }
  }

  /// <summary>Public fields only, of the object's runtime type.</summary>
  public static class JsonUtility {
    static readonly JsonSerializerOptions s_options = new JsonSerializerOptions {
      IncludeFields = true,
      TypeInfoResolver = new DefaultJsonTypeInfoResolver {
        Modifiers = {
          info => {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            foreach (var p in info.Properties.Where(p => !(p.AttributeProvider is FieldInfo f) || f.IsDefined(typeof(NonSerializedAttribute))).ToList()) info.Properties.Remove(p);
          },
        },
      },
    };

    public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), s_options);
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, s_options);
  }

  /// <summary>A Java object on the stand-in device.</summary>
  public class AndroidJavaObject : IDisposable {
    protected readonly string m_name;

    public AndroidJavaObject(string name) {
      m_name = name;
    }

    public T Call<T>(string methodName, params object[] args) => (T)Device(m_name + "." + methodName, args);

    // Nothing is held on the stand-in device.
    public void Dispose() { }

    // The stand-in device answers what TerminalInfo asks for.
    protected static object Device(string member, object[] args) {
      switch (member) {
        case "com.unity3d.player.UnityPlayer.currentActivity":
          return new AndroidJavaObject("Activity");
        case "Activity.getContentResolver":
          return new AndroidJavaObject("ContentResolver");
        case "android.provider.Settings$Secure.getString" when (string)args[1] == "android_id":
          // A stable id of this machine.
          return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName)), 0, 8).ToLowerInvariant();
        case "android.os.Build.MODEL":
          return "Console Player";
        case "android.os.Build$VERSION.RELEASE":
          return Environment.OSVersion.Version.ToString();
        case "android.os.Build$VERSION.SDK_INT":
          return 34;
        default:
          throw new InvalidOperationException("No such Java member on the stand-in device: " + member);
      }
    }
  }

  public class AndroidJavaClass : AndroidJavaObject {
    public AndroidJavaClass(string className) : base(className) { }

    public T GetStatic<T>(string fieldName) => (T)Device(m_name + "." + fieldName, null);
    public T CallStatic<T>(string methodName, params object[] args) => (T)Device(m_name + "." + methodName, args);
  }
}

namespace UnityEngine.Networking {
  public class UploadHandler {
    public byte[] data { get; protected set; }
    public string contentType { get; set; }
  }

  public class UploadHandlerRaw : UploadHandler {
    public UploadHandlerRaw(byte[] data) {
      this.data = data;
    }
  }

  public class DownloadHandler {
    public byte[] data { get; internal set; }
  }

  public class UnityWebRequestAsyncOperation : AsyncOperation {
    readonly UnityWebRequest m_request;

    internal UnityWebRequestAsyncOperation(UnityWebRequest request) {
      m_request = request;
    }

    public override bool isDone => m_request.isDone;
  }

  /// <summary>Real HTTP through HttpClient, finished in the background; a plain path reads the file.</summary>
  public class UnityWebRequest : IDisposable {
    static readonly HttpClient s_client = new HttpClient();
    readonly string m_method;
    readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
    readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
    Task m_task;

    UnityWebRequest(string url, string method) {
      this.url = url;
      m_method = method;
    }

    public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
    public static UnityWebRequest Post(string uri, string postData) =>
      new UnityWebRequest(uri, "POST") { uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData)) };

    public string url { get; }
    public UploadHandler uploadHandler { get; set; }
    public DownloadHandler downloadHandler { get; } = new DownloadHandler();
    public long responseCode { get; private set; }
    public string error { get; private set; }
    public bool isNetworkError { get; private set; }
    public bool isDone => m_task != null && m_task.IsCompleted;

    public void SetRequestHeader(string name, string value) => m_headers[name] = value;

    public UnityWebRequestAsyncOperation SendWebRequest() {
      m_task = Task.Run(Run);
      return new UnityWebRequestAsyncOperation(this);
    }

    async Task Run() {
      try {
        if (!url.Contains("://")) {
          downloadHandler.data = await File.ReadAllBytesAsync(url, m_cancel.Token);
          responseCode = 200;
          return;
        }
        using var request = new HttpRequestMessage(new HttpMethod(m_method), url);
        if (uploadHandler != null) {
          request.Content = new ByteArrayContent(uploadHandler.data);
          if (uploadHandler.contentType != null) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType);
        }
        foreach (var header in m_headers) request.Headers.TryAddWithoutValidation(header.Key, header.Value);
        using var response = await s_client.SendAsync(request, m_cancel.Token);
        responseCode = (long)response.StatusCode;
        downloadHandler.data = await response.Content.ReadAsByteArrayAsync(m_cancel.Token);
        if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
      } catch (Exception e) {
        isNetworkError = true;
        error = e.InnerException?.Message ?? e.Message;
      }
    }

    public void Dispose() => m_cancel.Cancel();
  }
}
