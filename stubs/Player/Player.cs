// Stand-in for the Unity player: loads Boot, then runs frames and delivers clicks, taps and flicks from text commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ConsolePlayer {
  public static class Player {
    public const float FrameTime = 1f / 60f;

    /// <summary>Whether wait keeps pace with real time (the program does; tests need not).</summary>
    public static bool paced;

    public static int Main(string[] args) {
      Console.OutputEncoding = Encoding.UTF8;
      int width = 1080, height = 1920;
      int screen = Array.IndexOf(args, "--screen");
      if (screen >= 0) {
        var size = args[screen + 1].Split('x');
        width = int.Parse(size[0]);
        height = int.Parse(size[1]);
      }
      paced = true;
      Start(width, height);
      string line;
      while ((line = Console.ReadLine()) != null) {
        if (Console.IsInputRedirected) Console.WriteLine("> " + line);
        try {
          if (!Run(line)) break;
        } catch (Exception e) {
          Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
      }
      // The engine saves the prefs on quit.
      PlayerPrefs.Save();
      return 0;
    }

    public static void Start(int width = 1080, int height = 1920) {
      Engine.Reset();
      Screen.SetResolution(width, height, true);
      Scenes.Register();
      Engine.Load("Boot");
    }

    /// <summary>Runs one command; false on quit.</summary>
    public static bool Run(string line) {
      var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0) return true;
      switch (words[0]) {
        case "quit":
          return false;
        case "wait":
          Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
          break;
        case "click":
          Input(() => (Find(words[1]).GetComponent<Button>() ?? throw new ArgumentException(words[1] + " is no button")).onClick.Invoke());
          break;
        case "tap":
          Input(() => Handlers<IPointerClickHandler>(words[1]).ForEach(h => h.OnPointerClick(new PointerEventData())));
          break;
        case "flick":
          Flick(words[1], words[2]);
          break;
        case "show":
          Show();
          break;
        case "call":
          Call(words[1], words.Skip(2).ToArray());
          break;
        case "load":
          SceneManager.LoadSceneAsync(words[1]);
          Engine.Step(FrameTime);
          break;
        default:
          throw new ArgumentException("unknown command " + words[0]);
      }
      return true;
    }

    /// <summary>Runs one frame that delivers the input after the Starts, as the event system does.</summary>
    static void Input(Action input) {
      Exception error = null;
      Engine.Step(FrameTime, () => {
        try {
          input();
        } catch (Exception e) {
          error = e;
        }
      });
      if (error != null) throw error;
    }

    static void Wait(float seconds) {
      var clock = Stopwatch.StartNew();
      int frames = (int)Math.Round(seconds / FrameTime);
      for (int i = 1; i <= frames; i++) {
        Engine.Step(FrameTime);
        if (paced) {
          int ahead = (int)(i * FrameTime * 1000 - clock.ElapsedMilliseconds);
          if (ahead > 0) System.Threading.Thread.Sleep(ahead);
        }
      }
    }

    public static GameObject Find(string name) =>
      Engine.objects.FirstOrDefault(o => o.name == name && Engine.IsActive(o)) ?? throw new ArgumentException("no active object " + name);

    static List<T> Handlers<T>(string name) => Engine.Components(Find(name)).OfType<T>().ToList();

    static void Flick(string name, string direction) {
      var data = new PointerEventData {
        pressPosition = Vector2.zero,
        position = direction switch {
          "right" => new Vector2(100, 0),
          "left" => new Vector2(-100, 0),
          "up" => new Vector2(0, 100),
          "down" => new Vector2(0, -100),
          _ => throw new ArgumentException("no direction " + direction),
        },
      };
      Input(() => {
        Handlers<IBeginDragHandler>(name).ForEach(h => h.OnBeginDrag(data));
        Handlers<IDragHandler>(name).ForEach(h => h.OnDrag(data));
      });
      Input(() => Handlers<IEndDragHandler>(name).ForEach(h => h.OnEndDrag(data)));
    }

    static void Show() {
      Console.WriteLine("scenes: " + string.Join(", ", Engine.loadedScenes));
      foreach (var go in Engine.objects.Where(Engine.IsActive)) {
        var parts = new List<string>();
        if (go.transform.localScale.x != 1f) parts.Add($"scale {go.transform.localScale.x:0.00}");
        foreach (var c in Engine.Components(go)) {
          switch (c) {
            case Text text:
              parts.Add("text \"" + text.text.Replace("\n", "\\n") + "\"");
              break;
            case Image image when image.sprite != null || go.GetComponent<UIGauge>() != null:
              parts.Add("image " + image.sprite?.name + (go.GetComponent<UIGauge>() != null ? $" fill {image.fillAmount:0.00}" : "") + (image.enabled ? "" : " (hidden)"));
              break;
            case SpriteRenderer renderer when renderer.sprite != null:
              parts.Add("sprite " + renderer.sprite.name);
              break;
            case CanvasGroup group:
              parts.Add($"alpha {group.alpha:0.00}");
              break;
            case Button _:
              parts.Add("[button]");
              break;
            case CanvasScaler scaler:
              parts.Add($"match {scaler.matchWidthOrHeight:0.0}");
              break;
          }
        }
        Console.WriteLine("  " + go.name + (parts.Count > 0 ? ": " + string.Join(", ", parts) : ""));
      }
      var bgm = (AudioSource)typeof(SoundManager).GetField("m_bgmSrc", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SoundManager.instance);
      Console.WriteLine("bgm: " + (bgm.isPlaying ? bgm.clip.name : "-") + $" volume {bgm.volume:0.00}");
    }

    /// <summary>Calls a public method or reads a property of the live component of a type, or a static one.</summary>
    static void Call(string target, string[] args) {
      int dot = target.LastIndexOf('.');
      string typeName = target.Substring(0, dot), member = target.Substring(dot + 1);
      var type = new[] { typeof(GameCommonManager), typeof(SimpleAnimation), typeof(GameObject) }
        .SelectMany(t => t.Assembly.GetTypes()).FirstOrDefault(t => t.FullName == typeName || t.Name == typeName)
        ?? throw new ArgumentException("no type " + typeName);
      object live = Engine.objects.Where(Engine.IsActive).SelectMany(Engine.Components).FirstOrDefault(type.IsInstanceOfType);
      const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
      var property = type.GetProperty(member, Flags);
      if (property != null) {
        Console.WriteLine("=> " + property.GetValue(property.GetMethod.IsStatic ? null : live));
        return;
      }
      foreach (var method in type.GetMethods(Flags).Where(m => m.Name == member)) {
        var values = Arguments(method.GetParameters(), args);
        if (values == null) continue;
        var result = method.Invoke(method.IsStatic ? null : live ?? throw new ArgumentException("no live " + typeName), values);
        if (method.ReturnType != typeof(void)) Console.WriteLine("=> " + result);
        return;
      }
      throw new ArgumentException("no " + member + " of " + typeName + " takes these arguments");
    }

    // Words are converted to the parameter types; a delegate gets a callback that prints its arguments.
    static object[] Arguments(ParameterInfo[] parameters, string[] args) {
      var values = new List<object>();
      int next = 0;
      try {
        foreach (var p in parameters) {
          var t = p.ParameterType;
          if (typeof(Delegate).IsAssignableFrom(t)) {
            values.Add(Callback(t));
          } else if (next < args.Length) {
            string word = args[next++];
            values.Add(t.IsEnum ? Enum.Parse(t, word) : Convert.ChangeType(word, t, CultureInfo.InvariantCulture));
          } else if (p.IsOptional) {
            values.Add(p.DefaultValue);
          } else {
            return null;
          }
        }
      } catch (Exception e) when (e is InvalidCastException || e is FormatException || e is ArgumentException) {
        return null;
      }
      return next == args.Length ? values.ToArray() : null;
    }

    static Delegate Callback(Type type) {
      var parameters = type.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
      var print = typeof(Player).GetMethod(nameof(PrintCallback), BindingFlags.Static | BindingFlags.NonPublic);
      var body = Expression.Call(print, Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
      return Expression.Lambda(type, body, parameters).Compile();
    }

    static void PrintCallback(object[] args) {
      Console.WriteLine("[callback] " + string.Join(", ", args));
    }
  }
}
