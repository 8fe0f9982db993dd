/*
 * Singleton that holds session-wide game state: current and high score, tutorial counters, share
 * and continue flags. Initialize resets everything and keeps the object across scene loads.
 * ResetGameData resets only the per-run values. The high score is read and written through
 * EncryptedPlayerPrefs, and ContinueLottery decides at random whether the continue screen is
 * offered.
 */
using External;

public class GameCommonManager : SingletonMonoBehaviour<GameCommonManager>
{
    /// <summary>
    /// 初回起動確認用
    /// </summary>
    public bool isFirst
    {
        get;
        set;
    }

    /// <summary>
    /// 今のスコア
    /// </summary>
    public int score
    {
        get;
        set;
    }

    /// <summary>
    /// 最高記録
    /// </summary>
    public int highScore
    {
        get;
        set;
    }

    /// <summary>
    /// コンティニュー画面表示
    /// </summary>
    public bool isDispContinue
    {
        get;
        private set;
    }

    /// <summary>
    /// ハイスコア判定用
    /// </summary>
    public bool isHighScore
    {
        get;
        set;
    }
    /// <summary>
    /// シェア用画像パス名
    /// </summary>
    public string shareSpriteName
    {
        get;
        set;
    }

    /// <summary>
    /// コンティニュー判定用
    /// </summary>
    public bool isContinue
    {
        get;
        set;
    }

    /// <summary>
    /// Score and HighScore cap the raw values for display, so a score of 1234 shows as 999, while
    /// score and highScore keep the real numbers.
    /// </summary>
    public int Score
    {
        get
        {
            if (AppDefine.ScoreDispMax < score)
            {
                return AppDefine.ScoreDispMax;
            }
            return score;
        }
    }

    public int HighScore
    {
        get
        {
            if (AppDefine.ScoreDispMax < highScore)
            {
                return AppDefine.ScoreDispMax;
            }
            return highScore;
        }
    }

    /// <summary>
    /// タップチュートリアル表示回数
    /// </summary>
    public int tutorialTapCount
    {
        get;
        set;
    }

    /// <summary>
    /// フリックチュートリアル表示回数
    /// </summary>
    public int tutorialFlickCount
    {
        get;
        set;
    }

    /// <summary>
    /// Resets every field before keeping the object alive across scene loads.
    /// </summary>
    protected override void Initialize()
    {
        Init();
        DontDestroyOnLoad(gameObject);
    }

    private void Init()
    {
        isFirst = true;
        score = 0;
        highScore = 0;
        isDispContinue = false;
        isHighScore = false;
        shareSpriteName = "";
        isContinue = false;
        tutorialTapCount = AppDefine.TutorialTapNum;
        tutorialFlickCount = AppDefine.TutorialFlickNum;
    }

    /// <summary>
    /// Leaves highScore, isFirst, isHighScore, isDispContinue and shareSpriteName untouched.
    /// </summary>
    public void ResetGameData()
    {
        score = 0;
        isContinue = false;
        tutorialTapCount = AppDefine.TutorialTapNum;
        tutorialFlickCount = AppDefine.TutorialFlickNum;
    }

    /// <summary>
    /// スコア保存
    /// </summary>
    public void SaveHighScore()
    {
        EncryptedPlayerPrefs.SaveInt(AppDefine.KeyHighScore, highScore, true);
    }

    /// <summary>
    /// スコア取得
    /// </summary>
    public void LoadHighScore()
    {
        highScore = EncryptedPlayerPrefs.LoadInt(AppDefine.KeyHighScore, 0);
    }

    /// <summary>
    /// After a continue has been used, the screen is never offered again that run. Otherwise level
    /// 4 and up draws a chance of 33 to 50 percent, and lower levels 20 to 33; for example, a
    /// chance of 40 shows the screen when the 0 to 99 roll is 0 to 39.
    /// </summary>
    public void ContinueLottery(int level)
    {
        //コンティニュー時は表示しない
        if (isContinue)
        {
            isDispContinue = false;
            return;
        }
        int continueProbability = 0;
        int score_min = 0;
        int score_max = 0;

        if (4 <= level)
        {
            score_min = 33;
            score_max = 50;
        }
        else
        {
            score_min = 20;
            score_max = 33;
        }

        // The int overload of Random.Range excludes its upper bound, so the +1 makes score_max
        // reachable.
        continueProbability = UnityEngine.Random.Range(score_min, score_max + 1);
        isDispContinue = UnityEngine.Random.Range(0, 100) < continueProbability;
    }

    public static void CreateGameCommon()
    {
        // A new GameObject is created only if no instance exists yet.
        if (instance == null)
        {
            new UnityEngine.GameObject("GameCommon").AddComponent<GameCommonManager>();
        }
    }
}
