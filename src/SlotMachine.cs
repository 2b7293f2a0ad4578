using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The slot machine: the singleton the rest of the game reaches for the machine's model, its
/// state and its spin events. The machine is loaded once at startup (the footprint's slotMachine
/// prefab) and stays loaded; the theme shown on it comes and goes.
/// </summary>
public class SlotMachine : MonoBehaviour
{
    public enum State
    {
        Idle,
        HandlingResults,
    }

    public static SlotMachine instance;

    // spin events
    public event Action OnSpinStart;
    public event Action OnSpinStarted;
    public event Action OnBeforeReelsStopped;
    public event Action OnReelsStopped;
    public event Action OnAfterSpinResultCalculation;
    public event Action OnEndOfSpinSequenceDone;
    public event Action OnResetForSpin;
    public event Action OnBeforeCreditsAssign;
    public event Action OnPayout;
    public event Action<double> OnEndFreeSpins;
    public event Action<MiniGameBase, TreasurePrize, bool> OnEndMinigame;
    public event Action<double> OnBetAmountChange;

    // machine events
    public event Action<SlotMachineThemeConfig> OnLoad;
    public event Action OnIntroComplete;
    public event Action OnBeforeDisable;
    public event Action<UiManagerSlotMachine> OnUnloadUi;

    /// <summary>
    /// Set by the quest manager while a quest runs; the end of a spin waits on it.
    /// </summary>
    public Func<IEnumerator> CheckQuestCompleteBlocking;
    public Action CheckQuestCompleteBankroll;

    public Transform _t;
    public SlotMachineModel _model;
    public SlotMachineThemeConfig _themeConfig;
    public string _themeId;
    public UiManagerSlotMachine _uiManagerSlotMachine;
    public BigWinText _bigWin;
    public SpinTracking _spinTracking;

    public bool _triedToSpin;
    public bool _isHandlingEndOfSpin;
    public bool _doneFreeSpinning;
    public bool _gameplaySimulator;
    public bool _simulatorSkipLogs;
    public bool _inBonusGame;
    public bool _inFreeSpinModeVfx;
    public bool _inFreeSpinModeOrWonFreeSpins;
    public float _freeSpinsBannerShowDelay;
    public double _bonusGameWinnings;

    State _state = State.Idle;

    public bool _isFreeSpinningOrWonFreeSpins
    {
        get { return _model._isFreeSpinningOrWonFreeSpins; }
    }

    /// <summary>
    /// True from the moment a spin starts until its results have been handled.
    /// </summary>
    public bool IsSpinningOrEndOfSpin
    {
        get { return _state != State.Idle || _isHandlingEndOfSpin; }
    }

    void Awake()
    {
        instance = this;
        _t = transform;

        _model = new SlotMachineModel();

        Brain brain = Brain.instance;
        brain._slotMachine = this;
        brain._slotMachineModel = _model;
        brain.CreatedSlotMachineModel(_model);

        FC.Debug.Log("SlotMachine: created");
    }

    public void ChangeState(State state)
    {
        throw new NotImplementedException();
    }

    public void EmitOnBeforeReelsStopped()
    {
        if (OnBeforeReelsStopped != null)
            OnBeforeReelsStopped();
    }

    public void EmitOnReelsStopped()
    {
        if (OnReelsStopped != null)
            OnReelsStopped();
    }

    public void EmitOnAfterSpinResultCalculation()
    {
        if (OnAfterSpinResultCalculation != null)
            OnAfterSpinResultCalculation();
    }

    public void SetLastSummaryAndLastWinSummary()
    {
        throw new NotImplementedException();
    }

    public T GetMechanicsView<T>() where T : Component
    {
        throw new NotImplementedException();
    }

    public bool IsSpecialSpinningOrWonSpecialSpins()
    {
        throw new NotImplementedException();
    }

    public void SpinReels(bool quickStop)
    {
        throw new NotImplementedException();
    }

    public void SetAutoSpin(bool autoSpin)
    {
        throw new NotImplementedException();
    }

    public void SetBetIndex(int index)
    {
        throw new NotImplementedException();
    }

    public void SetBetIndexByAmount(double amount)
    {
        throw new NotImplementedException();
    }

    public void ChangeBetIndex(int index, bool animate)
    {
        throw new NotImplementedException();
    }

    public void BetMax()
    {
        throw new NotImplementedException();
    }

    public void SetBetButtonsNormal()
    {
        throw new NotImplementedException();
    }

    public void OnPause()
    {
        throw new NotImplementedException();
    }

    public void SaveData()
    {
        throw new NotImplementedException();
    }
}
