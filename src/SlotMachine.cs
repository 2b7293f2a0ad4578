using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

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
        Spinning,
        HandlingResults,
        MinigGame,
    }

    /// <summary>
    /// A theme's machine is the prefab at this Resources path followed by its id in lower case.
    /// </summary>
    public const string THEME_RESOURCE_PREFIX = "theme-";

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
    public event Action<int> OnStartFreeSpins;
    public event Action<double> OnEndFreeSpins;
    public event Action<MiniGameBase, TreasurePrize, bool> OnEndMinigame;
    public event Action<double> OnBetAmountChange;
    public event Action OnBeforeShowPaylineResults;
    public event Action OnShowPaylineResults;

    /// <summary>
    /// Steps that hold the spin's end before and after the payline results show.
    /// </summary>
    public event Func<IEnumerator> OnBeforeShowPaylineResultsBlocking;
    public event Func<IEnumerator> OnAfterShowPaylineResultsBlocking;

    // machine events
    public event Action<SlotMachineThemeConfig> OnLoad;
    public event Action OnIntroComplete;
    public event Action OnBeforeDisable;
    public event Action<UiManagerSlotMachine> OnUnloadUi;

    /// <summary>
    /// Asked before a won bonus game starts and before its win accent plays; any false stops it.
    /// </summary>
    public event Func<bool> ShouldStartMinigame;
    public event Func<bool> ShouldPlayBonusGameWinAccent;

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

    /// <summary>
    /// The loaded theme goes under this; the reels under the reels holder.
    /// </summary>
    public Transform _themeRoot;
    public Transform _reelsHolder;

    public bool _triedToSpin;
    public bool _isHandlingEndOfSpin;
    public bool _doneFreeSpinning;
    public bool _gameplaySimulator;
    public bool _simulatorSkipLogs;
    public bool _inBonusGame;
    public bool _inFreeSpinModeVfx;
    public bool _inFreeSpinModeOrWonFreeSpins;
    public bool _isAutoSpinning;
    public bool _editReelMode;
    public float _freeSpinsBannerShowDelay;
    public double _bonusGameWinnings;

    /// <summary>
    /// Above 0 while something (a drag on the reels) keeps spins from starting.
    /// </summary>
    public int _spinLockout;

    public SpinResultSummary _lastSpinResultSummary;

    /// <summary>
    /// The running spin's payout, credited when its reels have landed.
    /// </summary>
    double _pendingPayout;

    public State _state = State.Idle;

    /// <summary>
    /// Seconds a win's payline animation lasts.
    /// </summary>
    public static float _paylineAnimTime
    {
        get { return PaylineController.instance._paylineShowTime; }
    }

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

    public bool _isSpinning
    {
        get { return _state == State.Spinning; }
    }

    void Awake()
    {
        instance = this;
        _t = transform;

        _model = new SlotMachineModel();
        // The big win banner is loaded before the machine.
        _bigWin = Core.Get<BigWinText>();

        Brain brain = Brain.instance;
        brain._slotMachine = this;
        brain._slotMachineModel = _model;
        brain._slotMachineSpinResolverModel = new SlotMachineSpinResolverModel();
        brain.CreatedSlotMachineModel(_model);

        // The free spins' intro and summary hold the spin's end once its payline results show.
        OnAfterShowPaylineResultsBlocking += ShowFreeSpinsStartScreen;
        OnAfterShowPaylineResultsBlocking += ShowFreeSpinsSummary;

        FC.Debug.Log("SlotMachine: created");
    }

    /// <summary>
    /// Loads the theme's machine: its model (strips, paytable, bets), its flow and reels, and the
    /// machine's buttons; the intro completes a frame later, once the flow has started.
    /// </summary>
    public void LoadTheme(SlotMachineLobbyConfig theme)
    {
        FC.Debug.Log("SlotMachine.LoadTheme: " + theme._id);
        GameObject prefab = Resources.Load(THEME_RESOURCE_PREFIX + theme._id.ToLowerInvariant()) as GameObject;

        // The theme's scripts wake once the machine knows the theme and its UI is up (a theme's
        // guides look for the UI's parts as they wake).
        _themeRoot.gameObject.SetActive(false);
        _themeConfig = Instantiate(prefab, _themeRoot).GetComponent<SlotMachineThemeConfig>();
        _themeId = _themeConfig._id;
        _model.Load(_themeConfig);
        ReelSpinManager.instance._reelSpinList = _themeConfig._reelSpinList;
        _uiManagerSlotMachine.gameObject.SetActive(true);
        _themeRoot.gameObject.SetActive(true);
        ReelManagerView.instance.OnMachineLoad(_themeConfig, _reelsHolder);
        OffScreenCameras.instance.InitForTheme(_themeConfig);

        _state = State.Idle;
        _uiManagerSlotMachine.ShowBet(_model._currentBetAmount);
        if (OnLoad != null)
        {
            OnLoad(_themeConfig);
        }
        StartCoroutine(Intro());
    }

    /// <summary>
    /// Leaves the theme's machine: what holds on to it lets go first (OnBeforeDisable, OnUnloadUi),
    /// then the theme's objects and reels go and the machine's UI hides, until the next LoadTheme.
    /// </summary>
    public void UnloadTheme()
    {
        FC.Debug.Log("SlotMachine.UnloadTheme: " + _themeId);
        SetAutoSpin(false);
        if (OnBeforeDisable != null)
        {
            OnBeforeDisable();
        }
        if (OnUnloadUi != null)
        {
            OnUnloadUi(_uiManagerSlotMachine);
        }

        foreach (Transform child in _themeRoot)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in _reelsHolder)
        {
            Destroy(child.gameObject);
        }
        OffScreenCameras.instance.CleanAnimationsAndCameras();
        _themeRoot.gameObject.SetActive(false);
        _uiManagerSlotMachine.gameObject.SetActive(false);
        _state = State.Idle;
    }

    IEnumerator Intro()
    {
        yield return null;
        if (OnIntroComplete != null)
        {
            OnIntroComplete();
        }
    }

    public void ChangeState(State state)
    {
        _state = state;
    }

    public void EmitOnBeforeReelsStopped()
    {
        if (OnBeforeReelsStopped != null)
            OnBeforeReelsStopped();
    }

    public bool EmitShouldStartMinigame()
    {
        return AllAgree(ShouldStartMinigame);
    }

    public bool EmitShouldPlayBonusGameWinAccent()
    {
        return AllAgree(ShouldPlayBonusGameWinAccent);
    }

    static bool AllAgree(Func<bool> asks)
    {
        if (asks != null)
        {
            foreach (Func<bool> ask in asks.GetInvocationList())
            {
                if (!ask())
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// A bonus game has ended with its prize (credited by the game): the machine leaves the bonus
    /// game, keeps the prize as the spin's bonus winnings and tells whoever listens; a spin's bonus
    /// game (not one played while idle) ends its payout.
    /// </summary>
    public void RunOnEndMinigame(MiniGameBase game, TreasurePrize prize, bool showCongrats = false)
    {
        _inBonusGame = false;
        _bonusGameWinnings = prize != null ? prize._quantity : 0d;
        FC.Debug.Log("SlotMachine.RunOnEndMinigame: won " + _bonusGameWinnings);
        if (OnEndMinigame != null)
        {
            OnEndMinigame(game, prize, showCongrats);
        }
        if (OnPayout != null && _isHandlingEndOfSpin)
        {
            OnPayout();
        }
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

    public void EmitOnBeforeShowPaylineResults()
    {
        if (OnBeforeShowPaylineResults != null)
            OnBeforeShowPaylineResults();
    }

    public void EmitOnShowPaylineResults()
    {
        if (OnShowPaylineResults != null)
            OnShowPaylineResults();
    }

    public IEnumerator EmitOnBeforeShowPaylineResultsBlocking()
    {
        return RunBlocking(OnBeforeShowPaylineResultsBlocking);
    }

    public IEnumerator EmitOnAfterShowPaylineResultsBlocking()
    {
        return RunBlocking(OnAfterShowPaylineResultsBlocking);
    }

    IEnumerator RunBlocking(Func<IEnumerator> steps)
    {
        if (steps == null)
            yield break;
        foreach (Func<IEnumerator> step in steps.GetInvocationList())
        {
            yield return StartCoroutine(step());
        }
    }

    /// <summary>
    /// The end of a spin waits while the running quest checks whether it is complete (its reward
    /// flow included); nothing to wait on with no quest running.
    /// </summary>
    public IEnumerator EmitCheckQuestCompleteBlocking()
    {
        if (CheckQuestCompleteBlocking != null)
        {
            yield return StartCoroutine(CheckQuestCompleteBlocking());
        }
    }

    /// <summary>
    /// The simulator's quest check: completes the quest at once, with no screens.
    /// </summary>
    public void EmitCheckQuestCompleteBankroll()
    {
        if (CheckQuestCompleteBankroll != null)
            CheckQuestCompleteBankroll();
    }

    public void EmitOnEndOfSpinSequenceDone()
    {
        if (_doneFreeSpinning && _model._isFreeSpinningOrWonFreeSpins)
        {
            EndFreeSpins();
        }
        if (OnEndOfSpinSequenceDone != null)
            OnEndOfSpinSequenceDone();
    }

    public void SetLastSummaryAndLastWinSummary()
    {
        _lastSpinResultSummary = _model._currentSpinResultSummary;
    }

    /// <summary>
    /// A view of the theme's mechanics: the first component of the type on the loaded theme.
    /// </summary>
    public T GetMechanicsView<T>() where T : Component
    {
        return _themeConfig != null ? _themeConfig.GetComponentInChildren<T>(true) : null;
    }

    /// <summary>
    /// A special spin runs, or special spins are left to play (as free spins have
    /// _isFreeSpinningOrWonFreeSpins).
    /// </summary>
    public bool IsSpecialSpinningOrWonSpecialSpins()
    {
        return _model._numSpecialSpins > 0 || (IsSpinningOrEndOfSpin && _model._spinType == SlotMachineModel.SpinType.Special);
    }

    /// <summary>
    /// The spin won free spins, outside free spins.
    /// </summary>
    public bool WonFreeSpins(SpinResultSummary summary = null)
    {
        summary = summary ?? _model._currentSpinResultSummary;
        return summary._freeSpins > 0 && _model._spinType != SlotMachineModel.SpinType.FreeSpin;
    }

    /// <summary>
    /// The spin won more free spins during free spins.
    /// </summary>
    public bool WonMoreFreeSpins(SpinResultSummary summary = null)
    {
        summary = summary ?? _model._currentSpinResultSummary;
        return summary._freeSpins > 0 && _model._spinType == SlotMachineModel.SpinType.FreeSpin;
    }

    /// <summary>
    /// Clears what the last spin shows: its paylines, its win and the symbols hidden for it.
    /// </summary>
    public void ResetSymbolsAndPaylineForSpin()
    {
        PaylineController.instance.HidePaylines();
        OffScreenCameras.instance.ResetForSpin();
        if (CreditBalance.instanceLastWin != null)
        {
            CreditBalance.instanceLastWin.Reset();
        }
        if (OnResetForSpin != null)
        {
            OnResetForSpin();
        }
    }

    /// <summary>
    /// Starts a spin, unless one is running, something holds spins or the bet cannot be paid
    /// (then the out-of-coins path runs). The model takes the bet and resolves the board drawn from
    /// the strips; the reels then spin to it, by the quick stop sequence when quickStop.
    /// </summary>
    public void SpinReels(bool quickStop)
    {
        if (IsSpinningOrEndOfSpin || _spinLockout > 0 || _themeConfig == null)
        {
            return;
        }
        if (!_model.CanPayForSpin())
        {
            DoOutOfCoins(0f);
            return;
        }

        _triedToSpin = true;
        _doneFreeSpinning = false;
        _bonusGameWinnings = 0d;
        // The free spins banner waits for this spin's win sound only.
        _freeSpinsBannerShowDelay = 0f;
        ResetSymbolsAndPaylineForSpin();
        ChangeState(State.Spinning);

        _model.Spin();
        _inFreeSpinModeOrWonFreeSpins = _model._isFreeSpinningOrWonFreeSpins;
        if (_model._spinType == SlotMachineModel.SpinType.FreeSpin)
        {
            _uiManagerSlotMachine.SetSpinButtonText(_model._numFreeSpins);
        }
        _pendingPayout = _model._currentSpinResultSummary._totalPayout;
        FC.Debug.Log("SlotMachine.SpinReels: bet " + _model._lastBetAmount + ", board " + BoardToString(_model._symbolCollectionManagerModel._finalBoard) + ", payout " + _pendingPayout);

        if (OnSpinStart != null)
        {
            OnSpinStart();
        }

        ReelSpinManager rsm = ReelSpinManager.instance;
        rsm.StartSpin(rsm.PickSequence(_model, quickStop), () => StartCoroutine(ReelsHaveStopped()));

        if (OnSpinStarted != null)
        {
            OnSpinStarted();
        }
    }

    /// <summary>
    /// The board row by row, the reels of a row split by spaces.
    /// </summary>
    static string BoardToString(SymbolSpriteData[][] board)
    {
        string text = string.Empty;
        for (int row = 0; row < board[0].Length; row++)
        {
            text += row > 0 ? " / " : string.Empty;
            for (int reel = 0; reel < board.Length; reel++)
            {
                text += (reel > 0 ? " " : string.Empty) + board[reel][row]._symbolValue;
            }
        }
        return text;
    }

    /// <summary>
    /// The reels have landed: the payout is credited, the balance counting up to it (a free spin's
    /// goes to the free spins' winnings, credited when they end), then the theme's flow handles the
    /// results. A flow whose steps do not end the spin themselves leaves it to the machine.
    /// </summary>
    IEnumerator ReelsHaveStopped()
    {
        if (_pendingPayout > 0d)
        {
            if (OnBeforeCreditsAssign != null)
            {
                OnBeforeCreditsAssign();
            }
            if (_model._spinType == SlotMachineModel.SpinType.FreeSpin)
            {
                _model._freeSpinPayout += _pendingPayout;
                if (CreditBalance.instanceFreeSpin != null)
                {
                    CreditBalance.instanceFreeSpin.AddCredits(_pendingPayout, false, false, CreditBalanceModel.Giver.SlotMachineWin);
                }
            }
            else
            {
                Brain.instance._credits.AddCredits(_pendingPayout, true, CreditBalanceModel.Giver.SlotMachineWin);
            }
            // The theme's mastery follows its highest win.
            MasteryStarsModel.CheckForMasteryStars(_pendingPayout, _themeId);
            _pendingPayout = 0d;
            // A spin that won a bonus game tells of its payout once the game has paid (RunOnEndMinigame).
            if (OnPayout != null && _model._currentSpinResultSummary._minigamePlays <= 0)
            {
                OnPayout();
            }
        }

        if (WonFreeSpins() && OnStartFreeSpins != null)
        {
            OnStartFreeSpins(_model._numFreeSpins);
        }

        SlotMachineFlow flow = Core.Get<SlotMachineFlow>();
        yield return StartCoroutine(flow.ReelsHaveStopped());

        if (_isHandlingEndOfSpin)
        {
            EmitOnEndOfSpinSequenceDone();
            _isHandlingEndOfSpin = false;
            ChangeState(State.Idle);
            // The buttons come back at the spin's end (a quest's reward flow takes them while it runs).
            _uiManagerSlotMachine.SetButtonStatus(true);
        }
    }

    /// <summary>
    /// Shows the spin's win in the machine's win area, counting up.
    /// </summary>
    public void ShowCoinPile()
    {
        double payout = _model._currentSpinResultSummary._totalPayout;
        if (payout > 0d && CreditBalance.instanceLastWin != null)
        {
            CreditBalance.instanceLastWin.AddCredits(payout, false, false, CreditBalanceModel.Giver.SlotMachineWin);
        }
    }

    /// <summary>
    /// The bet cannot be paid: auto spin stops, and after the delay an out-of-coins promo (the
    /// tournament one while betting in a tournament) is offered; with none, a message says so.
    /// </summary>
    public void DoOutOfCoins(float delay)
    {
        SetAutoSpin(false);
        StartCoroutine(OutOfCoins(delay));
    }

    IEnumerator OutOfCoins(float delay)
    {
        yield return new WaitForSeconds(delay);
        FC.Debug.Log("SlotMachine.DoOutOfCoins: " + Brain.instance._credits.GetCredits() + " coins, bet " + _model._currentBetAmount);
        bool inTournament = TournamentDataManager.instance != null && TournamentDataManager.instance.IsBettingInTournament();
        if (PromoManager.GetAllPromos() != null && PromoManager.TriggerPromo(inTournament ? PromoInfo.TriggerType.OocTourney : PromoInfo.TriggerType.OocNoTourney))
        {
            yield break;
        }
        Brain.instance.ShowGenericInfoMessage("You don't have enough coins for this bet.", null, "OK", "Out of coins");
    }

    /// <summary>
    /// After the payline results of a spin that won free spins: the free spins banner of the theme's
    /// banner skin, or else the theme's intro, shows (after the banner delay) and the spin's end
    /// waits until it is hidden; then the free spins UI shows (again, when a summary hid it as
    /// earlier free spins ended) and the spin button the free spins left.
    /// </summary>
    IEnumerator ShowFreeSpinsStartScreen()
    {
        int won = _model._currentSpinResultSummary._freeSpins;
        if (won <= 0)
        {
            yield break;
        }
        FC.Debug.Log("SlotMachine: " + (WonMoreFreeSpins() ? won + " more free spins, " : won + " free spins won, ") + _model._numFreeSpins + " to play");

        StaticFeatureStartScreen prefab = _themeConfig._freeSpinsStartScreenPrefab;
        BigWinText.CustomBigWin banner = _bigWin.GetFreeSpinsBanner(false);
        if (banner != null)
        {
            yield return new WaitForSeconds(_freeSpinsBannerShowDelay);
            yield return StartCoroutine(_bigWin.ShowFreeSpins(banner, 0d));
        }
        else if (prefab != null)
        {
            yield return new WaitForSeconds(_freeSpinsBannerShowDelay);
            StaticFeatureStartScreen screen = Instantiate(prefab, _uiManagerSlotMachine.transform);
            screen.Show(true);
            while (screen != null && screen._shown)
            {
                yield return null;
            }
            if (screen != null)
            {
                Destroy(screen.gameObject);
            }
        }

        _inFreeSpinModeVfx = true;
        _uiManagerSlotMachine.SetFreeSpinUiEnabled(true, false);
        _uiManagerSlotMachine.SetSpinButtonText(_model._numFreeSpins);
    }

    /// <summary>
    /// After the payline results of the last free spin, on a theme whose banner skin has a free
    /// spins summary: it counts up what they won, and the spin's end (where they end) waits until
    /// it has gone.
    /// </summary>
    IEnumerator ShowFreeSpinsSummary()
    {
        BigWinText.CustomBigWin banner = _bigWin.GetFreeSpinsBanner(true);
        if (_doneFreeSpinning && _model._isFreeSpinningOrWonFreeSpins && banner != null)
        {
            yield return StartCoroutine(_bigWin.ShowFreeSpins(banner, _model._freeSpinPayout));
        }
    }

    /// <summary>
    /// The last free spin has been played: what the free spins won is credited at once and the
    /// machine leaves free spin mode, its free spins UI hidden.
    /// </summary>
    void EndFreeSpins()
    {
        double payout = _model._freeSpinPayout;
        FC.Debug.Log("SlotMachine: free spins done, won " + payout);
        _model._isFreeSpinningOrWonFreeSpins = false;
        _inFreeSpinModeOrWonFreeSpins = false;
        _inFreeSpinModeVfx = false;
        _uiManagerSlotMachine.SetFreeSpinUiEnabled(false, true);

        if (payout > 0d)
        {
            Brain.instance._credits.AddCredits(payout, true, CreditBalanceModel.Giver.SlotMachineWin);
        }
        if (CreditBalance.instanceFreeSpin != null)
        {
            CreditBalance.instanceFreeSpin.Reset();
        }
        _uiManagerSlotMachine.SetSpinButtonText(0);

        if (OnEndFreeSpins != null)
        {
            OnEndFreeSpins(payout);
        }
    }

    /// <summary>
    /// Turns auto spin on or off. Turned on while the machine is idle, it spins at once; the
    /// theme's flow starts each next spin until it is turned off or the coins run out.
    /// </summary>
    public void SetAutoSpin(bool autoSpin)
    {
        if (_isAutoSpinning == autoSpin)
        {
            return;
        }
        _isAutoSpinning = autoSpin;
        FC.Debug.Log("SlotMachine.SetAutoSpin: " + (autoSpin ? "on" : "off"));
        _uiManagerSlotMachine.ShowAutoSpin(autoSpin);

        if (autoSpin)
        {
            SpinReels(false);
        }
    }

    public void SetBetIndex(int index)
    {
        _model.SetBetIndex(index);
        _uiManagerSlotMachine.ShowBet(_model._currentBetAmount);
        if (OnBetAmountChange != null)
        {
            OnBetAmountChange(_model._currentBetAmount);
        }
    }

    public void SetBetIndexByAmount(double amount)
    {
        SetBetIndex(_model.GetBetIndexForAmount(amount));
    }

    /// <summary>
    /// Moves the bet up or down the open amounts by the change, staying within them; no bet
    /// changes while a spin runs, nor while free spins are left (they play at the bet that won them).
    /// </summary>
    public void ChangeBetIndex(int index, bool animate)
    {
        if (!IsSpinningOrEndOfSpin && !_isFreeSpinningOrWonFreeSpins)
        {
            SetBetIndex(_model._currentBetAmountIndex + index);
        }
    }

    public void BetMax()
    {
        if (!_isFreeSpinningOrWonFreeSpins)
        {
            SetBetIndex(_model._betAmounts.Length - 1);
        }
    }

    /// <summary>
    /// The bet buttons back in their normal colors.
    /// </summary>
    public void SetBetButtonsNormal()
    {
        foreach (Button button in new[] { _uiManagerSlotMachine._betDownButton, _uiManagerSlotMachine._betUpButton, _uiManagerSlotMachine._maxBetButton })
        {
            button.targetGraphic.color = button.colors.normalColor;
        }
    }

    /// <summary>
    /// The app goes to the background: the save is written again holding what is won but not yet
    /// credited (a spin still landing, free spins so far), so nothing is lost if the app is killed;
    /// play then goes on as it would, crediting them when the reels land and the free spins end.
    /// </summary>
    public void OnPause()
    {
        double won = _pendingPayout + (_model._isFreeSpinningOrWonFreeSpins ? _model._freeSpinPayout : 0d);
        if (won > 0d)
        {
            // Credited as the landing credits it (a promo's buff included), then the balance put back.
            PersistedData data = DataPersister.instance._data;
            double coins = data.numCoins;
            Brain.instance._credits.AddCredits(won);
            DataPersister.instance.SaveData(true, false, false);
            data.numCoins = coins;
        }
    }

    /// <summary>
    /// Puts the machine's state in the save before the game writes it (on quit): the payout of a
    /// spin whose reels have not landed yet is credited, and so is what free spins won so far (the
    /// save keeps no free spins).
    /// </summary>
    public void SaveData()
    {
        if (_pendingPayout > 0d)
        {
            Brain.instance._credits.AddCredits(_pendingPayout, false, CreditBalanceModel.Giver.SlotMachineWin);
            _pendingPayout = 0d;
        }
        if (_model._isFreeSpinningOrWonFreeSpins && _model._freeSpinPayout > 0d)
        {
            Brain.instance._credits.AddCredits(_model._freeSpinPayout, false, CreditBalanceModel.Giver.SlotMachineWin);
            _model._freeSpinPayout = 0d;
        }
    }
}
