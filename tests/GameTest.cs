using System;
using System.IO;
using ConsolePlayer;
using UnityEngine;
using Xunit;

// The engine's state is global: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game in the console player with its own PlayerPrefs file and captures what it prints.
/// </summary>
public abstract class GameTest : IDisposable {
  readonly TextWriter m_console = Console.Out;
  readonly StringWriter m_output = new StringWriter();
  readonly string m_prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

  protected GameTest() {
    PlayerPrefs.path = m_prefs;
    AdfurikunMovieInterstitialUtility.unpreparedForTest = false;
    Console.SetOut(m_output);
  }

  /// <summary>What the game printed since the last call.</summary>
  protected string Output() {
    string text = m_output.ToString();
    m_output.GetStringBuilder().Clear();
    return text;
  }

  /// <summary>Starts the player (again), reading the saved prefs back as a new start does.</summary>
  protected void Start(int width = 1080, int height = 1920) {
    PlayerPrefs.path = m_prefs;
    Player.Start(width, height);
  }

  /// <summary>Quits as the player does: the prefs are saved.</summary>
  protected void Quit() => PlayerPrefs.Save();

  protected void Run(params string[] commands) {
    foreach (var command in commands) Player.Run(command);
  }

  protected static GameObject Find(string name) => Player.Find(name);

  public void Dispose() {
    Console.SetOut(m_console);
    File.Delete(m_prefs);
  }
}
