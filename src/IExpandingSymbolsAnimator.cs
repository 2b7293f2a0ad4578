using UnityEngine;

/// <summary>
/// A theme's own animation of a symbol expanding over its reel.
/// </summary>
public interface IExpandingSymbolsAnimator
{
    void Animate(ReelController2D reel, ReelSymbol symbol, SymbolAnimation animPrefab, Vector3 startPos, float expandTime, int expandingIndex);
}
