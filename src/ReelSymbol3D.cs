using DG.Tweening;
using UnityEngine;

/// <summary>
/// A symbol on a 3D reel.
/// </summary>
public class ReelSymbol3D : ReelSymbol
{
    /// <summary>
    /// Hides the symbol's art: at once, or shrinking it away when animated.
    /// </summary>
    public void TurnOff(bool animate)
    {
        if (animate)
        {
            _SymbolRoot.DOScale(0f, 0.2f).OnComplete(HideSymbol);
        }
        else
        {
            HideSymbol();
        }
    }
}
