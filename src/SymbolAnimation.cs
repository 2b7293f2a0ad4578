using UnityEngine;

/// <summary>
/// The animated art of a symbol.
/// </summary>
public class SymbolAnimation : MonoBehaviour
{
    /// <summary>
    /// The renderer holding the still frame of the animation.
    /// </summary>
    public SpriteRenderer _staticAnimationSR;

    public Transform _t
    {
        get { return transform; }
    }

    /// <summary>
    /// The special animation plays over the art, so the still frame is hidden meanwhile.
    /// </summary>
    public void PlaySpecialAnimation1()
    {
        FCUtils.SafeSetStatus(_staticAnimationSR, false);
    }

    /// <summary>
    /// Stops on the still frame.
    /// </summary>
    public void MakeStatic()
    {
        FCUtils.SafeSetStatus(_staticAnimationSR, true);
    }
}
