using System;

/// <summary>One tournament from the server's tournaments.json; times are UTC.</summary>
[Serializable]
public class Tournament
{
    /// <summary>The tournament's id on the server (its leaderboard and the jackpot counter's key).</summary>
    public string key;

    /// <summary>The theme played in the tournament.</summary>
    public string theme;
    public string displayName;
    public int unlockLevel;

    /// <summary>The coins shared out among the leaderboard when the tournament ends.</summary>
    public double prizePool;

    /// <summary>A progressive tournament shows its jackpot on the theme's lobby tile.</summary>
    public bool progressive;
    public DateTime startTime;
    public DateTime endTime;

    /// <summary>The player level that opens the tournament.</summary>
    public int GetLockLevel()
    {
        return unlockLevel;
    }

    /// <summary>The share of the tournament's time still to run: 1 at its start, 0 once it is over.</summary>
    public float GetTimeLeftPercent()
    {
        double total = (endTime - startTime).TotalSeconds;
        if (total <= 0d)
        {
            return 0f;
        }
        double left = (endTime - ServerTimeManager.instance.GetServerTimeUtcNow()).TotalSeconds;
        return (float)Math.Max(0d, Math.Min(1d, left / total));
    }
}
