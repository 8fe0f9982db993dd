// Stand-in for the SimpleAnimation plug-in: named states of AnimationClips, each played once for its clip's length.
using System.Collections.Generic;
using UnityEngine;

public class SimpleAnimation : MonoBehaviour {
  public class State {
    public string name;
    public AnimationClip clip;
  }

  [SerializeField]
  List<State> m_states = new List<State>();
  string m_playing;
  float m_time;

  public IEnumerable<State> GetStates() => m_states;

  public State GetState(string stateName) => m_states.Find(s => s.name == stateName);

  public void AddState(AnimationClip clip, string newName) {
    m_states.Add(new State { name = newName, clip = clip });
  }

  /// <summary>Plays the state from its start, unless it is already playing.</summary>
  public bool Play(string stateName) {
    if (GetState(stateName) == null) return false;
    if (m_playing != stateName) {
      m_playing = stateName;
      m_time = 0f;
    }
    return true;
  }

  public void CrossFade(string stateName, float fadeLength) => Play(stateName);

  public void Rewind(string stateName) {
    if (m_playing == stateName) m_time = 0f;
  }

  public bool IsPlaying(string stateName) => m_playing != null && m_playing == stateName;

  void Update() {
    if (m_playing == null) return;
    m_time += Time.deltaTime;
    if (m_time >= GetState(m_playing).clip.length) m_playing = null;
  }
}
