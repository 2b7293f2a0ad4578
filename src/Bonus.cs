using System;
using UnityEngine;

/// <summary>
/// The timed bonus: collectable again once its wait has run out.
/// </summary>
public class Bonus : MonoBehaviour
{
    public static Bonus instance;

    /// <summary>
    /// Where the bonus coins fly from.
    /// </summary>
    public GameObject _coinSource;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Minutes from one collection to the next.
    /// </summary>
    public float _minutesBetweenBonuses = 60f;

    /// <summary>
    /// When the bonus was last collected (never: MinValue).
    /// </summary>
    [HideInInspector]
    public DateTime _lastCollectTime = DateTime.MinValue;

    /// <summary>
    /// Seconds until the wait from the last collection has run out; 0 when collectable.
    /// </summary>
    public int SecondsUntilNextBonus()
    {
        if (_lastCollectTime == DateTime.MinValue)
        {
            return 0;
        }

        double seconds = (_lastCollectTime.AddMinutes(_minutesBetweenBonuses) - ServerTimeManager.instance.GetServerTimeUtcNow()).TotalSeconds;
        return seconds > 0 ? (int)Math.Ceiling(seconds) : 0;
    }
}
