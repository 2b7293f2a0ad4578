using UnityEngine;

/// <summary>
/// How one reel spins and stops.
/// </summary>
public class SingleReelSequence : ScriptableObject
{
}
