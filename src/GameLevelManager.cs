/*
 * Holds level progression as a singleton. Initialize numbers the inspector's LevelParam entries 1
 * through N in array order. For a given sales count, the level is the first entry whose target
 * exceeds it. CheckLevel stores that level in currLevel and reports whether it rose, while
 * GetCurrLevel and IsMaxLevel compute the same level without changing state. dealLevelNum and
 * productionLevel are plain counters that callers set.
 */
using System;
using UnityEngine;

public class GameLevelManager : External.SingletonMonoBehaviour<GameLevelManager>
{
    [Serializable]
    public class LevelParam
    {
        [NonSerialized]
        public int level;
        [Tooltip("次のレベルまでの売上数")]
        public int target;
        [Tooltip("弁当の待機時間(秒)")]
        public float standbyTime;
    }
    [SerializeField, Tooltip("レベルごとのパラメータ")]
    LevelParam[] m_levelParams = default;

    public int currLevel
    {
        get;
        private set;
    }

    public int productionLevel
    {
        get;
        set;
    }

    public int minLevel
    {
        get;
        private set;
    }

    public int maxLevel
    {
        get;
        private set;
    }

    public int dealLevelNum
    {
        get;
        set;
    }

    public bool isLevelMax => (currLevel == maxLevel);
    public bool isFirstSinceLevelup => (dealLevelNum == 0);
    public bool isSecondSinceLevelup => (dealLevelNum == 1);

    protected override void Initialize()
    {
        currLevel = 1;
        productionLevel = 1;
        dealLevelNum = 0;

        // Level numbers come from array position, so entries must be ordered by increasing target
        // for the lookups below to work.
        for (int i = 0; i < m_levelParams.Length; i++)
        {
            m_levelParams[i].level = i + 1;
        }

        minLevel = m_levelParams[0].level;
        maxLevel = m_levelParams[m_levelParams.Length - 1].level;
    }

    public LevelParam GetParam(int level)
    {
        // Out-of-range levels are clamped. For example, GetPrevParam at level 1 asks for 0 and
        // gets level 1.
        level = Mathf.Clamp(level, minLevel, maxLevel);

        return Array.Find(m_levelParams, (p) => p.level == level);
    }

    public LevelParam GetCurrParam()
    {
        return GetParam(currLevel);
    }

    public LevelParam GetPrevParam()
    {
        return GetParam(currLevel - 1);
    }

    public bool CheckLevel(int saleNum)
    {
        int prevLevel = currLevel;

        // Example with targets 10, 30 and 60: 25 sales matches level 2, and 60 or more matches no
        // entry, which gives maxLevel 3.
        var param = Array.Find(m_levelParams, (p) => saleNum < p.target);

        if (param == null)
        {
            currLevel = maxLevel;
        }
        else
        {
            currLevel = param.level;
        }

        // Returns true only when the level went up. An unchanged or lower level returns false.
        return (currLevel > prevLevel);
    }

    public int GetCurrLevel(int saleNum)
    {
        var param = Array.Find(m_levelParams, (p) => saleNum < p.target);

        if (param == null)
        {
            return maxLevel;
        }
        else
        {
            return param.level;
        }
    }

    public bool IsMaxLevel(int saleNum)
    {
        return GetCurrLevel(saleNum) == maxLevel;
    }
}
