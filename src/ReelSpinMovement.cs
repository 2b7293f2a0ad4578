/// <summary>
/// The ways a reel moves during one block of its sequence. Spin passes symbols at the block's
/// speed; the bounces swing about the stop and come back to it; Stop and None stay in place.
/// </summary>
public enum ReelSpinMovement
{
    None,
    Spin,
    Stop,
    BounceStop,
    ReverseBounceStop,
    BreatheUp,
}
