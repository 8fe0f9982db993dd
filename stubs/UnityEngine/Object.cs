// Stand-in for the Unity engine: objects, game objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Object {
    internal bool m_destroyed;

    public string name { get; set; }

    static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;

    // A destroyed object compares equal to null, as in the engine.
    public static bool operator ==(Object a, Object b) => (Alive(a) || Alive(b)) ? ReferenceEquals(a, b) : true;
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => Alive(o);

    public static void Destroy(Object obj) => Engine.DestroyLater(obj);

    public static GameObject Instantiate(GameObject original, Transform parent) => Engine.Clone(original, parent);

    public static void DontDestroyOnLoad(Object target) {
      var t = (target as GameObject ?? ((Component)target).gameObject).transform;
      while (t.parent != null) t = t.parent;
      t.gameObject.m_keep = true;
    }

    public static T FindObjectOfType<T>() where T : Object =>
      Engine.s_objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components).OfType<T>().FirstOrDefault();
  }

  public sealed class GameObject : Object {
    internal readonly List<Component> m_components = new List<Component>();
    internal bool m_active = true;
    internal bool m_keep;

    // Every object gets a RectTransform, which serves both UI and plain objects here.
    public GameObject(string name) {
      this.name = name;
      transform = new RectTransform { gameObject = this };
      m_components.Add(transform);
      Engine.s_objects.Add(this);
    }

    public Transform transform { get; }
    public bool activeSelf => m_active;
    internal bool activeInHierarchy => !m_destroyed && m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T), true);

    internal Component AddComponent(Type type, bool wake) {
      var c = (Component)Activator.CreateInstance(type, true);
      c.gameObject = this;
      m_components.Add(c);
      if (wake) Engine.Added(c);
      return c;
    }

    public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value) {
      bool was = activeInHierarchy;
      m_active = value;
      if (was != activeInHierarchy) Engine.ActiveChanged(this, value);
    }

    public void SendMessage(string methodName, object value) {
      foreach (var b in m_components.OfType<MonoBehaviour>().ToList()) Engine.Call(b, methodName, value);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    // Called when the component's object becomes active (Animator and ParticleSystem restart).
    internal virtual void Activated() { }
  }

  public class Transform : Component {
    Transform m_parent;
    internal readonly List<Transform> m_children = new List<Transform>();

    public Transform parent {
      get { return m_parent; }
      set {
        m_parent?.m_children.Remove(this);
        m_parent = value;
        value?.m_children.Add(this);
      }
    }

    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;
  }

  public class RectTransform : Transform {
    public Vector3 anchoredPosition3D { get; set; }
    public Rect rect { get; set; }
  }

  public class Behaviour : Component {
    public bool enabled { get; set; } = true;
  }

  public class MonoBehaviour : Behaviour {
    internal bool m_awoken;
    internal bool m_started;
    internal readonly List<Coroutine> m_routines = new List<Coroutine>();

    // Runs the routine at once up to its first yield.
    public Coroutine StartCoroutine(IEnumerator routine) {
      var c = new Coroutine(routine);
      m_routines.Add(c);
      Engine.Resume(c);
      return c;
    }

    public void StopCoroutine(Coroutine routine) {
      if (routine == null) return;
      routine.m_done = true;
      m_routines.Remove(routine);
    }
  }

  public sealed class Coroutine {
    internal readonly IEnumerator m_routine;
    internal bool m_done;
    internal int m_frame;
    internal float m_until;

    internal Coroutine(IEnumerator routine) {
      m_routine = routine;
    }

    internal bool ready => m_routine.Current switch {
      WaitForSeconds _ => Time.s_time >= m_until,
      AsyncOperation op => op.isDone,
      _ => Engine.s_frame > m_frame,
    };
  }

  public sealed class WaitForSeconds {
    internal readonly float m_seconds;

    public WaitForSeconds(float seconds) {
      m_seconds = seconds;
    }
  }

  public class AsyncOperation {
    internal bool m_done;
    public virtual bool isDone => m_done;
  }

  public class ScriptableObject : Object {
  }
}
