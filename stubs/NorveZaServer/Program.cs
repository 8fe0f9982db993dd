// Stand-in for the game's ranking server (NorveZa web API): command-line entry point, loopback only.
using System;
using System.Net;
using System.Threading;

namespace NorveZaServer {
  public static class Program {
    public static int Main(string[] args) {
      string prefix = args.Length > 0 ? args[0] : "http://localhost:5080/";
      if (!IsLoopbackPrefix(prefix)) {
        Console.Error.WriteLine("Refused prefix (must be http://localhost, 127.x or [::1] and end with /): " + prefix);
        return 1;
      }
      var server = new Server(prefix);
      try {
        server.Start();
      } catch (HttpListenerException e) {
        Console.Error.WriteLine("Cannot listen on " + prefix + ": " + e.Message);
        return 1;
      }
      Console.WriteLine("NorveZaServer listening on " + prefix);
      string line;
      while ((line = Console.ReadLine()) != null) {
        if (line.Trim() == "quit") {
          server.Stop();
          return 0;
        }
      }
      // Standard input ended (for example </dev/null): keep serving until killed.
      Thread.Sleep(Timeout.Infinite);
      return 0;
    }

    public static bool IsLoopbackPrefix(string prefix) {
      Uri uri;
      if (!prefix.EndsWith("/") || !Uri.TryCreate(prefix, UriKind.Absolute, out uri) || uri.Scheme != "http") {
        return false;
      }
      string host = uri.Host.Trim('[', ']');
      IPAddress address;
      return host == "localhost" || (IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address));
    }
  }
}
