using System;

/// <summary>
/// A set of conditions on a spin's outcome that a reel spin sequence requires: how many of a
/// symbol are on the board (up to a reel, or all of it) and the range of the win over the bet.
/// A maximum of 0 means no maximum; a symbol of None counts nothing.
/// </summary>
[Serializable]
public class ReelSpinConditionBlock
{
    public SymbolValue _symbol;
    public int _minCount;
    public int _maxCount;

    public float _minWinRatio;
    public float _maxWinRatio;
}
