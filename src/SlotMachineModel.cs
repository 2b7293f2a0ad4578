using System;
using System.Collections.Generic;

/// <summary>
/// The slot machine's state: bets, the current spin's type and results, free and special spins
/// left, and the theme's custom mechanics.
/// </summary>
public class SlotMachineModel
{
    public enum SpinType
    {
        Paid,
        FreeSpin,
        Special,
    }

    /// <summary>
    /// Raised while a theme loads, before its custom mechanics are set up.
    /// </summary>
    public event Action<SlotMachineThemeConfig> BeforeLoadingCustomMechanics;
    public event Action OnBeforeFinalBoardGeneration;

    /// <summary>
    /// Raised when a spin's results are settled, before its reels land (the
    /// bonus meter's trigger sets the bonus game it wins here).
    /// </summary>
    public event Action OnEndOfSpin;

    /// <summary>
    /// A special (mystery) symbol comes off a reel strip: the theme's mechanics may replace it.
    /// </summary>
    public delegate void ReelSpecialSymbolHandler(ref SymbolValue value, int reelId, int reelStripPos);
    public event ReelSpecialSymbolHandler OnReelSpecialSymbol;

    /// <summary>
    /// Raised with every payline's candidate results before the best of each is kept.
    /// </summary>
    public event Action<SymbolSpriteData[][], SlotMachineSpinResolverModel.RawSpinResults> OnBeforeDetermineBestResultOnPayline;

    /// <summary>
    /// Raised once a spin's results and their summary are made.
    /// </summary>
    public event Action<List<PaylineResult>, SpinResultSummary, SymbolSpriteData[][]> OnPostProcessSpinResults;

    public SymbolCollectionManagerModel _symbolCollectionManagerModel = new SymbolCollectionManagerModel();
    public ReelsConfig _reelsConfig;

    public double[] _betAmounts = new double[0];
    public int _currentBetAmountIndex;
    public double _currentBetAmount;

    /// <summary>
    /// The bet of the last spin.
    /// </summary>
    public double _lastBetAmount;

    public SpinType _spinType;
    public SpinResultSummary _currentSpinResultSummary = new SpinResultSummary();
    public List<PaylineResult> _currentPaylineResults = new List<PaylineResult>();
    public bool _gotBigWin;

    /// <summary>
    /// The payout from which a win at the last bet is a big one: the theme's big-win multiple of the
    /// bet; never reached when the theme sets none.
    /// </summary>
    public double bigWinAmount
    {
        get
        {
            float multiple = _theme != null && _theme._reelSpinList != null ? _theme._reelSpinList._bigWinAmount : 0f;
            return multiple > 0f ? _lastBetAmount * multiple : double.MaxValue;
        }
    }
    public bool _got5OAK;
    public bool _isFreeSpinningOrWonFreeSpins;
    public int _numFreeSpins;

    /// <summary>
    /// The last free spin won more free spins.
    /// </summary>
    public bool _retriggerOnFinalFreeSpin;

    /// <summary>
    /// What the free spins won so far, credited when they end.
    /// </summary>
    public double _freeSpinPayout;
    public int _numSpecialSpins;
    public bool _inReelEditMode;

    SlotMachineThemeConfig _theme;

    public SlotMachineThemeConfig _themeConfig
    {
        get { return _theme; }
    }
    CustomMechanics[] _customMechanics = new CustomMechanics[0];

    SlotMachineSpinResolverModel _resolver
    {
        get { return Brain.instance._slotMachineSpinResolverModel; }
    }

    /// <summary>
    /// Reads the theme: its symbols and strips, paytable, the game's paylines, the bets open to
    /// the player and the theme's custom mechanics.
    /// </summary>
    public void Load(SlotMachineThemeConfig theme)
    {
        foreach (CustomMechanics mechanics in _customMechanics)
        {
            mechanics.Unload();
        }
        _theme = theme;
        _reelsConfig = theme._reelsConfig;
        _symbolCollectionManagerModel.Load(theme);
        _resolver.LoadPaylines(GameLoadingManager.instance._defaultPaylineFile);
        _resolver.LoadPaytable(theme._paytable);
        _betAmounts = new double[0];
        UpdateBetAmounts();

        if (BeforeLoadingCustomMechanics != null)
        {
            BeforeLoadingCustomMechanics(theme);
        }
        _customMechanics = theme.GetComponentsInChildren<CustomMechanics>(true);
        foreach (CustomMechanics mechanics in _customMechanics)
        {
            mechanics.Init(this);
        }
    }

    /// <summary>
    /// What a special symbol on a reel strip shows, after the mechanics had their say.
    /// </summary>
    public SymbolValue GetReelSpecialSymbol(SymbolValue value, int reelId, int reelStripPos)
    {
        if (OnReelSpecialSymbol != null)
        {
            OnReelSpecialSymbol(ref value, reelId, reelStripPos);
        }
        return value;
    }

    /// <summary>
    /// The bet's index in the whole bet table, whatever the player's level opens.
    /// </summary>
    public int _currentUnfilteredBetAmountIndex
    {
        get { return Array.IndexOf(BetAmountManager.GetBetAmountsForLevelAndTheme(0, _theme != null ? _theme._id : string.Empty, true), _currentBetAmount); }
    }

    public double GetBetAmount()
    {
        return _currentBetAmount;
    }

    /// <summary>
    /// The index of the smallest bet of at least the amount; the top bet when none is.
    /// </summary>
    public int GetBetIndexForAmount(double amount)
    {
        for (int i = 0; i < _betAmounts.Length; i++)
        {
            if (_betAmounts[i] >= amount)
            {
                return i;
            }
        }
        return _betAmounts.Length - 1;
    }

    public bool IsMaxBetIndex()
    {
        return _currentBetAmountIndex == _betAmounts.Length - 1;
    }

    /// <summary>
    /// Sets the bet to the amount at the index, kept within the bets open.
    /// </summary>
    public void SetBetIndex(int index)
    {
        _currentBetAmountIndex = Math.Max(0, Math.Min(index, _betAmounts.Length - 1));
        _currentBetAmount = _betAmounts[_currentBetAmountIndex];
    }

    /// <summary>
    /// Reads the bet amounts for the player's level and the theme again; true when they changed.
    /// The bet stays the same amount when it is still open.
    /// </summary>
    public bool UpdateBetAmounts(bool maxBetUnlocked = false)
    {
        double[] amounts = BetAmountManager.GetBetAmountsForLevelAndTheme(Brain.instance._xp._expLevel, _theme != null ? _theme._id : string.Empty, maxBetUnlocked);
        bool changed = amounts.Length != _betAmounts.Length;
        for (int i = 0; !changed && i < amounts.Length; i++)
        {
            changed = amounts[i] != _betAmounts[i];
        }

        double bet = _currentBetAmount;
        _betAmounts = amounts;
        SetBetIndex(GetBetIndexForAmount(bet));
        return changed;
    }

    /// <summary>
    /// A paid spin needs the bet in coins; free and special spins, and spins while a free max bet
    /// quest's timer runs, cost nothing.
    /// </summary>
    public bool CanPayForSpin()
    {
        return _numSpecialSpins > 0 || _numFreeSpins > 0 || QuestManager.instance.IsFreeMaxBetTimerRunning() || Brain.instance._credits.GetCredits() >= _currentBetAmount;
    }

    public void EmitOnEndOfSpin()
    {
        if (OnEndOfSpin != null)
        {
            OnEndOfSpin();
        }
    }

    public T GetCustomMechanics<T>() where T : CustomMechanics
    {
        foreach (CustomMechanics mechanics in _customMechanics)
        {
            T found = mechanics as T;
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Starts a spin: a special or free spin when there are any left, else a paid one that takes
    /// the bet (none while a free max bet quest's timer runs); then the final board is drawn from the reel strips and resolved.
    /// </summary>
    public void Spin()
    {
        if (_numSpecialSpins > 0)
        {
            _spinType = SpinType.Special;
            _numSpecialSpins--;
        }
        else if (_numFreeSpins > 0)
        {
            _spinType = SpinType.FreeSpin;
            _numFreeSpins--;
        }
        else
        {
            _spinType = SpinType.Paid;
            if (!QuestManager.instance.IsFreeMaxBetTimerRunning())
            {
                Brain.instance._credits.AddCredits(-_currentBetAmount, true, CreditBalanceModel.Giver.Other, 0, true);
            }
            PersistedData data = DataPersister.instance._data;
            data.numSpins++;
            data.totalCoinsBet += _currentBetAmount;
        }
        _lastBetAmount = _currentBetAmount;

        if (OnBeforeFinalBoardGeneration != null)
        {
            OnBeforeFinalBoardGeneration();
        }
        // A theme on server spins stops on the next server spin's board while it has any left.
        bool serverSpin = ServerSpinsManager.UseServerSpins && ServerSpinsManager.HasMoreSpins();
        if (serverSpin)
        {
            ServerSpinsManager.GetNextSpin();
        }
        _symbolCollectionManagerModel._serverSpin = serverSpin;
        // The debug HUD may force an outcome: the board is drawn again until it has it.
        SymbolSpriteData[][] board;
        int draws = 0;
        do
        {
            board = _symbolCollectionManagerModel.GenerateFinalBoard(_spinType);
            _currentPaylineResults = GetSpinResults(board);
            _currentSpinResultSummary = GenerateSpinResultsSummary(_spinType, _currentPaylineResults, board);
        }
        while (DebugButtonsHandler.RedrawBoard(++draws));
        if (serverSpin)
        {
            ServerSpinsManager.VerifySpinWinRatio(_currentSpinResultSummary._totalPayout / _lastBetAmount);
        }
        _got5OAK = _currentPaylineResults.Exists(r => r._paylineIndex >= 0 && r._count == board.Length);
        float bigWin = _theme._reelSpinList != null ? _theme._reelSpinList._bigWinAmount : 0f;
        _gotBigWin = bigWin > 0f && _currentSpinResultSummary._totalPayout >= _lastBetAmount * bigWin;

        if (OnPostProcessSpinResults != null)
        {
            OnPostProcessSpinResults(_currentPaylineResults, _currentSpinResultSummary, board);
        }

        // Free spins won join those left; new free spins start their winnings from nothing.
        if (_currentSpinResultSummary._freeSpins > 0)
        {
            _retriggerOnFinalFreeSpin = _spinType == SpinType.FreeSpin && _numFreeSpins == 0;
            if (!_isFreeSpinningOrWonFreeSpins)
            {
                _freeSpinPayout = 0d;
            }
            _isFreeSpinningOrWonFreeSpins = true;
            _numFreeSpins += _currentSpinResultSummary._freeSpins;
        }

        EmitOnEndOfSpin();
    }

    /// <summary>
    /// The board's wins at the current bet: the best of each payline, then the scatter win.
    /// </summary>
    public List<PaylineResult> GetSpinResults(SymbolSpriteData[][] board)
    {
        SlotMachineSpinResolverModel.RawSpinResults raw = _resolver.GetRawSpinResults(board, _currentBetAmount);
        if (OnBeforeDetermineBestResultOnPayline != null)
        {
            OnBeforeDetermineBestResultOnPayline(board, raw);
        }
        return _resolver.GetBestResults(raw);
    }

    public SpinResultSummary GenerateSpinResultsSummary(SpinType spinType, List<PaylineResult> paylineResults, SymbolSpriteData[][] board)
    {
        SpinResultSummary summary = new SpinResultSummary();
        foreach (PaylineResult result in paylineResults)
        {
            summary._totalPayout += result._payOut;
        }
        summary._containsAnyWin = summary._totalPayout > 0d;
        if (TournamentDataManager.instance != null && TournamentDataManager.instance.IsBettingInTournament())
        {
            summary._tournamentPoints = summary._totalPayout;
        }
        summary._freeSpins = GetFreeSpinsAwarded(board);

        PaylineResult bonus = _resolver.GetBonusResult(board);
        if (bonus != null)
        {
            summary._minigamePlays = _resolver.GetBonusPlays(bonus._count);
            summary._minigamePaylines.Add(bonus);
        }
        return summary;
    }

    /// <summary>
    /// The free spins the board's scatters award by the theme: none below its scatter win count.
    /// </summary>
    int GetFreeSpinsAwarded(SymbolSpriteData[][] board)
    {
        int scatters = 0;
        foreach (SymbolSpriteData[] reel in board)
        {
            scatters += Array.FindAll(reel, data => data._symbolValue == SymbolValue.Hi_Scatter).Length;
        }

        int[] awarded = _theme._freeSpinsAwarded;
        int index = scatters - _theme._scatterWinCount;
        return index < 0 || awarded.Length == 0 ? 0 : awarded[Math.Min(index, awarded.Length - 1)];
    }

    /// <summary>
    /// The symbol lands on the reel in the final board.
    /// </summary>
    public bool HasImportantLandingSymbol(int reel, SymbolValue value)
    {
        return Array.Exists(_symbolCollectionManagerModel._finalBoard[reel], data => data._symbolValue == value);
    }
}
