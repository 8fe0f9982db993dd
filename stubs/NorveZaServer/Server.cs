// Stand-in for the game's ranking server (NorveZa web API): in memory, loopback only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace NorveZaServer {
  public class Server {
    private class User {
      public int Uuid;
      public string Mpw;
      public string Token;
      public string Nickname;
    }

    private readonly string prefix;
    private readonly string basePath;
    private readonly HttpListener listener = new HttpListener();
    private readonly Dictionary<string, Func<JsonElement, (int, object)>> routes;
    private readonly object gate = new object();
    private readonly Dictionary<string, User> usersByUniqueId = new Dictionary<string, User>();
    private readonly Dictionary<string, User> usersByToken = new Dictionary<string, User>();
    // ranking_id -> user -> best score
    private readonly Dictionary<int, Dictionary<User, int>> rankings = new Dictionary<int, Dictionary<User, int>>();
    private int nextUuid = 1;

    public Server(string prefix) {
      if (prefix == null || !prefix.EndsWith("/")) {
        throw new ArgumentException("prefix must end with /", "prefix");
      }
      this.prefix = prefix;
      basePath = new Uri(prefix).AbsolutePath;
      listener.Prefixes.Add(prefix);
      routes = new Dictionary<string, Func<JsonElement, (int, object)>> {
        { "api/users/create.json", Create },
        { "api/users/check.json", Check },
        { "api/rankings/record.json", Record },
        { "api/rankings/geturl.json", GetUrl },
      };
    }

    public void Start() {
      listener.Start();
      Task.Run(() => {
        while (true) {
          HttpListenerContext context;
          try {
            context = listener.GetContext();
          } catch (Exception) {
            return; // listener stopped
          }
          Task.Run(() => Handle(context));
        }
      });
    }

    public void Stop() {
      listener.Close();
    }

    private void Handle(HttpListenerContext context) {
      try {
        Route(context);
      } catch (Exception e) {
        bool bad = e is JsonException || e is InvalidOperationException || e is FormatException;
        if (!bad) {
          Console.Error.WriteLine("Request failed: " + e.Message);
        }
        try {
          Reply(context, bad ? 400 : 500, new { message = bad ? "Bad Request" : "Internal Server Error" });
        } catch (Exception) {
          context.Response.Abort();
        }
      }
    }

    private void Route(HttpListenerContext context) {
      string method = context.Request.HttpMethod;
      string path = context.Request.Url.AbsolutePath;
      path = path.StartsWith(basePath) ? path.Substring(basePath.Length) : "";
      int id;
      Func<JsonElement, (int, object)> handler;
      if (method == "GET" && path.StartsWith("rankings/") && int.TryParse(path.Substring("rankings/".Length), out id)) {
        Send(context, 200, "text/plain; charset=utf-8", Listing(id));
      } else if (method == "POST" && routes.TryGetValue(path, out handler)) {
        string body;
        using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) {
          body = reader.ReadToEnd();
        }
        (int, object) answer;
        using (JsonDocument doc = JsonDocument.Parse(body)) {
          lock (gate) {
            answer = handler(doc.RootElement);
          }
        }
        Reply(context, answer.Item1, answer.Item2);
      } else {
        Reply(context, 404, new { message = "Not Found" });
      }
    }

    private (int, object) Create(JsonElement root) {
      string uniqueId = Str(root, "uniqueid");
      string nickname = Str(root, "nickname");
      if (string.IsNullOrEmpty(uniqueId)) {
        return (400, new { message = "Bad Request" });
      }
      User user;
      if (!usersByUniqueId.TryGetValue(uniqueId, out user)) {
        user = new User { Uuid = nextUuid++, Mpw = RandomNumberGenerator.GetHexString(16, true) };
        usersByUniqueId[uniqueId] = user;
      }
      if (!string.IsNullOrEmpty(nickname)) {
        user.Nickname = nickname;
      }
      return UserAnswer(user);
    }

    private (int, object) Check(JsonElement root) {
      User user;
      if (!usersByUniqueId.TryGetValue(Str(root, "uniqueid") ?? "", out user)) {
        return (404, new { message = "Not Found" });
      }
      return UserAnswer(user);
    }

    // Issues a fresh token; the previous one stops being valid.
    private (int, object) UserAnswer(User user) {
      if (user.Token != null) {
        usersByToken.Remove(user.Token);
      }
      user.Token = RandomNumberGenerator.GetHexString(32, true);
      usersByToken[user.Token] = user;
      return (200, new { message = "ok", token = user.Token, data = new { uuid = user.Uuid, mpw = user.Mpw } });
    }

    private (int, object) Record(JsonElement root) {
      User user;
      if (!usersByToken.TryGetValue(Str(root, "access_token") ?? "", out user)) {
        return (401, new { message = "Unauthorized" });
      }
      int rankingId = Int(root, "ranking_id");
      int score = Int(root, "score");
      Dictionary<User, int> ranking;
      if (!rankings.TryGetValue(rankingId, out ranking)) {
        ranking = rankings[rankingId] = new Dictionary<User, int>();
      }
      int best;
      if (!ranking.TryGetValue(user, out best) || score > best) {
        ranking[user] = best = score;
      }
      int rankNum = 1 + ranking.Values.Count(s => s > best);
      return (200, new { message = "ok", token = user.Token, data = new { ranking_id = rankingId, rank_num = rankNum } });
    }

    private (int, object) GetUrl(JsonElement root) {
      User user;
      if (!usersByToken.TryGetValue(Str(root, "access_token") ?? "", out user)) {
        return (401, new { message = "Unauthorized" });
      }
      string url = prefix + "rankings/" + Int(root, "ranking_id");
      return (200, new { message = "ok", token = user.Token, data = new { url = url } });
    }

    // One line per user, best score first: <rank>\t<nickname>\t<score>
    private string Listing(int rankingId) {
      var text = new StringBuilder();
      lock (gate) {
        Dictionary<User, int> ranking;
        if (rankings.TryGetValue(rankingId, out ranking)) {
          foreach (var entry in ranking.OrderByDescending(e => e.Value).ThenBy(e => e.Key.Uuid)) {
            int rank = 1 + ranking.Values.Count(s => s > entry.Value);
            text.Append(rank + "\t" + entry.Key.Nickname + "\t" + entry.Value + "\n");
          }
        }
      }
      return text.ToString();
    }

    private static string Str(JsonElement root, string name) {
      JsonElement value;
      return root.TryGetProperty(name, out value) && value.ValueKind != JsonValueKind.Null ? value.GetString() : null;
    }

    private static int Int(JsonElement root, string name) {
      JsonElement value;
      return root.TryGetProperty(name, out value) ? value.GetInt32() : 0;
    }

    private static void Reply(HttpListenerContext context, int status, object answer) {
      Send(context, status, "application/json; charset=utf-8", JsonSerializer.Serialize(answer));
    }

    private static void Send(HttpListenerContext context, int status, string contentType, string text) {
      byte[] bytes = Encoding.UTF8.GetBytes(text);
      context.Response.StatusCode = status;
      context.Response.ContentType = contentType;
      context.Response.ContentLength64 = bytes.Length;
      context.Response.OutputStream.Write(bytes, 0, bytes.Length);
      context.Response.Close();
    }
  }
}
