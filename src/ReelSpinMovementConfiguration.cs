using UnityEngine;

/// <summary>
/// Speeds and timing of a reel movement.
/// </summary>
public class ReelSpinMovementConfiguration : ScriptableObject
{
    public ReelSpinMovement _movement;

    /// <summary>
    /// Speed in symbols per second; negative spins the other way.
    /// </summary>
    public float _symbolsPerSecond = 20f;

    /// <summary>
    /// Seconds of one cycle of a swinging movement.
    /// </summary>
    public float _timePerCycle = 0.3f;

    public float GetSpeed()
    {
        return _symbolsPerSecond;
    }
}
