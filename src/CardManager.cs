/*
 * Runs a collectible card system on top of a slot machine. Tuning text is parsed into cards,
 * trophies, one season, drop tables and grant configs, while persisted data holds owned card
 * counts and finished trophies and seasons. Cards come from qualifying losing spins and level-ups
 * through GetRandomCards, and from debug calls through DebugGiveSpecificCard. Both add counts,
 * record the grant for display and then call CheckForNewTrophies. Completing a trophy uses up one
 * of each required card and pays credits, and completing every trophy in the season pays the
 * season reward.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// A trophy defined by tuning data: its number, the card numbers it needs, reward credits, art file
/// and art position.
/// </summary>
public class Trophy
{
    public int _number;
    public List<int> _requiredCards;
    public string _trophyName;
    public double _completionReward;
    public string _fileName;
    public Vector2 _artPosition;

    /// <summary>
    /// Art path under the shared card folder; a _fileName of abc gives trophy-cards/abc.png.
    /// </summary>
    public string FullFileName { get { return string.Format("{0}/{1}.png", CardManagerModel.S3_PARENT_FOLDER, _fileName); } }

    public bool IsDownloaded()
    {
        return DownloadManager.instance.IsFileDownloaded(FullFileName);
    }

    /// <summary>
    /// Returns true for an empty required list. A card counts as owned while its count is above
    /// zero, so a key left at zero after consuming cards does not.
    /// </summary>
    public bool IsComplete(Dictionary<string, int> ownedCards)
    {
        for (int i = 0, count = _requiredCards.Count; i < count; i++)
        {
            int owned;
            // Card keys are the decimal string of the card number, the same form grants use when
            // storing counts.
            if (!ownedCards.TryGetValue(_requiredCards[i].ToString(), out owned) || owned <= 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Counts the distinct required cards owned, on the same count-above-zero rule as
    /// IsComplete.
    /// </summary>
    public int GetTrophyProgress(Dictionary<string, int> ownedCards)
    {
        var progress = 0;

        for (int i = 0, count = _requiredCards.Count; i < count; i++)
        {
            int owned;
            if (ownedCards.TryGetValue(_requiredCards[i].ToString(), out owned) && owned > 0)
            {
                progress++;
            }
        }

        return progress;
    }
}

/// <summary>
/// A card parsed from tuning; _number stays the string read, and is parsed to int wherever it
/// serves as a drop-bag item or sort key.
/// </summary>
public class CollectableCard
{
    public string _number;
    public string _name;
    public string _fileName;
    public int _stars;
    public int _displayRarity;
    public int _dropRarity;

    public string FullFileName { get { return string.Format("{0}/{1}.png", CardManagerModel.S3_PARENT_FOLDER, _fileName); } }

    public bool IsDownloaded()
    {
        return DownloadManager.instance.IsFileDownloaded(FullFileName);
    }
}

/// <summary>
/// The current season: the trophies it needs, its reward, its end time and whether the UI shows the
/// date.
/// </summary>
public class TrophyCardSeason
{
    public int _seasonNumber;
    public List<int> _requiredTrophies;
    public DateTime _endTime;
    public double _completionReward;
    public bool _showDate;

    /// <summary>
    /// True when every required trophy number is in the collected set, so an empty required list
    /// also gives true.
    /// </summary>
    public bool IsSeasonComplete(HashSet<int> collectedTrophies)
    {
        for (int i = 0, count = _requiredTrophies.Count; i < count; i++)
        {
            if (!collectedTrophies.Contains(_requiredTrophies[i]))
            {
                return false;
            }
        }

        return true;
    }
}

/// <summary>
/// Static model that owns all card state; its static constructor subscribes to tuning and persisted
/// data and hooks the slot machine once it exists.
/// </summary>
public static class CardManagerModel
{
    public const string S3_PARENT_FOLDER = "trophy-cards";

    static TrophyCardSeason _currentSeason;
    static List<Trophy> _trophies;
    static List<CollectableCard> _allCards;
    /// <summary>
    /// Cards from the most recent grant, for display; each grant clears this list before filling
    /// it.
    /// </summary>
    static List<CollectableCard> _lastCardGrant;
    static List<Trophy> _lastTrophiesCompleted;
    static Dictionary<string, Dictionary<int, int>> _dropTables;
    /// <summary>
    /// Shuffle bags are built per drop table the first time that table is used, then reused.
    /// </summary>
    static Dictionary<string, WeightedItems<int>> _shuffleBags;
    /// <summary>
    /// Keyed by exact bet amount; a bet with no entry never earns spin cards.
    /// </summary>
    static Dictionary<double, SpinCardDropConfig> _spinCardGrantConfigsPerBet;
    static LevelCardGrantConfig _levelGrantConfig;
    static bool _gotCardsFromLevelUp;
    static bool _showTutorial;
    static bool _gotRandomSpinCards;
    public static bool _forceRandomSpinCards = false;

    static PersistedData _data;

    public static bool _justCompletedSeason = false;

    public static List<Trophy> AllTrophies { get { return _trophies; } }
    public static List<CollectableCard> AllCards { get { return _allCards; } }
    public static List<CollectableCard> LastCardGrant { get { return _lastCardGrant; } }
    public static List<Trophy> LastTrophiesCompleted { get { return _lastTrophiesCompleted; } }
    /// <summary>
    /// These three getters tell why the last grant happened, and each is true only while the grant
    /// list is non-empty; ClearLastCardGrant resets the flags behind them.
    /// </summary>
    public static bool GotCardsFromLevelUp { get { return _gotCardsFromLevelUp && _lastCardGrant.Count > 0; } }
    public static bool GotTutorialCards { get { return _showTutorial && _lastCardGrant.Count > 0; } }
    public static bool GotRandomSpinCards { get { return _gotRandomSpinCards && _lastCardGrant.Count > 0; } }

    static CardManagerModel()
    {
        TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
        DataPersister.instance.AddOnDataLoadedCallback(GotPersistedData);

        Brain.instance.StartCoroutine(WaitForSlotMachine());
    }
    /// <summary>
    /// Empty on purpose: calling any static member runs the static constructor first, so this
    /// forces the subscriptions to happen.
    /// </summary>
    public static void Init() { }

    /// <summary>
    /// Checks once per frame until the slot machine singleton exists, then subscribes to its
    /// reels-stopped event.
    /// </summary>
    static System.Collections.IEnumerator WaitForSlotMachine()
    {
        while (SlotMachine.instance == null)
        {
            yield return null;
        }

        SlotMachine.instance.OnReelsStopped += OnReelsStop;
    }

    static void GotTuningData(TuningData data)
    {
        FC.Debug.Log("CardManagerModel.GotTuningData");

        // ParseDropTable also empties the shuffle-bag cache, so new tuning makes bags rebuild
        // against the new tables and cards on the next grant.
        ParseDropTable(data._dcd);
        ParseTrophyData(data._ct);
        ParseCardData(data._cc);
        ParseSeasonData(data._tsd);
        ParseLevelCardGrantConfig(data._cgc);
        ParseSpinCardGrantConfig(data._scgc);
    }

    static void GotPersistedData(PersistedData data)
    {
        // Keeps the persisted object itself, so card counts, trophies and seasons are changed
        // directly on it; null collections are replaced with empty ones so later code can skip
        // null checks.
        _data = data;

        if (_data._collectedCards == null)
        {
            _data._collectedCards = new Dictionary<string, int>();
        }

        if (_data._collectedTrophies == null)
        {
            _data._collectedTrophies = new HashSet<int>();
        }

        if (_data._completedSeasons == null)
        {
            _data._completedSeasons = new HashSet<int>();
        }
    }

    /// <summary>
    /// Spin cards are granted only on a losing spin outside free spins, and not while a current
    /// quest with a type is already complete.
    /// </summary>
    static void OnReelsStop()
    {
        var quest = QuestManager.instance.GetCurrentQuest();

        if (quest != null && quest._type != Quest.Type.None && quest.IsComplete())
        {
            return;
        }

        if (SlotMachine.instance._model._currentSpinResultSummary._containsAnyWin
            || SlotMachine.instance._inFreeSpinModeOrWonFreeSpins)
        {
            return;
        }

        SpinCardDropConfig config;

        // Bet amounts are doubles parsed from tuning, so the last bet must equal a tuned amount
        // exactly.
        if (_spinCardGrantConfigsPerBet.TryGetValue(SlotMachine.instance._model._lastBetAmount, out config))
        {
            if (_forceRandomSpinCards)
            {
                // Random.Range with ints excludes its upper bound, so the + 1 makes the extra
                // count reachable: counts 2 and 4 give 2, 3 or 4.
                GetRandomCards(UnityEngine.Random.Range(config._spinCardCount, config._extraSpinCardCount + 1), config._spinCardsDropTable);
                _gotRandomSpinCards = true;
                _forceRandomSpinCards = false;
            }
            else
            {
                // One roll against two cumulative thresholds: with chances 0.1 and 0.3, a roll
                // below 0.1 gives the normal count, 0.1 up to 0.3 the extra count, and anything
                // higher gives nothing.
                var roll = UnityEngine.Random.value;

                if (roll < config._spinCardChance)
                {
                    GetRandomCards(config._spinCardCount, config._spinCardsDropTable);
                    _gotRandomSpinCards = true;
                }
                else if (roll < config._extraSpinCardChance)
                {
                    GetRandomCards(config._extraSpinCardCount, config._spinCardsDropTable);
                    _gotRandomSpinCards = true;
                }
            }
        }
    }

    /// <summary>
    /// Skips when another reward was given. The tutorial grant fires at or above its level while no
    /// card key has ever been stored. Otherwise cards come on levels whose last digit equals
    /// _levelMod: with 5, that is levels 5, 15 and 25. A _levelMod outside 0 to 9 never matches.
    /// </summary>
    public static void CheckForLevelUpCards(int level, bool gotOtherReward)
    {
        if (gotOtherReward)
        {
            return;
        }

        if (level >= _levelGrantConfig._tutorialLevel && _data._collectedCards.Count == 0)
        {
            GetRandomCards(_levelGrantConfig._tutorialCards, _levelGrantConfig._tutorialDropTable);
            _showTutorial = true;
        }
        else if (level % 10 == _levelGrantConfig._levelMod)
        {
            GetRandomCards(_levelGrantConfig._levelUpCardTotal, _levelGrantConfig._levelUpDropTable);
            _gotCardsFromLevelUp = true;
        }
    }

    /// <summary>
    /// Rows are tab-separated. A header row starting with DropRarity names the tables, and each
    /// other row gives a rarity followed by one weight per table in header order. For example, a
    /// header DropRarity, default, rare and a row 3, 10, 0 give rarity 3 weight 10 in default and 0
    /// in rare. The header has to come before the data rows.
    /// </summary>
    static void ParseDropTable(string dropTable)
    {
        _dropTables = new Dictionary<string, Dictionary<int, int>>();
        _shuffleBags = new Dictionary<string, WeightedItems<int>>();

        var dropTableBandNames = new List<string>();

        var rows = dropTable.Split('\n');

        for (int i = 0, count = rows.Length; i < count; i++)
        {
            var cols = rows[i].Split('\t');

            if (cols[0] == "DropRarity")
            {
                for (int j = 1, colCount = cols.Length; j < colCount; j++)
                {
                    var name = cols[j];
                    _dropTables.Add(name, new Dictionary<int, int>());
                    dropTableBandNames.Add(name);
                }
            }
            else
            {
                var rarity = int.Parse(cols[0]);

                for (int j = 1, colCount = cols.Length; j < colCount; j++)
                {
                    // Columns map to tables by position, so a data row with more columns than the
                    // header throws on this index.
                    var tableName = dropTableBandNames[j - 1];
                    _dropTables[tableName].Add(rarity, int.Parse(cols[j]));
                }
            }
        }
    }

    /// <summary>
    /// Builds the bag for one table from every card whose drop rarity has a positive weight there,
    /// leaving zero-weight cards out. A card whose rarity the table lacks logs an error and makes
    /// this return null.
    /// </summary>
    static WeightedItems<int> CreateDropTableShuffleBag(string dropTableName)
    {
        var shuffleBag = new WeightedItems<int>();

        _shuffleBags.Add(dropTableName, shuffleBag);

        var table = _dropTables[dropTableName];

        for (int i = 0, count = _allCards.Count; i < count; i++)
        {
            var card = _allCards[i];
            int value;

            if (!table.TryGetValue(card._dropRarity, out value))
            {
                FC.Debug.LogError("CardManagerModel.ParseCardData: Can't get drop rate for rarity: " + card._dropRarity + ", card: " + card._name);
                return null;
            }

            if (value > 0)
            {
                // Items are card numbers; GetRandomCards later uses them as indexes into
                // _allCards.
                shuffleBag.Add(int.Parse(card._number), value);
            }
        }

        return shuffleBag;
    }

    static void ParseTrophyData(string tuning)
    {
        _trophies = new List<Trophy>();

        // Each match is one trophy: number, file name, art X and Y, reward, comma-separated card
        // numbers, then the name. Rows that don't match are skipped without notice, and the list
        // is sorted by number at the end.
        foreach (Match trophy in Regex.Matches(tuning, @"(\d+)\t(\w+)\t([-+]?[0-9]*\.?[0-9]+)\t([-+]?[0-9]*\.?[0-9]+)\t(\d+)\t((\d,?)+)\t(.+)"))
        {
            Trophy newTrophy = new Trophy();

            var index = 1;

            newTrophy._number = int.Parse(trophy.Groups[index++].Value);
            newTrophy._fileName = trophy.Groups[index++].Value;
            // The art coordinates parse with the invariant culture, so their decimal point is
            // always a dot; the reward below uses the current culture.
            newTrophy._artPosition = new Vector2(float.Parse(trophy.Groups[index++].Value, CultureInfo.InvariantCulture), float.Parse(trophy.Groups[index++].Value, CultureInfo.InvariantCulture));
            newTrophy._completionReward = double.Parse(trophy.Groups[index++].Value);

            var requiredCards = trophy.Groups[index++].Value.Split(',');
            newTrophy._requiredCards = new List<int>();

            for (int i = 0, count = requiredCards.Length; i < count; i++)
            {
                newTrophy._requiredCards.Add(int.Parse(requiredCards[i]));
            }

            // The name comes from the last group because the repeated card-list pattern adds an
            // inner group, so the name sits one group past its place in the order.
            newTrophy._trophyName = trophy.Groups[trophy.Groups.Count - 1].Value;

            _trophies.Add(newTrophy);
        }

        _trophies = _trophies.OrderBy(trophy => trophy._number).ToList();
    }

    static void ParseCardData(string tuning)
    {
        _allCards = new List<CollectableCard>();

        // Cards are parsed the same way: number, file name, stars, display rarity, drop rarity,
        // name.
        foreach (Match card in Regex.Matches(tuning, @"(\d+)\t(\w+)\t(\d+)\t(\d+)\t(\d+)\t(.+)"))
        {
            var newCard = new CollectableCard();

            var index = 1;

            newCard._number = card.Groups[index++].Value;
            newCard._fileName = card.Groups[index++].Value;
            newCard._stars = int.Parse(card.Groups[index++].Value);
            newCard._displayRarity = int.Parse(card.Groups[index++].Value);
            newCard._dropRarity = int.Parse(card.Groups[index++].Value);
            newCard._name = card.Groups[index++].Value;

            _allCards.Add(newCard);
        }

        // Sorting is by numeric value, so card 10 follows card 9 rather than card 1.
        _allCards = _allCards.OrderBy(card => int.Parse(card._number)).ToList();
    }

    static void ParseSeasonData(string data)
    {
        // The season is one tab-separated line: number, comma-separated trophy numbers, reward,
        // show-date flag and end time.
        var parts = data.Split('\t');

        var index = 0;
        _currentSeason = new TrophyCardSeason();
        _currentSeason._seasonNumber = int.Parse(parts[index++]);

        var trophyNumbers = parts[index++].Split(',');
        _currentSeason._requiredTrophies = new List<int>();

        for (int i = 0, count = trophyNumbers.Length; i < count; i++)
        {
            _currentSeason._requiredTrophies.Add(int.Parse(trophyNumbers[i]));
        }

        _currentSeason._completionReward = double.Parse(parts[index++]);
        _currentSeason._showDate = bool.Parse(parts[index++]);
        _currentSeason._endTime = DateTime.Parse(parts[index]);
    }

    static void ParseLevelCardGrantConfig(string data)
    {
        _levelGrantConfig = new LevelCardGrantConfig();

        // One tab-separated line of six fields in fixed order: tutorial level, tutorial card
        // count, tutorial table, level digit, level-up card count, level-up table.
        var parts = data.Split('\t');

        var index = 0;

        _levelGrantConfig._tutorialLevel = int.Parse(parts[index++]);
        _levelGrantConfig._tutorialCards = int.Parse(parts[index++]);
        _levelGrantConfig._tutorialDropTable = parts[index++];
        _levelGrantConfig._levelMod = int.Parse(parts[index++]);
        _levelGrantConfig._levelUpCardTotal = int.Parse(parts[index++]);
        _levelGrantConfig._levelUpDropTable = parts[index++];
    }

    static void ParseSpinCardGrantConfig(string data)
    {
        _spinCardGrantConfigsPerBet = new Dictionary<double, SpinCardDropConfig>();

        // Each match is one bet's config: bet amount, normal chance, extra chance, normal count,
        // extra count, table name. The bet pattern takes whole digits only, and a repeated amount
        // throws on Add.
        foreach (Match spinCardDrop in Regex.Matches(data, @"(\d+)\t([-+]?[0-9]*\.?[0-9]+)\t([-+]?[0-9]*\.?[0-9]+)\t(\d+)\t(\d+)\t(\w+)"))
        {
            var newConfig = new SpinCardDropConfig();

            var index = 1;

            var betAmount = double.Parse(spinCardDrop.Groups[index++].Value);
            newConfig._spinCardChance = float.Parse(spinCardDrop.Groups[index++].Value, CultureInfo.InvariantCulture);
            newConfig._extraSpinCardChance = float.Parse(spinCardDrop.Groups[index++].Value, CultureInfo.InvariantCulture);
            newConfig._spinCardCount = int.Parse(spinCardDrop.Groups[index++].Value);
            newConfig._extraSpinCardCount = int.Parse(spinCardDrop.Groups[index++].Value);
            newConfig._spinCardsDropTable = spinCardDrop.Groups[index++].Value;

            _spinCardGrantConfigsPerBet.Add(betAmount, newConfig);
        }
    }

    /// <summary>
    /// Queues a background texture download only when the file is not already present; the success
    /// callback only logs and returns true.
    /// </summary>
    static void BackgroundDownloadSprite(string fileName)
    {
        if (!DownloadManager.instance.IsFileDownloaded(fileName))
        {
            var cb = new DownloadRequestCallbackGroup();
            cb._successCb = BackgroundDownloadSuccess;

            DownloadManager.instance.DownloadFile(fileName, DownloadRequestSource.CollectibleCards, cb, DownloadFlags.Texture | DownloadFlags.Background);
        }
    }

    static bool BackgroundDownloadSuccess(DownloadRequest request)
    {
        FC.Debug.Log("CardManagerModel.BackgroundDownloadSuccess: Finished downloading " + request._filename);

        return true;
    }

    /// <summary>
    /// Resets the per-grant trophy results, then checks each trophy not yet collected. A finished
    /// trophy is recorded, its cards are used up, its reward is credited and a tracking event is
    /// sent. The season is checked only when this pass finished a trophy and the season is not yet
    /// recorded.
    /// </summary>
    static void CheckForNewTrophies()
    {
        if (_lastTrophiesCompleted == null)
        {
            _lastTrophiesCompleted = new List<Trophy>();
        }
        else
        {
            _lastTrophiesCompleted.Clear();
        }

        _justCompletedSeason = false;

        // check individual trophies
        bool newTrophyCompleted = false;
        for (int i = 0, count = _trophies.Count; i < count; i++)
        {
            if (_data._collectedTrophies.Contains(_trophies[i]._number))
            {
                continue;
            }

            if (_trophies[i].IsComplete(_data._collectedCards))
            {
                // Recording comes first because using up the cards can drop counts to zero;
                // GetTrophyProgress then relies on the recorded set to report full progress.
                _data._collectedTrophies.Add(_trophies[i]._number);
                ConsumeCardsForTrophy(_trophies[i]);
                // Credited as a slot machine win; the ulong cast for tracking drops any fraction,
                // so a reward of 1500.75 is reported as 1500.
                Brain.instance._credits.AddCredits(_trophies[i]._completionReward, false, CreditBalanceModel.Giver.SlotMachineWin);
                _lastTrophiesCompleted.Add(_trophies[i]);
                newTrophyCompleted = true;
                TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.trophy_cards)
                {
                    action = "trophy_completed",
                    coin_source = (ulong)_trophies[i]._completionReward,
                    val = _trophies[i]._number,
                    txt_val = _trophies[i]._trophyName
                });
            }
        }

        // check season
        if (newTrophyCompleted
            && !_data._completedSeasons.Contains(_currentSeason._seasonNumber)
            && _currentSeason.IsSeasonComplete(_data._collectedTrophies))
        {
            _data._completedSeasons.Add(_currentSeason._seasonNumber);
            Brain.instance._credits.AddCredits(_currentSeason._completionReward, false, CreditBalanceModel.Giver.SlotMachineWin);
            _justCompletedSeason = true;
            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.trophy_cards)
            {
                action = "season_completed",
                coin_source = (ulong)_currentSeason._completionReward,
                val = _currentSeason._seasonNumber
            });
        }
    }

    public static bool HasDropTable(string dropTable)
    {
        return _dropTables != null && _dropTables.ContainsKey(dropTable);
    }

    /// <summary>
    /// Grants up to count distinct cards from the named bag, using the default table for null or
    /// empty names. Each drawn card adds one to its owned count and joins the grant list. After all
    /// draws, one tracking event is sent and trophies are checked.
    /// </summary>
    public static void GetRandomCards(int count, string dropTable = "default")
    {
        if (string.IsNullOrEmpty(dropTable))
        {
            dropTable = "default";
        }

        if (_lastCardGrant == null)
        {
            _lastCardGrant = new List<CollectableCard>();
        }
        else
        {
            _lastCardGrant.Clear();
        }

        WeightedItems<int> shuffleBag;

        // A missing bag is built on demand; if building fails, nothing is granted and the grant
        // list stays empty.
        if (!_shuffleBags.TryGetValue(dropTable, out shuffleBag))
        {
            shuffleBag = CreateDropTableShuffleBag(dropTable);

            if (shuffleBag == null)
            {
                FC.Debug.LogError("CardManagerModel.GetRandomCards: Something is wrong with drop table: " + dropTable + ", cannot get cards.");
                return;
            }
        }

        var pickedCards = new HashSet<int>();

        // A grant holds distinct cards, so it is at most as large as the bag.
        count = Mathf.Min(count, shuffleBag.Count);

        for (int i = 0; i < count; i++)
        {
            int cardNum;

            // Redraws until the card is one not yet picked in this grant.
            do
            {
                cardNum = shuffleBag.GetRandomItem();
            }
            while (pickedCards.Contains(cardNum));

            var key = cardNum.ToString();

            // New cards start at a count of 1, stored under the card number as a string, which is
            // the form trophy checks look up.
            if (_data._collectedCards.ContainsKey(key))
            {
                _data._collectedCards[key]++;
            }
            else
            {
                _data._collectedCards.Add(key, 1);
            }

            pickedCards.Add(cardNum);

            // The card object is found by using the card number as an index into _allCards.
            _lastCardGrant.Add(_allCards[cardNum]);
        }

        // val is the capped count: a request for 5 cards from a bag of 3 reports 3.
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.trophy_cards)
        {
            action = "got_cards",
            val = count
        });

        CheckForNewTrophies();
    }

    /// <summary>
    /// Empties the grant list and resets all three reason flags, so the three Got getters read
    /// false.
    /// </summary>
    public static void ClearLastCardGrant()
    {
        _lastCardGrant.Clear();
        _gotCardsFromLevelUp = false;
        _gotRandomSpinCards = false;
        _showTutorial = false;
    }

    public static HashSet<int> GetCompletedTrophies()
    {
        // Returns the persisted set itself, so any change made through it changes saved data.
        return _data._collectedTrophies;
    }

    public static bool IsTrophyCompleted(int trophyNumber)
    {
        return _data._collectedTrophies.Contains(trophyNumber);
    }

    /// <summary>
    /// A completed trophy's cards were consumed, so it counts all of them.
    /// </summary>
    public static int GetTrophyProgress(Trophy trophy)
    {
        if (IsTrophyCompleted(trophy._number))
        {
            return trophy._requiredCards.Count;
        }

        return trophy.GetTrophyProgress(_data._collectedCards);
    }

    /// <summary>
    /// Takes one of each listed card, so a card listed twice is taken twice. Counts are left at
    /// zero rather than removed, which is why ownership checks need a count above zero.
    /// </summary>
    public static void ConsumeCardsForTrophy(Trophy trophy)
    {
        for (int i = 0, count = trophy._requiredCards.Count; i < count; i++)
        {
            _data._collectedCards[trophy._requiredCards[i].ToString()]--;
        }
    }

    public static int GetCardCount(int cardNumber)
    {
        return GetCardCount(cardNumber.ToString());
    }

    public static int GetCardCount(string cardNumber)
    {
        // A card never collected gives 0.
        if (_data._collectedCards.ContainsKey(cardNumber))
        {
            return _data._collectedCards[cardNumber];
        }

        return 0;
    }

    public static double GetSeasonPrizeAmount()
    {
        return _currentSeason._completionReward;
    }

    public static bool ShowSeasonEndTimer()
    {
        return _currentSeason._showDate;
    }

    public static List<int> GetTrophiesForSeason()
    {
        return _currentSeason._requiredTrophies;
    }

    /// <summary>
    /// Whole days from now to the season's end; for example, 3 days and 5 hours before the end
    /// gives 3.
    /// </summary>
    public static int GetDaysRemainingInSeason()
    {
        // TimeSpan.Days truncates toward zero, so 5 hours past the end still gives 0, and values
        // turn negative only after a full day has passed.
        var endTime = _currentSeason._endTime - ServerTimeManager.instance.GetServerTimeUtcNow();
        return endTime.Days;
    }

    /// <summary>
    /// Grants the exact card numbers given. Unlike GetRandomCards, it allows repeats and skips drop
    /// tables and tracking, but it still checks trophies.
    /// </summary>
    public static void DebugGiveSpecificCard(List<int> cardNumbers)
    {
        if (_lastCardGrant == null)
        {
            _lastCardGrant = new List<CollectableCard>();
        }
        else
        {
            _lastCardGrant.Clear();
        }

        for (int i = 0, count = cardNumbers.Count; i < count; i++)
        {
            var key = cardNumbers[i].ToString();

            if (_data._collectedCards.ContainsKey(key))
            {
                _data._collectedCards[key]++;
            }
            else
            {
                _data._collectedCards.Add(key, 1);
            }

            _lastCardGrant.Add(_allCards[cardNumbers[i]]);
        }

        CheckForNewTrophies();
    }

    public static void DebugGiveAllCardsForTrophy(List<int> trophyNumbers)
    {
        var allRequired = new List<int>();

        for (int i = 0, count = trophyNumbers.Count; i < count; i++)
        {
            // Each value is used as an index into the list sorted by trophy number, not matched
            // against the trophy number itself.
            var trophy = _trophies[trophyNumbers[i]];
            allRequired.AddRange(trophy._requiredCards);
        }

        DebugGiveSpecificCard(allRequired);
    }

    /// <summary>
    /// Level-up grant settings, filled in the field order read by ParseLevelCardGrantConfig.
    /// </summary>
    public class LevelCardGrantConfig
    {
        public int _tutorialLevel;
        public int _tutorialCards;
        public string _tutorialDropTable;
        public int _levelMod;
        public int _levelUpCardTotal;
        public string _levelUpDropTable;
    }

    /// <summary>
    /// Per-bet spin settings: the two chances are cumulative thresholds on one roll, and each count
    /// goes with its own threshold.
    /// </summary>
    public class SpinCardDropConfig
    {
        public float _spinCardChance;
        public float _extraSpinCardChance;
        public int _spinCardCount;
        public int _extraSpinCardCount;
        public string _spinCardsDropTable;
    }
}
