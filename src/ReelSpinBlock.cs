using System;

/// <summary>
/// One movement of a reel for a time: how it moves, whether the reel is cut to its stop during it,
/// and the effects and sounds that go with it.
/// </summary>
[Serializable]
public class ReelSpinBlock
{
    public ReelSpinMovement _movement;

    /// <summary>
    /// Seconds the movement lasts.
    /// </summary>
    public float _time;

    /// <summary>
    /// The reel is cut to its stop during this block, _cutTime seconds after the block starts.
    /// </summary>
    public bool _cut;
    public float _cutTime;

    public ReelSpinVFXConfiguration[] _vfxConfigs;
    public ReelSpinSFX[] _sfx = new ReelSpinSFX[0];

    /// <summary>
    /// Replaces the speeds the reel spin manager holds for the movement.
    /// </summary>
    public ReelSpinMovementConfiguration _configOverride;
}
