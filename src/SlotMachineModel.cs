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

    public SymbolCollectionManagerModel _symbolCollectionManagerModel;

    public double[] _betAmounts;
    public int _currentBetAmountIndex;
    public double _currentBetAmount;
    public double _lastBetAmount;

    public SpinType _spinType;
    public SpinResultSummary _currentSpinResultSummary;
    public List<PaylineResult> _currentPaylineResults;
    public bool _gotBigWin;
    public bool _got5OAK;
    public bool _isFreeSpinningOrWonFreeSpins;
    public int _numFreeSpins;
    public int _numSpecialSpins;
    public bool _inReelEditMode;

    public double GetBetAmount()
    {
        throw new NotImplementedException();
    }

    public int GetBetIndexForAmount(double amount)
    {
        throw new NotImplementedException();
    }

    public bool IsMaxBetIndex()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Reads the bet amounts for the player's level and the theme again; true when they changed.
    /// </summary>
    public bool UpdateBetAmounts(bool maxBetUnlocked = false)
    {
        throw new NotImplementedException();
    }

    public T GetCustomMechanics<T>() where T : CustomMechanics
    {
        throw new NotImplementedException();
    }

    public List<PaylineResult> GetSpinResults(SymbolSpriteData[][] board)
    {
        throw new NotImplementedException();
    }

    public SpinResultSummary GenerateSpinResultsSummary(SpinType spinType, List<PaylineResult> paylineResults, SymbolSpriteData[][] board)
    {
        throw new NotImplementedException();
    }
}
