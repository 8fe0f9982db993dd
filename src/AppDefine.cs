using UnityEngine;

public class AppDefine
{
    /// <summary>
    /// アプリバージョン
    /// </summary>
    public static readonly string AppVersion = $"0.1.0";

    /// <summary>
    /// ホッジポッジリンク
    /// </summary>
    public static readonly string NorveZaTwitterLink = "https://twitter.com/example_studio";

    /// <summary>
    /// シェアファイル名
    /// </summary>
    public static readonly string ShareFileName = $"azaben.png";

    /// <summary>
    /// シェアファイルパス
    /// </summary>
    public static string ShareFilePath = $"{Application.streamingAssetsPath}/Texture";

    /// <summary>
    /// シェアするテキスト
    /// </summary>
    public static readonly string ShareText = $"まごころ込めて販売中！ #アザ弁\n";

    /// <summary>
    /// シェアするURL
    /// </summary>
    public static readonly string ShareUrl = $"https://twitter.com/example_studio";

    /// <summary>
    /// スタートアップ
    /// </summary>
    public static readonly string KeyStartUp = $"StartUp";

    /// <summary>
    /// ハイスコア保存キー
    /// </summary>
    public static readonly string KeyHighScore = $"HighScore";

    /// <summary>
    /// チュートリアルタップキー
    /// </summary>
    public static readonly string KeyTutorialTap = $"TutorialTap";

    /// <summary>
    /// チュートリアルフリックキー
    /// </summary>
    public static readonly string KeyTutorialFlick = $"TutorialFlick";

    /// <summary>
    /// チュートリアルタップ表示回数
    /// </summary>
    public static readonly int TutorialTapNum = 3;

    /// <summary>
    /// チュートリアルフリック表示回数
    /// </summary>
    public static readonly int TutorialFlickNum = 3;

    /// <summary>
    /// ランキングID
    /// </summary>
    public static readonly int RankingId = 1;

    /// <summary>
    /// スコア表示最大値.
    /// </summary>
    public static readonly int ScoreDispMax = 999;

    /// <summary>
    /// 画面比(基準となる画面の比率)
    /// </summary>
    public static readonly Vector2 ScreenReferenceResolution = new Vector2(1080, 1920);
    /// <summary>
    /// 1080 / 1920 = 0.5625, the portrait width-to-height ratio the screens compare against.
    /// </summary>
    public static readonly float ScreenAspectRatio = ScreenReferenceResolution.x / ScreenReferenceResolution.y;
}
