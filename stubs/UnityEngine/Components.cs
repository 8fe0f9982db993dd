// Stand-in for the Unity engine: assets, camera, audio, animation, particles, UI and input events.
using System;
using System.Linq;

namespace UnityEngine {
  public class Sprite : Object { }

  public class AnimationClip : Object {
    public float length { get; set; } = 1f;
  }

  public class AudioClip : Object {
    public float length { get; set; } = 1f;
  }

  public class AudioSource : Behaviour {
    float m_playedAt;
    bool m_playing;

    public AudioClip clip { get; set; }
    public float volume { get; set; } = 1f;
    public bool loop { get; set; }

    /// <summary>A source plays its clip once for the clip's length, or until stopped when looping.</summary>
    public bool isPlaying => m_playing && (loop || Time.s_time - m_playedAt < clip.length);

    public void Play() {
      m_playing = true;
      m_playedAt = Time.s_time;
      Console.WriteLine("[audio] " + clip?.name);
    }

    public void Stop() {
      m_playing = false;
    }
  }

  public class SpriteRenderer : Behaviour {
    public Sprite sprite { get; set; }
    public Color color { get; set; } = Color.white;
  }

  public class CanvasGroup : Behaviour {
    public float alpha { get; set; } = 1f;
  }

  public class Camera : Behaviour {
    const float OrthographicSize = 5f;

    public static Camera main => FindObjectOfType<Camera>();

    public float aspect => (float)Screen.width / Screen.height;

    public Vector3 ViewportToWorldPoint(Vector3 position) =>
      new Vector3((position.x - 0.5f) * 2f * OrthographicSize * aspect, (position.y - 0.5f) * 2f * OrthographicSize, position.z);
  }

  public struct AnimatorStateInfo {
    public float normalizedTime { get; internal set; }
  }

  /// <summary>Plays one clip from the moment its object is activated.</summary>
  public class Animator : Behaviour {
    [SerializeField]
    AnimationClip m_clip;
    float m_startedAt;

    internal override void Activated() {
      m_startedAt = Time.s_time;
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
      new AnimatorStateInfo { normalizedTime = (Time.s_time - m_startedAt) / m_clip.length };
  }

  /// <summary>Plays on activation for main.duration, or for ever when main.loop.</summary>
  public class ParticleSystem : Component {
    [SerializeField]
    bool m_loop;
    [SerializeField]
    float m_duration = 1f;
    float m_startedAt;

    public struct MainModule {
      readonly ParticleSystem m_system;

      internal MainModule(ParticleSystem system) {
        m_system = system;
      }

      public bool loop { get => m_system.m_loop; set => m_system.m_loop = value; }
      public float duration { get => m_system.m_duration; set => m_system.m_duration = value; }
    }

    public MainModule main => new MainModule(this);

    public bool isPlaying => gameObject.activeInHierarchy && (m_loop || Time.s_time - m_startedAt < m_duration);

    internal override void Activated() {
      m_startedAt = Time.s_time;
    }

    public bool IsAlive(bool withChildren) =>
      isPlaying || (withChildren && transform.m_children.Any(t => t.GetComponent<ParticleSystem>()?.IsAlive(true) == true));
  }
}

namespace UnityEngine.Events {
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 arg0);

  public class UnityEvent {
    UnityAction m_listeners;

    public void AddListener(UnityAction call) {
      m_listeners += call;
    }

    public void Invoke() {
      m_listeners?.Invoke();
    }
  }
}

namespace UnityEngine.UI {
  public class Graphic : Behaviour {
    public Color color { get; set; } = Color.white;
  }

  public class Image : Graphic {
    public Sprite sprite { get; set; }
    public float fillAmount { get; set; } = 1f;
  }

  public class Text : Graphic {
    public string text { get; set; } = "";
  }

  public class CanvasScaler : Behaviour {
    public float matchWidthOrHeight { get; set; }
  }

  public class Button : Behaviour {
    public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
  }
}

namespace UnityEngine.EventSystems {
  public class PointerEventData {
    public Vector2 position { get; set; }
    public Vector2 pressPosition { get; set; }
  }

  public interface IPointerClickHandler {
    void OnPointerClick(PointerEventData eventData);
  }

  public interface IBeginDragHandler {
    void OnBeginDrag(PointerEventData eventData);
  }

  public interface IDragHandler {
    void OnDrag(PointerEventData eventData);
  }

  public interface IEndDragHandler {
    void OnEndDrag(PointerEventData eventData);
  }
}
