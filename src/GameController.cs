/*
 * Runs one round of the bentoh-selling game as a per-frame state machine. The shutter opens, a
 * countdown plays, and then the Game state reads the current bentoh's tap, flick and stop flags. A
 * sale raises the score and may enter Levelup, which returns to Game, while a mistake or a timeout
 * passes through FailedProduction and CloseShutter to GameEnd, which loads the result scene.
 * Transitions are requested by writing m_nextState, often from effect or telop callbacks, and take
 * effect at the start of the next Update. Score, high score and tutorial counters are read from
 * and written back to GameCommonManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    [SerializeField, Tooltip("アザさん")]
    Character m_character = default;
    [SerializeField, Tooltip("弁当の入れ物")]
    BentohContainer m_bentohContainer = default;
    [SerializeField, Tooltip("本日の売上数")]
    Text m_salesText = default;
    [SerializeField, Tooltip("本日の売上数")]
    Image m_saleImage = default;
    [SerializeField, Tooltip("レベルアップ")]
    TelopLevelup m_telopLevelup = default;
    [SerializeField, Tooltip("シャッター")]
    UIShutter m_uiShutter = default;
    [SerializeField, Tooltip("時間ゲージ")]
    UIGauge m_uiTimeGauge = default;
    [SerializeField, Tooltip("背景")]
    Image m_background = default;
    [SerializeField, Tooltip("マスク")]
    List<Mask> m_mask = default;

    public enum State
    {
        None,
        OpenShutter,
        Countdown,
        Levelup,
        Game,
        FailedProduction,
        CloseShutter,
        GameEnd,
    }
    /// <summary>
    /// Same queued-transition pattern as the character: m_isStateEdge marks the single frame on
    /// which a state was entered.
    /// </summary>
    State m_currState = default;
    State m_nextState = default;
    bool m_isStateEdge = default;

    int m_saleNum = default;
    /// <summary>
    /// Set by SetSaleNum whenever CheckLevel reports a level rise, and cleared each time Game is
    /// entered.
    /// </summary>
    bool m_isLevelup = default;

    public enum FailedType
    {
        None,
        Sale,
        Disposal,
        Time,
    }
    /// <summary>
    /// Any value other than None sends UpdateGame to FailedProduction, where it selects the effect
    /// to play.
    /// </summary>
    FailedType m_failedType = default;

    // チュートリアル.
    int m_tutorialTapCount = default;
    int m_tutorialFlickCount = default;
    bool m_isPlayTutorialTap = default;
    bool m_isPlayTutorialFlick = default;
    GameObject m_tutorialTapEffect = default;
    GameObject m_tutorialFlickEffect = default;

    /// <summary>
    /// Each count is decremented once per correct tutorial action and written back in GameEnd, so
    /// hints carry over between rounds until they reach zero.
    /// </summary>
    bool isTutorialTap => m_tutorialTapCount > 0;
    bool isTutorialFlick => m_tutorialFlickCount > 0;

    void Start()
    {
        m_nextState = State.OpenShutter;

        // The music is chosen from the carried-over score, so a round that starts at the max level
        // plays the Cosmos track from the beginning.
        if (GameLevelManager.instance.IsMaxLevel(GameCommonManager.instance.score))
        {
            SoundManager.instance.PlayBgm(SoundManager.BgmId.Cosmos);
        }
        else
        {
            SoundManager.instance.PlayBgm(SoundManager.BgmId.InGame);
        }

        m_tutorialTapCount = GameCommonManager.instance.tutorialTapCount;
        m_tutorialFlickCount = GameCommonManager.instance.tutorialFlickCount;
    }

    void Update()
    {
        m_isStateEdge = false;

        if (m_nextState != State.None)
        {
            m_currState = m_nextState;
            m_nextState = State.None;
            m_isStateEdge = true;
        }

        switch (m_currState)
        {
            case State.OpenShutter:
                UpdateOpenShutter();
                break;
            case State.Countdown:
                UpdateCountdown();
                break;
            case State.Levelup:
                UpdateLevelup();
                break;
            case State.Game:
                UpdateGame();
                break;
            case State.FailedProduction:
                UpdateFailedProduction();
                break;
            case State.CloseShutter:
                UpdateCloseShutter();
                break;
            case State.GameEnd:
                UpdateGameEnd();
                break;
        }
    }

    void UpdateOpenShutter()
    {
        if (m_isStateEdge)
        {
            // SetSaleNum runs first because its CheckLevel call sets currLevel, which Renovations
            // then uses to pick the level's art.
            SetSaleNum(GameCommonManager.instance.score);
            Renovations();
            m_bentohContainer.InitializePositionBentoh();
            m_uiTimeGauge.Show();
            m_uiTimeGauge.SetGauge(1f);
            m_uiShutter.Open(0.5f);
        }

        if (m_uiShutter.isOpened)
        {
            m_nextState = State.Countdown;
        }
    }

    void UpdateCountdown()
    {
        if (m_isStateEdge)
        {
            // The countdown telop destroys itself after its open animation. Its callback only
            // queues Game.
            GameProductionManager.instance.CreateCountdownTelop().StartCountdown(() =>
            {
                // カウントダウンが終了したとき呼ばれる.
                m_nextState = State.Game;
            });
        }
    }

    void UpdateLevelup()
    {
        if (m_isStateEdge)
        {
            // By the time this runs, SetSaleNum has already raised currLevel, so Renovations loads
            // the new level's art.
            Action action = () =>
            {
                // テロップが切り替わるときに呼ばれる.
                Renovations();
                m_bentohContainer.InitializePositionBentoh();
                if (GameLevelManager.instance.isLevelMax)
                {
                    GameProductionManager.instance.PlayEffectFloatingBird();
                    GameProductionManager.instance.PlayEffectFloatingAlien();
                    SoundManager.instance.PlayBgm(SoundManager.BgmId.Cosmos);
                }
            };

            // Resetting the deal count makes isFirstSinceLevelup true for the first bentoh of the
            // new level.
            GameLevelManager.instance.dealLevelNum = 0;
            m_telopLevelup.StartLevelup(action, () =>
            {
                // テロップの演出が終わったとき呼ばれる.
                m_nextState = State.Game;
            });

            SoundManager.instance.PlaySe(SoundManager.SeId.LevelUp);
        }
    }

    void UpdateGame()
    {
        var bentoh = m_bentohContainer.bentoh;

        if (m_isStateEdge)
        {
            // Game is re-entered after every Levelup, so the flag is cleared here to stop the
            // level-up from firing again.
            m_isLevelup = false;
            m_bentohContainer.StartMoveBentoh();
        }

        // The time gauge follows the bentoh's remaining standby rate each frame.
        m_uiTimeGauge.SetGauge(bentoh.standbyRate);

        if (bentoh.isStandby)
        {
            UpdateTutorial();

            if (bentoh.isTap)
            {
                // Every tap or flick counts as a deal since the last level-up, whether it was
                // right or wrong.
                GameLevelManager.instance.dealLevelNum++;

                if (bentoh.type == Bentoh.Type.Sale)
                {
                    GameProductionManager.instance.PlayEffectOK();
                    GameProductionManager.instance.PlayEffectMoney();
                    m_character.Sale();
                    SetSaleNum(m_saleNum + 1);
                    // When this sale raised the level, the bentoh is stopped instead of being
                    // replaced, and the level-up transition below takes over.
                    if (m_isLevelup)
                    {
                        bentoh.Stop();
                    }
                    else
                    {
                        m_bentohContainer.StartMoveBentoh();
                    }

                    SoundManager.instance.PlaySe(SoundManager.SeId.BentohOk);
                    SoundManager.instance.PlaySe(SoundManager.SeId.Money);
                }
                else
                {
                    // Tapping a bentoh that is not a sale bentoh ends the round.
                    m_failedType = FailedType.Sale;
                }

                DestroyTutorialEffects();
            }

            // A right flick discards the bentoh. For a disposal bentoh that is correct. For any
            // other bentoh the character plays its failed reaction, and the failure is recorded
            // later, once the bentoh stops moving.
            if (bentoh.isFlickRight)
            {
                GameLevelManager.instance.dealLevelNum++;

                if (bentoh.type == Bentoh.Type.Disposal)
                {
                    m_character.Disposal();
                    bentoh.Disposal();
                }
                else
                {
                    m_character.Failed();
                    bentoh.Failed();
                }

                GameProductionManager.instance.PlayEffectNG();
                SoundManager.instance.PlaySe(SoundManager.SeId.BentohNg);

                DestroyTutorialEffects();
            }
        }

        // A stopped bentoh leads to one of three outcomes. If it was discarded, the next one
        // starts. If it was flicked wrongly, a Disposal failure is recorded. Otherwise it timed
        // out.
        if (bentoh.isNoMove)
        {
            if (bentoh.isDiscarded)
            {
                m_bentohContainer.StartMoveBentoh();
            }
            else if (bentoh.isFailed)
            {
                m_failedType = FailedType.Disposal;
            }
            else
            {
                m_failedType = FailedType.Time;
            }
        }

        if (m_isLevelup)
        {
            m_nextState = State.Levelup;
        }

        // Failure is checked after level-up, so if both happen in the same frame, FailedProduction
        // wins.
        if (m_failedType != FailedType.None)
        {
            m_nextState = State.FailedProduction;
        }
    }

    void UpdateTutorial()
    {
        var bentoh = m_bentohContainer.bentoh;

        // The isPlay flag keeps a tap hint from spawning every frame. After a correct tap, the
        // flag is cleared only if hints remain, so a new hint appears on the next sale bentoh.
        if (isTutorialTap && bentoh.type == Bentoh.Type.Sale)
        {
            if (!m_isPlayTutorialTap)
            {
                m_tutorialTapEffect = GameProductionManager.instance.PlayEffectTap();
                m_isPlayTutorialTap = true;
            }

            if (bentoh.isTap)
            {
                if (m_tutorialTapEffect != null) Destroy(m_tutorialTapEffect);
                m_tutorialTapCount--;
                if (isTutorialTap) m_isPlayTutorialTap = false;
            }
        }

        if (isTutorialFlick && bentoh.type == Bentoh.Type.Disposal)
        {
            if (!m_isPlayTutorialFlick)
            {
                m_tutorialFlickEffect = GameProductionManager.instance.PlayEffectFlick();
                m_isPlayTutorialFlick = true;
            }

            if (bentoh.isFlickRight)
            {
                if (m_tutorialFlickEffect != null) Destroy(m_tutorialFlickEffect);
                m_tutorialFlickCount--;
                if (isTutorialFlick) m_isPlayTutorialFlick = false;
            }
        }
    }

    void UpdateFailedProduction()
    {
        if (m_isStateEdge)
        {
            // Sale and Disposal failures wait for their effect's end callback before closing the
            // shutter. A timeout closes it immediately.
            switch (m_failedType)
            {
                case FailedType.Sale:
                    GameProductionManager.instance.PlayEffectScream(() =>
                    {
                        // 演出が終わったとき呼ばれる.
                        m_nextState = State.CloseShutter;
                    });
                    SoundManager.instance.PlaySe(SoundManager.SeId.Scream);
                    break;
                case FailedType.Disposal:
                    GameProductionManager.instance.PlayEffectFailed(() =>
                    {
                        // 演出が終わったとき呼ばれる.
                        m_nextState = State.CloseShutter;
                    });
                    SoundManager.instance.PlaySe(SoundManager.SeId.ScreamChara);
                    break;
                case FailedType.Time:
                    m_nextState = State.CloseShutter;
                    break;
            }

            m_uiTimeGauge.Hide();
        }
    }

    void UpdateCloseShutter()
    {
        if (m_isStateEdge)
        {
            // The score is saved before the shutter closes. GameEnd compares it with the high
            // score.
            GameCommonManager.instance.score = m_saleNum;

            var bentoh = m_bentohContainer.bentoh;
            bentoh.Stop();
            // The last bentoh's sprite name is stored as shareSpriteName.
            GameCommonManager.instance.shareSpriteName = bentoh.GetSpriteName();

            m_uiShutter.Close(0.5f, false);

            SoundManager.instance.StopBgm();
        }

        if (m_uiShutter.isClosed)
        {
            m_nextState = State.GameEnd;
        }
    }

    void UpdateGameEnd()
    {
        if (m_isStateEdge)
        {
            bool isHighScore = false;
            // The comparison is strict, so matching the existing high score does not count as a
            // new one.
            if (GameCommonManager.instance.score > GameCommonManager.instance.highScore)
            {
                GameCommonManager.instance.highScore = GameCommonManager.instance.score;
                isHighScore = true;
            }

            // エンドレス抽選.
            GameCommonManager.instance.ContinueLottery(GameLevelManager.instance.currLevel);

            GameCommonManager.instance.isHighScore = isHighScore;

            // The remaining tutorial counts are written back so the next round continues from
            // them.
            GameCommonManager.instance.tutorialTapCount = m_tutorialTapCount;
            GameCommonManager.instance.tutorialFlickCount = m_tutorialFlickCount;

            SceneLoadManager.instance.LoadNextScene(SceneLoadManager.SceneResult);
        }
    }

    void SetSaleNum(int num)
    {
        m_saleNum = num;

        // Only the display is capped: m_saleNum keeps counting. For example, if ScoreDispMax were
        // 999, then 1000 sales would still show 999.
        m_salesText.text = (num <= AppDefine.ScoreDispMax) ? num.ToString() : AppDefine.ScoreDispMax.ToString();

        // CheckLevel also updates GameLevelManager.currLevel as a side effect, and the level art
        // depends on that value.
        m_isLevelup = GameLevelManager.instance.CheckLevel(m_saleNum);
    }

    void Renovations()
    {
        // The art comes from the parameter entry matching currLevel, which is why callers update
        // the level first.
        var param = GameProductionManager.instance.GetCurrParam();

        // キャラ.
        m_character.SetSprite(param.chara, param.charaSmile);
        m_character.SetParts(param.charaParts);

        // 背景.
        m_background.sprite = param.background;

        // 机.
        m_bentohContainer.GetComponent<Image>().sprite = param.desk;

        // 売上.
        m_saleImage.sprite = param.sale;
        m_saleImage.color = param.saleColor;
        m_salesText.color = param.saleNumColor;

        // マスク.
        foreach (var mask in m_mask) mask.SetImage(param.maskImage);
    }

    /// <summary>
    /// A destroyed GameObject converts to false, so calling this again skips effects that were
    /// already removed.
    /// </summary>
    void DestroyTutorialEffects()
    {
        if (m_tutorialTapEffect) Destroy(m_tutorialTapEffect);
        if (m_tutorialFlickEffect) Destroy(m_tutorialFlickEffect);
    }
}
