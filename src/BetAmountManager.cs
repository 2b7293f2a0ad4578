using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The bet amounts open to a player level on a theme. The game ships them, the same for every
/// theme, as the text asset "bet-amounts": one line a bet, the level that opens it and the amount,
/// split by a tab, from the smallest bet up.
/// </summary>
public static class BetAmountManager
{
    const string RESOURCE = "bet-amounts";

    /// <summary>
    /// The amounts the level opens; with max bet unlocked, every amount of the table.
    /// </summary>
    public static double[] GetBetAmountsForLevelAndTheme(int level, string themeId, bool maxBetUnlocked)
    {
        TextAsset table = Resources.Load<TextAsset>(RESOURCE);
        List<double> amounts = new List<double>();
        foreach (string line in table.text.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] fields = line.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.None);
            if (maxBetUnlocked || int.Parse(fields[0]) <= level)
            {
                amounts.Add(double.Parse(fields[1], CultureInfo.InvariantCulture));
            }
        }
        return amounts.ToArray();
    }
}
