using System;

/// <summary>
/// The bet amounts open to a player level on a theme.
/// </summary>
public static class BetAmountManager
{
    public static double[] GetBetAmountsForLevelAndTheme(int level, string themeId, bool maxBetUnlocked)
    {
        throw new NotImplementedException();
    }
}
