using ServerCore.Enum;
using UnityEngine;

/// <summary>
/// The effects a reel shows while it spins, such as anticipation.
/// </summary>
public class ReelSpinVFXConfiguration : ScriptableObject
{
    public ReelSpinType _type;

    /// <summary>
    /// The effect is shown on the reel itself.
    /// </summary>
    public bool _reelEffect;

    public bool _anticipationOn;
    public bool _anticipationSecondaryOn;

    /// <summary>
    /// Effects of its own on the reel's symbols.
    /// </summary>
    public GameObject _reelVfx;

    public bool HasReelVFX
    {
        get { return _reelVfx != null; }
    }
}
