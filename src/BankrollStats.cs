using System;

/// <summary>
/// Statistics of an automated bankroll run: balance range, quest and bonus winnings.
/// </summary>
public class BankrollStats
{
    public BankrollConfig _config;
    public bool _bankrollTest;

    public BankrollStats(BankrollConfig config, int runs, bool bankrollTest)
    {
        throw new NotImplementedException();
    }

    public void AddCallbacks()
    {
        throw new NotImplementedException();
    }

    public void AddQuestWinnings(double winnings)
    {
        throw new NotImplementedException();
    }

    public void AddBonusWinnings(double winnings)
    {
        throw new NotImplementedException();
    }

    public void UpdateBalanceRange(double lowest, double highest)
    {
        throw new NotImplementedException();
    }

    public string GetGameOutput()
    {
        throw new NotImplementedException();
    }
}
