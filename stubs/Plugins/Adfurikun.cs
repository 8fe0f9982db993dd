// Stand-in for the Adfurikun ad SDK: banners print a line; the video plays at once and reports back by SendMessage.
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AdfurikunBannerAd {
  public string androidAppID;
  public int transition;
}

public class AdfurikunUtility {
  public static AdfurikunUtility instance { get; } = new AdfurikunUtility();

  public void addCustomSizeAd(string appId, float x, float y, float width, float height, int transition, bool show) {
    Console.WriteLine($"[ad] banner {appId} at ({x}, {y}) size {width}x{height} shown={show}");
  }

  public void showBannerAd(int index) {
    Console.WriteLine("[ad] show banner " + index);
  }

  public void hideBannerAd(int index) {
    Console.WriteLine("[ad] hide banner " + index);
  }
}

public class AdfurikunMovieInterstitialUtility {
  public enum ADF_MovieStatus {
    NOT_PREPARED,
    PREPARED,
    START,
    FINISH,
    ERROR,
    CLOSE,
  }

  /// <summary>Only tests set this, to try the path where no video is prepared.</summary>
  public static bool unpreparedForTest;

  public static AdfurikunMovieInterstitialUtility instance { get; } = new AdfurikunMovieInterstitialUtility();

  GameObject m_source;

  public void setMovieInterstitialSrcObject(GameObject source) {
    m_source = source;
  }

  public bool isPreparedMovieInterstitial() => m_source != null && !unpreparedForTest;

  public void playMovieInterstitial() {
    Console.WriteLine("[ad] video plays");
    foreach (var status in new[] { ADF_MovieStatus.START, ADF_MovieStatus.FINISH, ADF_MovieStatus.CLOSE }) {
      m_source.SendMessage("MovieInterstitialCallback", new ArrayList { status, "video-app", "stand-in" });
    }
  }
}
