using System;
using UnityEngine;

/// <summary>
/// The big win banner: picks the win tier from the payout and counts it up. Loaded once at startup
/// (the footprint's bigTexts) and found through Core.
/// </summary>
public class BigWinText : MonoBehaviour
{
    public enum BigWinType
    {
        None,
    }

    public event Func<bool> ShouldPlayBigWinSound;
    public event Action OnStopScoreAnimation;
    public event Action OnUserClicked;
    public event Action OnHide;

    public BigWinTextSkin _customBigWinSkin;

    void Awake()
    {
        Core.Register(this);
    }

    void OnDestroy()
    {
        Core.Unregister(this);
    }

    /// <summary>
    /// The tier for a win of the given multiple of the bet.
    /// </summary>
    public static BigWinType GetBigWinType(float winRatio, bool checkCustom = true)
    {
        throw new NotImplementedException();
    }

    public void NotifyBigWinSoundStarted(float length)
    {
        throw new NotImplementedException();
    }

    public void NotifyBigWinSoundFinished()
    {
        throw new NotImplementedException();
    }
}
