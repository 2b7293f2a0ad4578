/// <summary>
/// The ways a reel moves during one block of its sequence.
/// </summary>
public enum ReelSpinMovement
{
}
