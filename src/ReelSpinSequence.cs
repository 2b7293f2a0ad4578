using UnityEngine;

/// <summary>
/// How all reels of a machine spin and stop for one spin.
/// </summary>
public class ReelSpinSequence : ScriptableObject
{
    public enum ReelSpinSequenceType
    {
        NormalSpin,
        FeatureAnticipate,
    }

    public ReelSpinSequenceType _type;

    /// <summary>
    /// The name the sequence is counted under in spin statistics.
    /// </summary>
    public string _statsName;

    /// <summary>
    /// One sequence per reel; reels past the end use the last one.
    /// </summary>
    public SingleReelSequence[] _reels;
}
