using System;
using System.Collections.Generic;

/// <summary>
/// The totals of one spin: payout, free spins, special spins and bonus games won.
/// </summary>
public class SpinResultSummary
{
    public double _totalPayout;
    public bool _containsAnyWin;
    public int _freeSpins;
    public int _specialSpins;
    public int _minigamePlays;

    /// <summary>The points the spin scores in the tournament being played (its payout), else 0.</summary>
    public double _tournamentPoints;

    /// <summary>
    /// The bonus symbols that won the bonus game, shown before it starts.
    /// </summary>
    public List<PaylineResult> _minigamePaylines = new List<PaylineResult>();

    /// <summary>
    /// Data a theme's mechanics attached to the spin under a key.
    /// </summary>
    public bool TryGetMechanicData<T>(string key, out T data)
    {
        throw new NotImplementedException();
    }
}
