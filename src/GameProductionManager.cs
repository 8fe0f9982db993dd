/*
 * A singleton that supplies per-level art and spawns particle effects. ProductionParam entries are
 * matched by exact supportLevel. GetCurrParam follows GameLevelManager.currLevel, while
 * GetRandomParam draws a level from minLevel through currLevel and stores it in productionLevel,
 * which also picks the money effect. PlayEffect instantiates a prefab under the shared effect
 * parent. For non-looping particle systems it also attaches AutoDestroyParticleSystem and hands it
 * the callback.
 */
using System;
using UnityEngine;

public class GameProductionManager : External.SingletonMonoBehaviour<GameProductionManager>
{
    [Serializable]
    public class ProductionParam
    {
        [Tooltip("対応しているレベル")]
        public int supportLevel;

        [Tooltip("キャラのデフォルト")]
        public Sprite chara;
        [Tooltip("キャラの笑顔")]
        public Sprite charaSmile;
        [Tooltip("キャラのパーツ(服など)")]
        public Sprite charaParts;
        [Tooltip("背景")]
        public Sprite background;
        [Tooltip("机")]
        public Sprite desk;
        [Tooltip("弁当(4つ)")]
        public Sprite[] bentoh;
        [Tooltip("今日の売上")]
        public Sprite sale;

        [Tooltip("お金エフェクトプレハブ")]
        public GameObject moneyEffectPrefab;

        [Tooltip("マスク画像")]
        public Sprite maskImage;

        [Tooltip("今日の売上の色")]
        public Color saleColor = Color.white;
        [Tooltip("売上数の色")]
        public Color saleNumColor = Color.white;
    }
    [SerializeField, Tooltip("対応レベルごとのパラメータ")]
    ProductionParam[] m_productionParams = default;

    [SerializeField, Tooltip("エフェクトの親")]
    Transform m_effectParent = default;
    [SerializeField, Tooltip("OKエフェクト")]
    GameObject m_okEffectPrefab = default;
    [SerializeField, Tooltip("NGエフェクト")]
    GameObject m_ngEffectPrefab = default;
    [SerializeField, Tooltip("ギャーエフェクト")]
    GameObject m_screamEffectPrefab = default;
    [SerializeField, Tooltip("正解をはじいたときのエフェクト")]
    GameObject m_failedEffectPrefab = default;
    [SerializeField, Tooltip("宇宙服をきた浮遊している鳥")]
    GameObject m_floatingBirdEffectPrefab = default;
    [SerializeField, Tooltip("浮遊している宇宙人")]
    GameObject m_floatingAlienEffectPrefab = default;
    [SerializeField, Tooltip("カウントダウンテロップ")]
    GameObject m_countdownTelopPrefab = default;
    [SerializeField, Tooltip("チュートリアルタップ")]
    GameObject m_tutorialTapPrefab = default;
    [SerializeField, Tooltip("チュートリアルフリック")]
    GameObject m_tutorialFlickPrefab = default;

    protected override void Initialize()
    {
    }

    public ProductionParam GetParam(int level)
    {
        // Unlike GameLevelManager.GetParam, this does no clamping: Array.Find returns null when no
        // entry's supportLevel equals the level.
        return Array.Find(m_productionParams, (p) => p.supportLevel == level);
    }

    public ProductionParam GetCurrParam()
    {
        return GetParam(GameLevelManager.instance.currLevel);
    }

    public ProductionParam GetRandomParam()
    {
        // 抽選対象レベルを乱数抽選する.
        GameLevelManager.instance.productionLevel = UnityEngine.Random.Range(
            GameLevelManager.instance.minLevel,
            GameLevelManager.instance.currLevel + 1); // Random.Range() で max は含まれないので対策.

        return GetParam(GameLevelManager.instance.productionLevel);
    }

    public GameObject PlayEffect(GameObject prefab, Action callback = null)
    {
        if (prefab == null)
        {
            Debug.LogError("[GameProductionManager] PlayEffect() not set prefab!");
            return null;
        }

        var effect = Instantiate(prefab, m_effectParent);

        // The prefab's root must have a ParticleSystem. Looping effects get no
        // AutoDestroyParticleSystem, so their callback is never passed on, and the caller must
        // destroy the returned object itself.
        if (!effect.GetComponent<ParticleSystem>().main.loop)
        {
            // ループしない場合、パーティクル再生終了後に削除する.
            effect.AddComponent<AutoDestroyParticleSystem>().callback = callback;
        }

        return effect;
    }

    public GameObject PlayEffectOK(Action callback = null)
    {
        return PlayEffect(m_okEffectPrefab, callback);
    }

    public GameObject PlayEffectNG(Action callback = null)
    {
        return PlayEffect(m_ngEffectPrefab, callback);
    }

    public GameObject PlayEffectScream(Action callback = null)
    {
        return PlayEffect(m_screamEffectPrefab, callback);
    }

    public GameObject PlayEffectFailed(Action callback = null)
    {
        return PlayEffect(m_failedEffectPrefab, callback);
    }

    public GameObject PlayEffectFloatingBird(Action callback = null)
    {
        return PlayEffect(m_floatingBirdEffectPrefab, callback);
    }

    public GameObject PlayEffectFloatingAlien(Action callback = null)
    {
        return PlayEffect(m_floatingAlienEffectPrefab, callback);
    }

    public GameObject PlayEffectTap(Action callback = null)
    {
        return PlayEffect(m_tutorialTapPrefab, callback);
    }

    public GameObject PlayEffectFlick(Action callback = null)
    {
        return PlayEffect(m_tutorialFlickPrefab, callback);
    }

    public GameObject PlayEffectMoney(Action callback = null)
    {
        return PlayEffect(GetMoneyEffectPrefab(), callback);
    }

    GameObject GetMoneyEffectPrefab()
    {
        // The money prefab follows productionLevel, which is the last random draw or 1 after
        // Initialize, not currLevel.
        return GetParam(GameLevelManager.instance.productionLevel).moneyEffectPrefab;
    }

    public TelopCountdown CreateCountdownTelop()
    {
        // The countdown prefab's root must carry a TelopCountdown. The caller starts it, and it
        // destroys itself when done.
        return Instantiate(m_countdownTelopPrefab, m_effectParent).GetComponent<TelopCountdown>();
    }
}
