using UnityEngine;

/// <summary>
/// The effects a reel shows while it spins, such as anticipation.
/// </summary>
public class ReelSpinVFXConfiguration : ScriptableObject
{
}
