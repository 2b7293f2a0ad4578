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

    Dictionary<string, object> _mechanicData;

    /// <summary>
    /// Attaches a theme mechanics' data to the spin under the key, replacing what was there.
    /// </summary>
    public void SetMechanicData(string key, object data)
    {
        if (_mechanicData == null)
        {
            _mechanicData = new Dictionary<string, object>();
        }
        _mechanicData[key] = data;
    }

    /// <summary>
    /// Data a theme's mechanics attached to the spin under a key; false when there is none of
    /// the type.
    /// </summary>
    public bool TryGetMechanicData<T>(string key, out T data)
    {
        object value;
        if (_mechanicData != null && _mechanicData.TryGetValue(key, out value) && value is T)
        {
            data = (T)value;
            return true;
        }
        data = default(T);
        return false;
    }

    public bool WonBonusGame()
    {
        return _minigamePlays > 0;
    }
}
