/*
 * Debug panel that counts spins and coin sources and drives bankroll simulation runs. It registers
 * itself as the static instance, hooks board generation, spin start, end of spin sequence and
 * quest end, and refreshes its text after each. The text shows the BankrollStats output while a
 * stats object exists and its own totals otherwise. A mode button turns auto spin on and tracking
 * off for the Bankrupt and QuestComplete modes. A run completes when credits fall below the bet
 * or, in QuestComplete mode, when a quest completes; the stats object is then dropped.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using FC;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugGameplayTracker : MonoBehaviour
{
    public TextBoxProxy _outputText;
    public BankrollType _bankroll;
    public Image[] _buttonImages;

    public event Action OnRunComplete;

    public bool _showQuestFlow { get; private set; }
    public bool _bonus100 { get; private set; }
    public bool _detailedOutput { get; private set; }
    public bool _updateReels { get; private set; }

    public BankrollStats _bankrollStats { get; private set; }
    public BankrollConfig _bankrollConfig { get { return _bankrollStats._config; } }

    public static DebugGameplayTracker instance;

    public static bool StatsRun(bool ignoreBankroll = false)
    {
        // True only when an instance and stats exist and either the caller ignores the bankroll
        // flag or the stats mark a bankroll test.
        return instance != null && instance._bankrollStats != null && (ignoreBankroll || instance._bankrollStats._bankrollTest);
    }

    private void Awake()
    {
        // A second instance only logs an error and then takes over the static reference.
        if (instance != null)
        {
            FC.Debug.LogError("Multiple DebugGameplayTracker instances");
        }

        instance = this;

        AddSlotMachineCallbacks();
        AddQuestCallbacks();
        // Reset reads the current total credits and creates stats the first time, so the credit
        // balance must exist at this point.
        Reset();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();

        if (_slotMachine != null)
        {
            _slotMachine._model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;
            _slotMachine.OnSpinStart -= OnSpinStart;
            _slotMachine.OnEndOfSpinSequenceDone -= OnEndOfSpinSequenceDone;
        }

        if (QuestManager.instance != null)
        {
            QuestManager.instance.OnQuestEnd -= OnQuestEnd;
        }
    }

    private SlotMachine _slotMachine;
    private SlotMachineModel _model;

    private void AddSlotMachineCallbacks()
    {
        _slotMachine = SlotMachine.instance;
        _model = _slotMachine._model;

        _slotMachine._model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
        _slotMachine.OnSpinStart += OnSpinStart;
        _slotMachine.OnEndOfSpinSequenceDone += OnEndOfSpinSequenceDone;
    }

    private void AddQuestCallbacks()
    {
        QuestManager.instance.OnQuestEnd += OnQuestEnd;
    }

    public void Reset()
    {
        _paidSpinCount = _freeSpinCount = 0;
        _coinsWon = _questRewards = _bonusWinnings = 0;
        // Both extremes start at the current balance so the Min and Max updates track from here.
        ObscuredDouble credits = CreditBalance.instanceTotalCredits._actualCredits;
        _highestBankBalance = credits;
        _lowestBankBalance = credits;

        // After CompleteRun has dropped the stats, the next Reset creates a fresh stats object
        // with its callbacks.
        if (_bankrollStats == null)
        {
            _bankrollStats = new BankrollStats(null, 0, false);
            _bankrollStats.AddCallbacks();
        }

        UpdateText();
    }

    public void ResetCoinBalance()
    {
        ResetCoinBalance(GameSettings.instance.startCoins);
    }

    public void ResetCoinBalance(double coins)
    {
        // The delta moves the balance to the target, e.g. a target of 1000 with 1500 saved coins
        // gives -500, applied to both credit holders.
        double delta = coins - DataPersister.instance._data.numCoins;
        Brain.instance._credits.AddCredits(delta, false, CreditBalanceModel.Giver.SlotMachineWin, 0, false);
        CreditBalance.instanceTotalCredits.AddCredits(
            delta,
            true,
            false,
            CreditBalanceModel.Giver.SlotMachineWin,
            string.Empty,
            0,
            0,
            false,
            false
        );
    }

    public void ButtonPressed(int arg)
    {
        if (!UiManager.instance.InSlotMachine)
        {
            return;
        }

        foreach (Image image in _buttonImages)
        {
            image.color = Color.white;
        }

        // arg indexes both the button images and BankrollType, so there must be one image per mode
        // in enum order.
        _buttonImages[arg].color = Color.green;

        _bankroll = (BankrollType)arg;

        // The On mode leaves auto spin off and tracking on; only the unattended modes spin by
        // themselves.
        bool autoSpin = _bankroll == BankrollType.QuestComplete || _bankroll == BankrollType.Bankrupt;

        SlotMachine.instance.SetAutoSpin(autoSpin);
        TrackingEngine.isEnabled = !autoSpin;
    }

    public void QuestFlowButton(TextBoxProxy tbp)
    {
        _showQuestFlow = !_showQuestFlow;
        tbp.text = "Q: " + (_showQuestFlow ? "On" : "Off");
    }

    public void Bonus100Button(TextBoxProxy tbp)
    {
        _bonus100 = !_bonus100;
        tbp.text = "B100: " + (_bonus100 ? "On" : "Off");
    }

    public void UpdateReelsButton(TextBoxProxy tbp)
    {
        _updateReels = !_updateReels;
        tbp.text = "Reels: " + (_updateReels ? "On" : "Off");
    }

    public void DetailedOutputButton(TextBoxProxy tbp)
    {
        _detailedOutput = !_detailedOutput;
        tbp.text = "Hits: " + (_detailedOutput ? "On" : "Off");
    }

    public void Close()
    {
        // Switching to Off first turns auto spin off and tracking back on before the panel goes
        // away.
        ButtonPressed(0);
        Destroy(gameObject);
    }

    public static bool ShowQuestFlow()
    {
        return instance != null && instance._showQuestFlow;
    }

    private void OnBeforeFinalBoardGeneration()
    {
        // Set before each final board, so any mode but Off makes AutoSpinFlow skip its delays.
        SlotMachine.instance._gameplaySimulator = _bankroll != BankrollType.Off;
    }

    private void OnSpinStart()
    {
        // Spin types other than paid, free and special are not counted.
        if (_model._spinType == SlotMachineModel.SpinType.Paid)
        {
            _paidSpinCount++;
        }
        else if (_model._spinType == SlotMachineModel.SpinType.FreeSpin
            || _model._spinType == SlotMachineModel.SpinType.Special)
        {
            _freeSpinCount++;
        }

        CheckHighestAndLowestBankBalance(CreditBalance.instanceTotalCredits._actualCredits);

        UpdateText();
    }

    private void OnEndOfSpinSequenceDone()
    {
        _coinsWon += _model._currentSpinResultSummary._totalPayout + _slotMachine._bonusGameWinnings;

        CheckHighestAndLowestBankBalance(CreditBalance.instanceTotalCredits._actualCredits);

        UpdateText();

        // Runs in every mode: e.g. credits of 40 against a bet of 50 end the run.
        if (Brain.instance._credits._view._actualCredits < SlotMachine.instance._model._currentBetAmount)
        {
            CompleteRun();
        }
    }

    public void CompleteRun()
    {
        ButtonPressed(0);

        if (OnRunComplete != null)
        {
            OnRunComplete();
        }

        // With the stats gone, UpdateText falls back to the plain totals until Reset creates new
        // stats.
        _bankrollStats = null;
    }

    private void OnQuestEnd(Quest quest)
    {
        // Quests of type None and incomplete quests add nothing.
        if (quest._type != Quest.Type.None && quest.IsComplete())
        {
            _questRewards += quest.GetCoinWinnings();

            if (_bankrollStats != null)
            {
                _bankrollStats.AddQuestWinnings(quest.GetCoinWinnings());
            }

            CheckHighestAndLowestBankBalance(CreditBalance.instanceTotalCredits._actualCredits);

            UpdateText();

            if (_bankroll == BankrollType.QuestComplete)
            {
                ButtonPressed(0);
                CompleteRun();
            }
        }
    }

    public void AddBonusGameWin(double winnings)
    {
        _bonusWinnings += winnings;

        if (_bankrollStats != null)
        {
            _bankrollStats.AddBonusWinnings(winnings);
        }
    }

    private void UpdateText()
    {
        if (_bankrollStats != null)
        {
            _outputText.text = _bankrollStats.GetGameOutput();
        }
        else
        {
            string text = string.Format("Paid Spins: {0}", _paidSpinCount);
            text += string.Format("\nFree or Special Spins: {0}", _freeSpinCount);
            text += string.Format("\nCoins Won: {0:N0}", _coinsWon);
            text += string.Format("\nCoins From Bonus: {0:N0}", _bonusWinnings);
            text += string.Format("\nCoins From Quests: {0:N0}", _questRewards);
            text += string.Format("\nHighest Bank Balance: {0:N0}", _highestBankBalance);
            text += string.Format("\nLowest Bank Balance: {0:N0}", _lowestBankBalance);

            _outputText.text = text;
        }
    }

    private void CheckHighestAndLowestBankBalance(double newBalance)
    {
        // E.g. extremes of 800 and 1200 with a new balance of 700 become 700 and 1200.
        _highestBankBalance = Math.Max(_highestBankBalance, newBalance);
        _lowestBankBalance = Math.Min(_lowestBankBalance, newBalance);

        if (_bankrollStats != null)
        {
            _bankrollStats.UpdateBalanceRange(_lowestBankBalance, _highestBankBalance);
        }
    }

    private int _paidSpinCount;
    private int _freeSpinCount;
    private double _coinsWon;
    private double _questRewards;
    private double _bonusWinnings;

    private double _highestBankBalance;
    private double _lowestBankBalance;

    /// <summary>
    /// Values match the button indices used by ButtonPressed, with Off at 0.
    /// </summary>
    public enum BankrollType
    {
        Off,
        On,
        Bankrupt,
        QuestComplete,
    }
}
