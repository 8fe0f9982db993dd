// Stand-in for the SocialConnector plug-in: the device's share sheet, printed.
using System;
using System.IO;

namespace SocialConnector {
  public static class SocialConnector {
    public static void Share(string text, string url, string textureUrl) {
      Console.WriteLine($"[share] {text.TrimEnd()} {url} {textureUrl} ({new FileInfo(textureUrl).Length} bytes)");
    }
  }
}
