using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;
using ParamManager = NorveZa.ParamManager;

/// <summary>
/// NorveZaManager's calls through the player to the ranking server stand-in on a free loopback port.
/// </summary>
public class RankingTests : GameTest, IDisposable {
  NorveZaServer.Server m_server;
  TcpListener m_silent;
  string m_url;

  static int FreePort() {
    var probe = new TcpListener(IPAddress.Loopback, 0);
    probe.Start();
    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
    probe.Stop();
    return port;
  }

  /// <summary>Points the player at a port (read when Boot is built) and starts it.</summary>
  void StartPlayer(int port) {
    m_url = "http://127.0.0.1:" + port;
    Environment.SetEnvironmentVariable("NORVEZA_URL", m_url);
    Start();
    Run("wait 0.05");
    Output();
  }

  void StartWithServer() {
    int port = FreePort();
    m_server = new NorveZaServer.Server("http://127.0.0.1:" + port + "/");
    m_server.Start();
    StartPlayer(port);
  }

  /// <summary>
  /// Runs a call, then Await: one frame at a time until its callback line shows, within 2.5 s of game
  /// time (under the requests' 3 s timeout); returns the callback line.
  /// </summary>
  string Call(string call) {
    Run("call " + call);
    return Await(call);
  }

  string Await(string call = "the running request") {
    string text = "";
    for (int i = 0; i < 150; i++) {
      text += Output();
      var line = Regex.Match(text, @"\[callback\] [^\r\n]*");
      if (line.Success) return line.Value;
      Thread.Sleep(50);
      Run("wait 0.016");
    }
    throw new TimeoutException("no callback for " + call + ":\n" + text);
  }

  static string Get(string url) {
    using (var http = new HttpClient()) return http.GetStringAsync(url).Result;
  }

  string Property(string name) {
    Run("call " + name);
    return Regex.Match(Output(), @"=> ([^\r\n]*)").Groups[1].Value;
  }

  [Fact]
  public void CreateStoresTheUserEncryptedAndRestoresItAtTheNextStart() {
    StartWithServer();
    Assert.Equal("False", Property("NorveZaManager.isRegisteredNorveZa"));

    Assert.Equal("[callback] True, ", Call("NorveZaManager.RequestUsersCreate Alice"));
    var param = ParamManager.instance;
    Assert.NotEqual(0, param.UserId);
    Assert.False(string.IsNullOrEmpty(param.AccessToken));
    Assert.False(string.IsNullOrEmpty(param.Password));
    string token = param.AccessToken, password = param.Password;

    Quit();
    string saved = File.ReadAllText(PlayerPrefs.path);
    Assert.DoesNotContain(token, saved);
    Assert.DoesNotContain(password, saved);

    // At the next start, a listener answers the check with no user id.
    int port = FreePort();
    using var answer = new HttpListener();
    answer.Prefixes.Add("http://127.0.0.1:" + port + "/");
    answer.Start();
    answer.GetContextAsync().ContinueWith(context => {
      context.Result.Response.OutputStream.Write(Encoding.UTF8.GetBytes("{\"message\":\"ok\",\"token\":\"t2\",\"data\":{\"mpw\":\"\"}}"));
      context.Result.Response.Close();
    });
    int id = ParamManager.instance.UserId;
    StartPlayer(port);
    Assert.Equal("True", Property("NorveZaManager.isRegisteredNorveZa"));
    Assert.Equal(token, ParamManager.instance.AccessToken);
    Assert.Equal(password, ParamManager.instance.Password);
    Assert.Equal("[callback] False, Already registered", Call("NorveZaManager.RequestUsersCreate Alice"));
    // The stored id and password stay; the token is the new one.
    Assert.Equal("[callback] True, ", Call("NorveZaManager.RequestUsersCheck"));
    Assert.Equal(id, ParamManager.instance.UserId);
    Assert.Equal(password, ParamManager.instance.Password);
    Assert.Equal("t2", ParamManager.instance.AccessToken);
  }

  [Fact]
  public void CheckRefreshesTheTokenAndFailsForAnUnknownTerminal() {
    StartWithServer();
    Assert.Equal("[callback] False, ResponseCode = 404: HTTP/1.1 404 Not Found", Call("NorveZaManager.RequestUsersCheck"));

    Call("NorveZaManager.RequestUsersCreate Alice");
    string created = ParamManager.instance.AccessToken;
    Assert.Equal("[callback] True, ", Call("NorveZaManager.RequestUsersCheck"));
    string refreshed = ParamManager.instance.AccessToken;
    Assert.False(string.IsNullOrEmpty(refreshed));
    Assert.NotEqual(created, refreshed);
    // The server dropped the created token: a record passes only with the refreshed one.
    Assert.Equal("[callback] True, ", Call("NorveZaManager.RequestRankingsRecord 1"));
  }

  [Fact]
  public void RecordKeepsTheBestScoreOfTheGivenOrCurrentScore() {
    StartWithServer();
    Call("NorveZaManager.RequestUsersCreate Alice");
    string listing = m_url + "/rankings/" + AppDefine.RankingId;

    Assert.Equal("[callback] True, ", Call("NorveZaManager.RequestRankingsRecord 42"));
    Assert.Equal("1\tAlice\t42\n", Get(listing));

    // The overload without a score sends the current game score.
    GameCommonManager.instance.score = 50;
    Assert.Equal("[callback] True, ", Call("NorveZaManager.RequestRankingsRecord"));
    Assert.Equal("1\tAlice\t50\n", Get(listing));

    Assert.Equal("[callback] True, ", Call("NorveZaManager.RequestRankingsRecord 7"));
    Assert.Equal("1\tAlice\t50\n", Get(listing));
  }

  [Fact]
  public void GetUrlGivesTheUrlThatListsTheRanking() {
    StartWithServer();
    Call("NorveZaManager.RequestUsersCreate Alice");
    Call("NorveZaManager.RequestRankingsRecord 42");

    Assert.Equal("[callback] True, ", Call("NorveZaManager.RequestRankingsGetUrl"));
    string url = Property("NorveZaManager.rankingUrl");
    Assert.StartsWith(m_url + "/", url);
    Assert.Equal("1\tAlice\t42\n", Get(url));
  }

  [Fact]
  public void RequestsRefuseWhileRequestingWithoutNetworkOrWithoutUser() {
    StartWithServer();
    // Before a successful check or create in this run.
    Assert.Equal("[callback] False, Unuse Network", Call("NorveZaManager.RequestRankingsRecord 42"));
    Assert.Equal("[callback] False, Unuse Network", Call("NorveZaManager.RequestRankingsGetUrl"));

    // A second request while one runs is refused; the running one goes on.
    Run("call NorveZaManager.RequestUsersCreate Alice", "call NorveZaManager.RequestUsersCheck");
    Assert.Contains("[callback] False, Requesting", Output());
    Assert.Equal("[callback] True, ", Await());

    // Network on, but no user.
    Run("call NorveZa.ParamManager.SetUserId 0");
    Assert.Equal("[callback] False, No registered", Call("NorveZaManager.RequestRankingsRecord 42"));
    Assert.Equal("[callback] False, Not registered", Call("NorveZaManager.RequestRankingsGetUrl"));
  }

  [Fact]
  public void RecordReportsServerDownAndTimeout() {
    StartWithServer();
    Call("NorveZaManager.RequestUsersCreate Alice");
    m_server.Stop();

    // Nothing listens: the network error.
    string down = Call("NorveZaManager.RequestRankingsRecord 42");
    Assert.Matches(@"^\[callback\] False, (?!Timeout|ResponseCode)\S", down);

    // A server that accepts and never answers: the Timeout error after 3 s of game time.
    m_silent = new TcpListener(IPAddress.Loopback, new Uri(m_url).Port);
    m_silent.Start();
    Run("call NorveZaManager.RequestRankingsRecord 42", "wait 2.5");
    Assert.DoesNotContain("[callback]", Output());
    Run("wait 0.6");
    Assert.Matches(@"\[callback\] False, Timeout : 3 sec\.", Output());
  }

  public new void Dispose() {
    m_server?.Stop();
    m_silent?.Stop();
    Environment.SetEnvironmentVariable("NORVEZA_URL", null);
    base.Dispose();
  }
}
