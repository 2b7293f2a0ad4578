/*
 * Represents one quest read from a tab-separated row. Each quest has three star tiers (0 Silver, 1
 * Gold, 2 Diamond), and each tier has its own target quantity, minimum bet and coin reward.
 * _starIndex picks the active tier, and _quantity, the rewards and the bet checks all follow it.
 * Progress is kept as an absolute count in _progress. SetProgress writes it to one of three
 * stores: DailyChallengeManager for daily challenges, a percent per theme-level key in scatter
 * flow, or one shared current percent otherwise. DeserializeProgress reads it back and turns
 * stored percents into counts with the current tier's quantity, so changing the tier rescales
 * progress. The remaining methods build UI text from the type, tier and progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Quest {
    private const string WILD_DUEL_THEME = "Shinobi";
    private const string HERO_RESPIN_THEME = "SMB1";
    public enum Type {
        None,
        SpinX,
        FreeSpinX,
        BonusGameX,
        CollectSymbolX,
        BigWinX,
        WinSymbolX,
        WinX,
        MaxBet,
        Event,
        BetX,
        WinTimes,
        FreeMaxBet,
        BreakTheIce,
        BreakTheChains,
        WinXFreeSpins,
        WinXBonusGame,
        CompleteOthers,
        FreeSpinXTriggers,
        PinataX,
    };

    public enum Event {
        None,
        AnimalZap,
        RespinX
    }

    public double _quantity { get { return __quantity[_starIndex]; } }
    public Type _type { get; private set; }
    public Event _event { get; private set; }
    public int _level { get; private set; }
    public string _themeId { get; private set; }
    public double[] _starBets { get; private set; }
    public double[] _rewards { get; private set; }
    public string _displayName { get; private set; }
    public int _numChests { get; private set; }
    public bool _dailyChallenge { get; private set; }
    public double _progress { get; private set; }
    public int _starIndex { get; private set; }
    public double _coinsWonDuringQuest { get; private set; }

    /// <summary>
    /// Holds the fourth column as text. For Event quests it is read as the event name, and
    /// GetSymbolValue reads it as a symbol name.
    /// </summary>
    object _extraData;
    double[] __quantity;

    /// <summary>
    /// Each access makes a new instance with _type None and no tier arrays; ToStringNewLine handles
    /// None on its own.
    /// </summary>
    public static Quest Empty {
        get {
            return new Quest();
        }
    }

    /// <summary>
    /// The row layout is: theme, level, type name, extra data, display name, three quantities,
    /// three star bets, three rewards, one skipped column and the chest count, 16 columns in all. A
    /// blank first column returns null without logging. A missing column or a bad number or enum
    /// name is logged and also returns null.
    /// </summary>
    public static Quest ParseQuest(string questData, bool dailyChallenge = false) {
        string[] data = questData.Split('\t');
        try {
            int dataIndex = 0;
            if (data[0].Trim().IsEmpty()) {
                return null;
            }

            Quest quest = new Quest {
                _themeId = data[dataIndex++],
                _level = int.Parse(data[dataIndex++]),
                _type = (Type)Enum.Parse(typeof(Type), data[dataIndex++]),
                _extraData = data[dataIndex++],
                _displayName = data[dataIndex++],
                __quantity = new double[3],
                _starBets = new double[3],
                _rewards = new double[3],
                _dailyChallenge = dailyChallenge,
            };
            // These three loops fill quantities, bets and rewards from columns 5-7, 8-10 and
            // 11-13, in tier order.
            for (int i = 0; i < 3; i++) {
                quest.__quantity[i] = double.Parse(data[dataIndex++]);
            }
            for (int i = 0; i < 3; i++) {
                quest._starBets[i] = double.Parse(data[dataIndex++]);
            }
            for (int i = 0; i < 3; i++) {
                quest._rewards[i] = double.Parse(data[dataIndex++]);
            }
            // Column 14 is stepped over and never read; the chest count is taken from column 15.
            dataIndex++;
            quest._numChests = int.Parse(data[dataIndex++]);

            if(quest._type == Type.Event) {
                // Underscores are removed before the enum parse, so "Respin_X" becomes RespinX and
                // "Animal_Zap" becomes AnimalZap. An unknown name throws and ends in the catch
                // below, which returns null.
                quest._event = (Event)Enum.Parse(typeof(Event), ((string)quest._extraData).Replace("_", string.Empty));
            }

            if (quest._type == Type.WinXBonusGame && quest._themeId == WILD_DUEL_THEME) {
                //overwrite old wild duel quest's bonus name to be "wild duel"
                quest._displayName = "Wild Duel";
            }

            // As with the Wild Duel override above, this theme's free-spins quests get a fixed
            // display name whatever the row says.
            if (quest._type == Type.WinXFreeSpins && quest._themeId == HERO_RESPIN_THEME) {
                quest._displayName = "Hero Respins";
            }

            // Only daily challenges load saved progress while being parsed; other quests load it
            // when SetStarIndex is called without reset.
            if (quest._dailyChallenge) {
                quest.DeserializeProgress();
            }
            return quest;
        } catch (Exception e) {
            ZENLANIX.Debug.LogError("Quest: error parsing: " + e.Message + "\ndata: " + questData);
            return null;
        }
    }

    ///You probably don't want to do this anymore, use this for debugging please...
    public static Quest MakeDebugQuest(int level) {
        // Builds a fixed FreeMaxBet quest with 30 per tier and 24,000 for each tier's bet and
        // reward. It is not a daily challenge and loads no progress.
        Quest quest = new Quest {
            _themeId = "SMB1",
            _level = level,
            _type = Type.FreeMaxBet,
            _extraData = string.Empty,
            _displayName = string.Empty,
            __quantity = new double[3],
            _starBets = new double[3],
            _rewards = new double[3],
        };
        for (int i = 0; i < 3; i++) {
            quest.__quantity[i] = 30;
        }
        for (int i = 0; i < 3; i++) {
            quest._starBets[i] = 24000;
        }
        for (int i = 0; i < 3; i++) {
            quest._rewards[i] = 24000;
        }
        return quest;
    }

    /// <summary>
    /// Zero is saved through SetProgress, so the stored value is cleared as well as the field.
    /// </summary>
    public void Reset() {
        SetProgress(0);
    }

    /// <summary>
    /// Returns the reward for the current tier only; changing the tier with SetStarIndex changes
    /// this value.
    /// </summary>
    public double GetCoinWinnings() {
        return _rewards[_starIndex];
    }
    public double GetGemWinnings() {
        return GetChestInfo()._gemReward;
    }

    /// <summary>
    /// This total is kept only in memory; SerializeProgress does not save it.
    /// </summary>
    public void AddWinningsDuringQuest(double amount) {
        _coinsWonDuringQuest += amount;
    }

    /// <summary>
    /// Daily challenges save the absolute count. The other two stores save GetProgressPercent,
    /// which is truncated to four decimals and capped at 1, so progress beyond the target is lost
    /// on reload.
    /// </summary>
    void SerializeProgress() {
        if (_dailyChallenge) {
            DailyChallengeManager.SetChallengeProgress(_type, _progress);
        }
        else if (QuestManager.instance._scatterFlow) {
            Dictionary<string, ObscuredDouble> questProgress = DataPersister.instance._data.questProgress;
            string key = GetProgressKey();
            // The key is the theme and level, such as "SMB1-3", so each quest level keeps its own
            // percent.
            questProgress[key] = GetProgressPercent(false);
        } else {
            DataPersister.instance._data.currentQuestPercent = GetProgressPercent(false);
        }
    }

    /// <summary>
    /// Reverses SerializeProgress. A stored percent is multiplied by the current tier's quantity,
    /// so 0.5 with a quantity of 30 loads as 15.
    /// </summary>
    void DeserializeProgress() {
        if (_dailyChallenge) {
            _progress = DailyChallengeManager.GetChallengeProgress(_type);
        }
        else if (QuestManager.instance._scatterFlow) {
            Dictionary<string, ObscuredDouble> questProgress = DataPersister.instance._data.questProgress;
            string key = GetProgressKey();
            // A new quest gets a zero entry first, so the lookup below cannot miss and its
            // progress starts at 0.
            if (!questProgress.ContainsKey(key)) {
                questProgress.Add(key, 0);
            }
            _progress = questProgress[key] * _quantity;
        } else {
            ObscuredDouble percent = DataPersister.instance._data.currentQuestPercent;
            _progress = percent * _quantity;
        }
    }

    public string GetProgressKey() {
        return _themeId + "-" + _level;
    }

    public void DebugDeserializeProgress(double percent) {
        // Floors the scaled count and saves nothing: 0.55 * 30 = 16.5 becomes 16.
        _progress = Math.Floor(percent * _quantity);
    }

    /// <summary>
    /// Every change of progress passes through here, so the saved value stays in step with
    /// _progress.
    /// </summary>
    void SetProgress(double progress) {
        _progress = progress;
        SerializeProgress();
    }

    public void AddProgress(double progress, double bet, bool includeBonus = true) {
        // Progress is dropped entirely when the bet is below the current tier's minimum. If
        // includeBonus is true it is scaled by the bonus percent, so 1 with a bonus of 1.5 adds
        // 1.5. Whether that bonus applies is decided here by includeBonus alone.
        if (IsValidBet(bet)) {
            progress *= includeBonus ? QuestManager.instance.GetBonusPercent() : 1;
            SetProgress(_progress + progress);
        }
    }

    /// <summary>
    /// Progress with no bet to check, as daily challenges count it.
    /// </summary>
    public void AddProgress(double progress) {
        // Adds progress without the bet check or the bonus scaling.
        SetProgress(_progress + progress);
    }

    /// <summary>
    /// Returns how far progress exceeds the target, or 0 when it does not: 35 of 30 gives 5, and 20
    /// of 30 gives 0.
    /// </summary>
    public double GetProgressOverflow() {
        double progOverflow = _progress - _quantity;
        return progOverflow > 0 ? progOverflow : 0;
    }

    /// <summary>
    /// With reset, progress is zeroed and saved. Without it, progress is reloaded and scaled by the
    /// new tier's quantity, so a stored 0.5 becomes 25 when the new quantity is 50.
    /// </summary>
    public void SetStarIndex(int index, bool reset = false) {
        _starIndex = index;

        if (reset) {
            Reset();
        } else {
            DeserializeProgress();
        }
    }

    /// <summary>
    /// The bonus never applies in scatter flow, and never to the max-bet, free-max-bet or coin-win
    /// types listed here.
    /// </summary>
    public bool ShouldApplyBonusPercent() {
        return !QuestManager.instance._scatterFlow && _type != Type.MaxBet && _type != Type.FreeMaxBet &&
               _type != Type.WinX && _type != Type.WinXBonusGame && _type != Type.WinXFreeSpins;
    }

    /// <summary>
    /// A bet equal to the tier minimum passes. If there are no bet tiers, or the index lies past
    /// them, every bet fails.
    /// </summary>
    public bool IsValidBet(double bet) {
        if (_starBets != null && _starIndex < _starBets.Length) {
            return bet >= _starBets[_starIndex];
        }
        return false;
    }

    public string GetDifficultyText() {
        return GetDifficultyText(_starIndex);
    }

    /// <summary>
    /// Maps tiers 0-2 to chest names and any other index to an empty string. GetChestIndex below is
    /// the reverse and returns -1 for an unknown name.
    /// </summary>
    public static string GetDifficultyText(int levelIndex) {
        switch (levelIndex) {
            case 0:
                return "Silver";
            case 1:
                return "Gold";
            case 2:
                return "Diamond";
        }
        return string.Empty;
    }

    public static int GetChestIndex(string chestName) {
        switch (chestName) {
            case "Silver":
                return 0;
            case "Gold":
                return 1;
            case "Diamond":
                return 2;
        }
        return -1;
    }

    public QuestChestInfo GetChestInfo() {
        return QuestManager.instance.GetChestInfo(_starIndex);
    }

    /// <summary>
    /// The ratio is truncated to four decimals, so 2 of 3 gives 6666 / 10000 = 0.6666. The check
    /// below makes sure an unfinished quest never reads as 1, so completion needs progress at or
    /// above the target.
    /// </summary>
    public double GetProgressPercent(bool forProgressBar = false) {
        double progress = (int)((_progress / _quantity) * 10000);
        progress /= 10000;
        if (_progress < _quantity && progress >= 1) {
            progress = .9999;
        }

        // The FreeMaxBet bar shows the share that remains: 0.25 done gives 0.75, floored at 0. All
        // other cases are capped at 1.
        if(forProgressBar && _type == Type.FreeMaxBet) {
            return Math.Max(0, 1 - progress);
        }
        return Math.Min(1, progress);
    }

    public string GetTitleText() {
        // The symbol and event titles include the parsed display name. WinX free-spin and bonus
        // titles fall back to generic names when the display name is empty.
        switch (_type) {
            case Type.SpinX:
                return "Spin to Complete!";
            case Type.MaxBet:
                return "Bet Max to Complete!";
            case Type.FreeSpinX:
                return "Free Spin to Complete!";
            case Type.BonusGameX:
                return "Play Bonus Games to Complete!";
            case Type.CollectSymbolX:
                return string.Format("Collect {0} to Complete!", _displayName);
            case Type.WinSymbolX:
                return string.Format("Collect Winning {0} to Complete!", _displayName);
            case Type.BigWinX:
                return "Win Big to Complete!";
            case Type.WinX:
                return "Win Coins to Complete!";
            case Type.Event:
                return string.Format("Trigger {0} to Complete!", _displayName);
            case Type.BetX:
                return "Bet Coins to Complete!";
            case Type.WinTimes:
                return "Win to Complete!";
            case Type.FreeMaxBet:
                return "Max Bet for Free to Complete!";
            case Type.WinXFreeSpins:
                string freeSpinsName = _displayName.IsNotEmpty() ? _displayName : "Free Spins";
                return string.Format("Win Coins in {0} To Complete!", freeSpinsName);
            case Type.WinXBonusGame:
                string bonusGamesName = _displayName.IsNotEmpty() ? _displayName : "Bonus Games";
                return string.Format("Win Coins in {0} To Complete!", bonusGamesName);
        }
        return "invalid quest type";
    }

    public string GetInstructionTextSimple() {
        return GetInstructionTextSimple(_starIndex);
    }

    /// <summary>
    /// Uses the chosen tier's quantity directly, with no bet-bonus adjustment from GetQuantity.
    /// </summary>
    public string GetInstructionTextSimple(int starIndex) {
        double quantity = __quantity[starIndex];
        return GetInstructionTextSimpleForQuantity(quantity);
    }

    public string GetInstructionTextSimpleForQuantity(double quantity) {
        string txt;
        switch (_type) {
            case Type.SpinX:
                txt = string.Format("Spins: {0:N0}", quantity);
                break;
            case Type.MaxBet:
                txt = string.Format("Max Bets: {0:N0}", quantity);
                break;
            case Type.FreeSpinX:
                txt = string.Format("Free Spins: {0:N0}", quantity);
                break;
            case Type.BonusGameX:
                txt = string.Format("Bonus games: {0:N0}", quantity);
                break;
            case Type.CollectSymbolX:
                // The symbol types return only the count, " x30", with a leading space.
                txt = string.Format(" x{0:N0}", quantity);
                break;
            case Type.WinSymbolX:
                txt = string.Format(" x{0:N0}", quantity);
                break;
            case Type.BigWinX:
                txt = string.Format("Big Wins: {0:N0}", quantity);
                break;
            case Type.WinX:
                // WinX shows the amount in short number notation; most other types here use N0
                // grouping.
                txt = string.Format("Win: {0}", HelperMethods.ConvertToShortNumberNotation(quantity));
                break;
            case Type.Event:
                // Format index {1} comes before {0}, so the count is printed ahead of the name.
                txt = string.Format("Trigger: {1:N0} {0}", _displayName, quantity);
                break;
            case Type.BetX:
                txt = string.Format("Bet: {0:N0}", quantity);
                break;
            case Type.WinTimes:
                txt = string.Format("Wins: {0}", quantity);
                break;
            case Type.FreeMaxBet:
                txt = string.Format("Free Max Bet for {0} seconds", quantity);
                break;
            case Type.WinXFreeSpins:
                string freeSpinsName = _displayName.IsNotEmpty() ? _displayName : "Free Spins";
                txt = string.Format("{0} coins in {1}", quantity, freeSpinsName);
                break;
            case Type.WinXBonusGame:
                string bonusGamesName = _displayName.IsNotEmpty() ? _displayName : "Bonus Games";
                txt = string.Format("{0} coins in {1}", quantity, bonusGamesName);
                break;
            default:
                txt = "invalid quest type";
                break;
        }
        return txt;
    }

    public string GetInstructionsText(bool skipBetCheck = false) {
        // skipBetCheck uses the raw tier quantity. Otherwise GetQuantity is used, which can change
        // the target by the current bet's bonus.
        return GetInstructionsText(skipBetCheck ? _quantity : GetQuantity());
    }

    public string GetInstructionsText(double quantity) {
        string txt;
        switch (_type) {
            case Type.SpinX:
                txt = string.Format("Spin {0:N0} times", quantity);
                break;
            case Type.MaxBet:
                txt = string.Format("Max bet {0:N0} times", quantity);
                break;
            case Type.FreeSpinX:
                txt = string.Format("Free spin {0:N0} times", quantity);
                break;
            case Type.BonusGameX:
                txt = string.Format("Play {0:N0} Bonus games", quantity);
                break;
            case Type.CollectSymbolX:
                txt = string.Format("Collect {1:N0} {0}", _displayName, quantity);
                break;
            case Type.WinSymbolX:
                txt = string.Format("Collect {1:N0} winning {0}", _displayName, quantity);
                break;
            case Type.BigWinX:
                txt = string.Format("Get {0:N0} big wins", quantity);
                break;
            case Type.WinX:
                txt = string.Format("Win {0} coins", HelperMethods.ConvertToShortNumberNotation(quantity));
                break;
            case Type.Event:
                txt = string.Format("Trigger {1:N0} {0}", _displayName, quantity);
                break;
            case Type.BetX:
                // BetX ignores the quantity and shows the progress percent with two decimals, so
                // 0.4567 becomes about 45.67%; the spacing depends on the culture.
                txt = string.Format("{0:P2}", GetProgressPercent());
                break;
            case Type.WinTimes:
                txt = string.Format("Win {0} times", quantity);
                break;
            case Type.FreeMaxBet:
                txt = string.Format("Free Max Bet for {0} seconds", quantity);
                break;
            case Type.WinXFreeSpins:
                string freeSpinsName = _displayName.IsNotEmpty() ? _displayName : "Free Spins";
                txt = string.Format("Win {0} coins in {1}", HelperMethods.ConvertToShortNumberNotation(quantity), freeSpinsName);
                break;
            case Type.WinXBonusGame:
                string bonusGamesName = _displayName.IsNotEmpty() ? _displayName : "Bonus Games";
                txt = string.Format("Win {0} coins in {1}", HelperMethods.ConvertToShortNumberNotation(quantity), bonusGamesName);
                break;
            default:
                txt = "invalid quest type";
                break;
        }
        // A count of 1 drops the trailing "s", so "Spin 1 times" becomes "Spin 1 time". Only a
        // final "s" is removed, so "Play 1 Bonus games" becomes "Play 1 Bonus game".
        if (quantity == 1 && txt.EndsWith("s")) {
            txt = txt.Remove(txt.Length - 1);
        }
        return txt;
    }

    public string GetLobbyCardText() {
        switch (_type) {
            case Type.SpinX:
                return "Spin";
            case Type.MaxBet:
                return "Max Bet";
            case Type.FreeSpinX:
                return "Free Spin";
            case Type.BonusGameX:
                return "Bonus Games";
            case Type.CollectSymbolX:
                return "Collect Symbols";
            case Type.WinSymbolX:
                return "Win Symbols";
            case Type.BigWinX:
                return "Big Win";
            case Type.WinX:
                return "Win Coins";
            case Type.Event:
                // Event quests are labelled by the event parsed in ParseQuest, not by the display
                // name.
                switch (_event) {
                    case Event.AnimalZap:
                        return "Zap Animals";
                    case Event.RespinX:
                        return "Respin";
                    default:
                        return "Invalid event type";
                }
            case Type.BetX:
                return "Bet Coins";
            case Type.WinTimes:
                return "Get Wins";
            case Type.FreeMaxBet:
                return "Free Max Bet";
            case Type.BreakTheChains:
                return "Break the Chains";
            case Type.BreakTheIce:
                return "Break the Ice";
            case Type.WinXFreeSpins:
                if (_displayName.IsNotEmpty()) {
                    return "Win in " + _displayName;
                } else {
                    return "Win in Free Spins";
                }
            case Type.WinXBonusGame:
                if (_displayName.IsNotEmpty()) {
                    return "Win in " + _displayName;
                } else {
                    return "Win in Bonus Games";
                }
            default:
                return "invalid quest type";
        }
    }

    public string GetProgressText() {
        return GetProgressText(GetQuantity());
    }

    public string GetProgressText(double quantity) {
        if (_type == Type.FreeMaxBet) {
            // Time left is the tier quantity minus progress, ignoring the quantity passed in, as
            // minutes and seconds: 90 gives 1:30.
            return string.Format("Free Max Bet Seconds Left: {0}", TimeSpan.FromSeconds(Math.Round(_quantity - _progress)).ToString(@"m\:ss"));
        }
        string txt = GetInstructionsText(quantity);
        // Appends the truncated percent, so 0.4567 adds " (45.67%)".
        txt += string.Format(" ({0:N2}%)", (GetProgressPercent() * 100));
        return txt;
    }

    public double GetQuantity() {
        // The raw tier quantity is returned for daily challenges, when _round5Ian is off, and for
        // types where ShouldApplyBonusPercent is false.
        if (_dailyChallenge || !QuestManager.instance._round5Ian || !ShouldApplyBonusPercent()) {
            return _quantity;
        }
        int minBetIndex = SlotMachine.instance._model.GetBetIndexForAmount(GetMinBet());
        int currBetIndex = SlotMachine.instance._model._currentBetAmountIndex;
        float percent = QuestManager.instance.GetBonusProgressLevel().GetBonusPercent(minBetIndex, currBetIndex);
        // The target is divided by the bonus percent for the gap between the tier's minimum bet
        // index and the current bet index, then rounded up. With 30 and 1.5 it is 20; with 30 and
        // 0.8 it is 37.5, which becomes 38.
        return Math.Ceiling(_quantity / percent);
    }

    public string GetDebugText() {
        return string.Format("({0:N0}/{1:N0})", _progress, _quantity);
    }

    public double GetMinBet() {
        // Logs and returns 0 when the tier index has no bet.
        if (_starBets != null && _starIndex < _starBets.Length) {
            return _starBets[_starIndex];
        }
        ZENLANIX.Debug.LogError("Check bet indices here.");
        return 0;
    }

    public double GetBetAmount() {
        return GetBetAmount(_starIndex);
    }
    public double GetBetAmount(int index) {
        // Returns -1 for an index outside the tiers or when there are no bets, unlike GetMinBet,
        // which returns 0.
        if (_starBets != null && index >= 0 && index < _starBets.Length) {
            return _starBets[index];
        }
        return -1;
    }

    public SymbolValue GetSymbolValue() {
        SymbolValue symbolValue = SymbolValue.None;
        try {
            // If the extra data does not parse as a symbol name, the exception is swallowed and
            // None is returned.
            symbolValue = (SymbolValue)Enum.Parse(typeof(SymbolValue), _extraData.ToString());
        } catch (Exception) { }
        return symbolValue;
    }

    public Sprite GetSymbolSprite() {
        SymbolValue symbolValue = GetSymbolValue();
        if (symbolValue != SymbolValue.None) {
            foreach (Symbol symbol in SlotMachine.instance._themeConfig.GetSymbols()) {
                // Checks the theme's symbols in order and returns a sprite from the first match
                // that has one. An animated symbol uses its static animation sprite, and the
                // static sprite is used only when there is no animation. If no match has a sprite,
                // the result is null.
                if (symbol._value == symbolValue) {
                    if (symbol._symbolAnimation != null) {
                        if (symbol._symbolAnimation._staticAnimationSR != null) {
                            return symbol._symbolAnimation._staticAnimationSR.sprite;
                        }
                    } else if (symbol._symbolStatic != null) {
                        return symbol._symbolStatic._normalSprite;
                    }
                }
            }
        }
        return null;
    }

    public void DebugComplete() {
        // Sets progress to the full target and saves it, as if the quest had been played through.
        SetProgress(_quantity);
    }

    public void DebugAlmostComplete() {
        // Sets progress one below the target and saves it, so the next unit of progress completes
        // the quest.
        SetProgress(_quantity - 1);
    }

    public bool IsComplete() {
        // GetProgressPercent is capped at 1, so any progress at or beyond the target counts as
        // complete.
        return GetProgressPercent() >= 1;
    }

    public bool UpdateAtSpinStart() {
        // These types count their progress when a spin starts: spins, free spins, bets and respin
        // events.
        return _type == Type.SpinX || _type == Type.FreeSpinX || _type == Type.BetX
                   || (_type == Type.Event && _event == Event.RespinX);
    }

    public override string ToString() {
        // Each newline becomes a comma. The " " after each "\n" stays, so the fields read "a, b".
        return ToStringNewLine().Replace("\n", ",");
    }

    public string ToStringNewLine() {
        if (_type == Type.None) {
            return "quest type: None";
        }

        // The placeholders are not in argument order: {7}, the display name, is printed after the
        // type. Each tier array is printed in short number notation, joined with ", ".
        return string.Format(
            "_themeId: {0}\n " +
            "_level: {1}\n " +
            "_type: {2}\n " +
            "_displayName: {7}\n " +
            "_extraData: {3}\n " +
            "_numChests: {8}\n " +
            "_quantity: [{4}]\n " +
            "_betAmounts: [{5}]\n " +
            "_coinRewards: [{6}]",
            _themeId,
            _level,
            _type,
            _extraData,
            string.Join(", ", __quantity.Select(val => HelperMethods.ConvertToShortNumberNotation(val)).ToArray()),
            string.Join(", ", _starBets.Select(val => HelperMethods.ConvertToShortNumberNotation(val)).ToArray()),
            string.Join(", ", _rewards.Select(val => HelperMethods.ConvertToShortNumberNotation(val)).ToArray()),
            _displayName, // modified in ParseQuest
            _numChests);
    }
}
