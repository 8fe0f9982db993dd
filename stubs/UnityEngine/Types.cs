// Stand-in for the Unity engine: math types, time, random, logging, application, screen and attributes.
using System;
using System.IO;

namespace UnityEngine {
  public struct Vector2 {
    public float x;
    public float y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    public static Vector2 zero => new Vector2(0f, 0f);
    public static Vector2 one => new Vector2(1f, 1f);

    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

  }

  public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);
    public static Vector3 one => new Vector3(1f, 1f, 1f);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
      t = Mathf.Clamp01(t);
      return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    /// <summary>
    /// Components are compared exactly here; Unity's Vector3 == also counts vectors within a tiny
    /// distance of each other as equal.
    /// </summary>
    public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && this == v;
    public override int GetHashCode() => HashCode.Combine(x, y, z);
  }

  public struct Rect {
    public float x;
    public float y;
    public float width;
    public float height;

    public Rect(float x, float y, float width, float height) {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }
  }

  public struct Color {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a = 1f) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static Color white => new Color(1f, 1f, 1f);

  }

  public static class Mathf {
    public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    public static int Clamp(int value, int min, int max) => value < min ? min : (value > max ? max : value);
    public static float Abs(float f) => Math.Abs(f);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static int FloorToInt(float f) => (int)Math.Floor(f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
  }

  public static class Random {
    static System.Random s_random = new System.Random();

    public static void InitState(int seed) {
      s_random = new System.Random(seed);
    }

    /// <summary>The int range excludes max.</summary>
    public static int Range(int min, int max) => min < max ? s_random.Next(min, max) : min;
  }

  public static class Time {
    internal static float s_time;
    public static float deltaTime { get; internal set; }
    public static float timeSinceLevelLoad { get; internal set; }
  }

  public class Logger {
    public bool logEnabled { get; set; } = true;
  }

  public static class Debug {
    public static Logger unityLogger { get; } = new Logger();

    public static void Log(object message) => Write("log", message);
    public static void LogWarning(object message) => Write("warning", message);
    public static void LogError(object message) => Write("error", message);

    static void Write(string kind, object message) {
      if (unityLogger.logEnabled) Console.WriteLine("[" + kind + "] " + message);
    }
  }

  public enum RuntimePlatform {
    Android,
  }

  public enum SystemLanguage {
    Japanese,
  }

  /// <summary>The game's Android build, as the stand-in device runs it.</summary>
  public static class Application {
    /// <summary>
    /// These values are fixed in this stub, where Unity reports the platform and identifier of the
    /// running player.
    /// </summary>
    public static RuntimePlatform platform => RuntimePlatform.Android;
    public static string identifier => "com.example.lunchbox";
    public static bool isPlaying => true;
    public static SystemLanguage systemLanguage => SystemLanguage.Japanese;
    public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    public static string temporaryCachePath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), identifier)).FullName;

    /// <summary>
    /// The URL is printed to the console, not opened as Unity does.
    /// </summary>
    public static void OpenURL(string url) {
      Console.WriteLine("[OpenURL] " + url);
    }
  }

  public static class Screen {
    public static int width { get; private set; } = 1080;
    public static int height { get; private set; } = 1920;

    /// <summary>
    /// The new size applies at once and fullscreen is ignored; Unity applies a resolution change
    /// when the current frame ends.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen) {
      Screen.width = width;
      Screen.height = height;
    }
  }

  public enum AndroidActivityIndicatorStyle {
    Large,
  }

  /// <summary>The device's busy indicator; nothing is shown here.</summary>
  public static class Handheld {
    public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
    public static void StartActivityIndicator() { }
    public static void StopActivityIndicator() { }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute { }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class TooltipAttribute : Attribute {
    public TooltipAttribute(string tooltip) { }
  }

  public abstract class PropertyAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CreateAssetMenuAttribute : Attribute {
    public string menuName { get; set; }
  }
}

namespace UnityEngine.Rendering {
  public static class SplashScreen {
    /// <summary>The splash lasts the first second of game time.</summary>
    public static bool isFinished => Time.s_time >= 1f;
  }
}

namespace UnityEngine.SceneManagement {
  public enum LoadSceneMode {
    Single,
    Additive,
  }

  public static class SceneManager {
    /// <summary>The scene loads at the end of the current frame.</summary>
    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.LoadLater(sceneName, mode);
  }
}
