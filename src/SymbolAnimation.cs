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
}
