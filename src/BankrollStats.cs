using System;

/// <summary>
/// Statistics of an automated bankroll run: balance range, quest and bonus winnings.
/// </summary>
public class BankrollStats
{
    public BankrollConfig _config;
    public bool _bankrollTest;

    /// <summary>
    /// Runs the stats are to cover; 0 when open-ended.
    /// </summary>
    int _runs;

    int _paidSpins;
    int _freeSpins;
    double _coinsBet;
    double _coinsWon;
    double _questWinnings;
    double _bonusWinnings;
    double _lowestBalance;
    double _highestBalance;

    public BankrollStats(BankrollConfig config, int runs, bool bankrollTest)
    {
        _config = config ?? new BankrollConfig();
        _runs = runs;
        _bankrollTest = bankrollTest;

        // The balance range starts at the balance the stats start from.
        _lowestBalance = _highestBalance = CreditBalance.instanceTotalCredits._actualCredits;
    }

    /// <summary>
    /// Counts the machine's spins from here on: each spin as it is drawn (paid ones with their
    /// bet), and its payout once its results are known.
    /// </summary>
    public void AddCallbacks()
    {
        SlotMachine machine = SlotMachine.instance;
        machine._model.OnBeforeFinalBoardGeneration += () =>
        {
            if (machine._model._spinType == SlotMachineModel.SpinType.Paid)
            {
                _paidSpins++;
                _coinsBet += machine._model._lastBetAmount;
            }
            else
            {
                _freeSpins++;
            }
        };
        machine.OnAfterSpinResultCalculation += () => _coinsWon += machine._model._currentSpinResultSummary._totalPayout;
    }

    public void AddQuestWinnings(double winnings)
    {
        _questWinnings += winnings;
    }

    public void AddBonusWinnings(double winnings)
    {
        _bonusWinnings += winnings;
    }

    public void UpdateBalanceRange(double lowest, double highest)
    {
        _lowestBalance = lowest;
        _highestBalance = highest;
    }

    /// <summary>
    /// The run so far: spins, coins bet and won, what the spins paid back of the bets, bonus and
    /// quest winnings and the balance range.
    /// </summary>
    public string GetGameOutput()
    {
        string text = _runs > 0 ? string.Format("Bankroll Runs: {0}\n", _runs) : string.Empty;
        text += string.Format("Paid Spins: {0}", _paidSpins);
        text += string.Format("\nFree or Special Spins: {0}", _freeSpins);
        text += string.Format("\nCoins Bet: {0:N0}", _coinsBet);
        text += string.Format("\nCoins Won: {0:N0}", _coinsWon);
        text += string.Format("\nPayback: {0:0.0}%", _coinsBet > 0 ? _coinsWon / _coinsBet * 100 : 0);
        text += string.Format("\nCoins From Bonus: {0:N0}", _bonusWinnings);
        text += string.Format("\nCoins From Quests: {0:N0}", _questWinnings);
        text += string.Format("\nHighest Bank Balance: {0:N0}", _highestBalance);
        text += string.Format("\nLowest Bank Balance: {0:N0}", _lowestBalance);
        return text;
    }
}
