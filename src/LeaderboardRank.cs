using System;

/// <summary>
/// One row of a tournament's leaderboard as the server sends it: rank (zero-based), score, name,
/// guid and Facebook id (empty for a guest).
/// </summary>
[Serializable]
public class LeaderboardRank
{
    public long r;
    public double s;
    public string n;
    public string g;
    public string f;
}
