using System;

/// <summary>
/// A set of conditions on a spin's outcome that a reel spin sequence requires: how many of a
/// symbol are on the board (up to a reel, or all of it) and the range of the win over the bet.
/// A count maximum below 0 and a win ratio maximum of 0 mean no maximum; a symbol of None is not
/// counted.
/// </summary>
[Serializable]
public class ReelSpinConditionBlock
{
    public SymbolValue _symbol;
    public int _minCount;
    public int _maxCount = -1;

    public float _minWinRatio;
    public float _maxWinRatio;
}
