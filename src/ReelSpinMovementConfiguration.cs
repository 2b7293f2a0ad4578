using UnityEngine;

/// <summary>
/// Speeds and timing of a reel movement.
/// </summary>
public class ReelSpinMovementConfiguration : ScriptableObject
{
}
