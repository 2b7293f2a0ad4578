using System.Collections;
using UnityEngine;

/// <summary>
/// The animation of a big win banner skin. BigWinText runs In when the banner comes up, Idle while
/// its score counts up, and Out as it leaves; taps are passed on through OnSkip.
/// </summary>
public abstract class BigWinAnimator : MonoBehaviour
{
    /// <summary>
    /// Whether the banner counts a score up; a banner without one only announces.
    /// </summary>
    public bool _animateScore = true;

    public abstract IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT);

    public abstract IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked);

    public abstract IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime);

    /// <summary>
    /// The player tapped the banner.
    /// </summary>
    public virtual void OnSkip()
    {
    }

    /// <summary>
    /// The score has reached the win.
    /// </summary>
    public virtual void OnCountUpFinished()
    {
    }
}
