using UnityEngine;

/// <summary>
/// How all reels of a machine spin and stop for one spin.
/// </summary>
public class ReelSpinSequence : ScriptableObject
{
    /// <summary>
    /// The name the sequence is counted under in spin statistics.
    /// </summary>
    public string _statsName;
}
