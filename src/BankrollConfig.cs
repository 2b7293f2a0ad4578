using System;

/// <summary>
/// Settings of an automated bankroll run.
/// </summary>
[Serializable]
public class BankrollConfig
{
    /// <summary>
    /// Whether the bet is raised to a new quest's minimum bet during the run.
    /// </summary>
    public bool _increaseMinBetForQuest;
}
