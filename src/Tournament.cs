using System;

/// <summary>One tournament from the server's tournaments.json; times are UTC.</summary>
[Serializable]
public class Tournament
{
    /// <summary>The theme played in the tournament.</summary>
    public string theme;
    public string displayName;
    public int unlockLevel;

    /// <summary>A progressive tournament shows its jackpot on the theme's lobby tile.</summary>
    public bool progressive;
    public DateTime startTime;
    public DateTime endTime;
}
