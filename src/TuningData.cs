using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The server's tuning data, read from tuning.json by TuningDataManager. Tables are kept as the
/// server sends them (tab-separated rows, one per line); the classes that own them parse them.
/// </summary>
[Serializable]
public class TuningData
{
    /// <summary>Seed of Brain's secure random generator.</summary>
    public int rng;

    /// <summary>Dynamic tuning rules, tried in order before each paid spin.</summary>
    public List<DynamicTuning> dynamicTuning;

    /// <summary>Forced wins by theme id: ForcedWin's type, quest objective count and paid spins.</summary>
    public Dictionary<string, int[]> fw;

    /// <summary>Quest chests, one QuestChestInfo row per line.</summary>
    public string ci;

    /// <summary>Quest lines: one Quest row per level and theme; a "*" line lists the boss levels.</summary>
    public string ql;

    /// <summary>Daily challenges, one Quest row per line.</summary>
    public string _dc;

    /// <summary>Trophy card drop tables: a "DropRarity" header naming the tables, then a weight row per rarity.</summary>
    public string _dcd;

    /// <summary>Trophies: number, file, art x, art y, reward, required cards, name.</summary>
    public string _ct;

    /// <summary>Collectable cards: number, file, stars, display rarity, drop rarity, name.</summary>
    public string _cc;

    /// <summary>The trophy season: number, trophies, reward, show date, end time.</summary>
    public string _tsd;

    /// <summary>Cards granted on level up: tutorial level, tutorial cards, tutorial table, level step, cards, table.</summary>
    public string _cgc;

    /// <summary>Cards granted on losing spins, one row per bet amount.</summary>
    public string _scgc;

    /// <summary>The fake social party's players, picked at random to join it.</summary>
    public SocialSlotsPlayer[] fssp;

    /// <summary>Loyalty stars that make one store reward.</summary>
    public int _ls;

    /// <summary>Texts of the local play notifications.</summary>
    public string[] localNotifs;

    /// <summary>Texts of the local bonus chest notifications.</summary>
    public string[] localBonusChestNotifs;

    /// <summary>Watch to earn: [0] coins per video, [1] cooldown minutes, [2] videos per day.</summary>
    public List<ObscuredFloat> _w2e;

    /// <summary>VIP level names, one per level.</summary>
    public List<string> vipNames;

    /// <summary>VIP points from each level to the next.</summary>
    public List<int> vipPointsToNextLevel;

    /// <summary>Per VIP level: coin package, VIP point and XP multipliers.</summary>
    public List<float> vipCoinPackageMult;
    public List<float> vipPointMultiplier;
    public List<float> vipXpMultiplier;

    /// <summary>Per VIP level: VIP service (1) or not (0), bonus keys unlocked, daily gift multiplier.</summary>
    public List<int> vipService;
    public List<int> vipBonusKeysUnlocked;
    public List<float> vipDailyGiftMultiplier;

    /// <summary>The daily VIP promo: [0] days it runs, [1] coins and [2] VIP points each day.</summary>
    public List<double> vipPromo;

    /// <summary>Features the server turns on by key (AgeGateScreen.AGE_GATE_KEY, ...).</summary>
    public Dictionary<string, bool> flags;

    /// <summary>Whether the server turned the feature on; off when not named.</summary>
    public bool GetFlag(string key)
    {
        bool on;
        return flags != null && flags.TryGetValue(key, out on) && on;
    }

    /// <summary>Coins of one loyalty store reward.</summary>
    public double _lsr;

    /// <summary>
    /// Mastery stars: "level,win" pairs, a level's stars in order, the levels in order.
    /// </summary>
    public string _masteryStarsData = string.Empty;

    /// <summary>Coins given once for connecting to Facebook.</summary>
    public double _fbcr;

    public double GetLoyaltyStarsAmount()
    {
        return _lsr;
    }
}
