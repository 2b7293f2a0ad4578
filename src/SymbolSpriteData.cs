/// <summary>
/// What one cell of a board shows: the symbol, where on its reel strip it came from and, for a
/// piece of a tall symbol, which piece it is.
/// </summary>
public class SymbolSpriteData
{
    public SymbolValue _symbolValue;
    public Symbol _symbol;
    public int _reelStripPosition;

    /// <summary>
    /// The piece of a tall symbol, from 0 at its top; -1 for a symbol one cell high.
    /// </summary>
    public int _tallSymbolPosition = -1;
    public int _tallSymbolHeight = 1;

    public bool _playSpecialAnimationDuringExpanding;

    public SymbolSpriteData(Symbol symbol, bool fromCycleSymbol)
    {
        _symbol = symbol;
        _symbolValue = symbol != null ? symbol._value : SymbolValue.Blank;
    }

    /// <summary>
    /// The symbol's animation prefab; the symbol has one, whatever the variation asked for (-1: the
    /// default).
    /// </summary>
    public SymbolAnimation GetAnimationPrefab(int variation)
    {
        return _symbol != null ? _symbol._symbolAnimation : null;
    }

    public SymbolAnimation _expandingSymbolAnimation
    {
        get { return _symbol != null ? _symbol._expandingSymbolAnimation : null; }
    }

    public SymbolAnimation[] _dynamicHeightTallSymbols
    {
        get { return _symbol != null ? _symbol._dynamicHeightTallSymbols : null; }
    }

    public float _offscreenCameraDepthOffset
    {
        get { return _symbol != null ? _symbol._offscreenCameraDepthOffset : 0f; }
    }

    public void IncTallSymbolPosition()
    {
        _tallSymbolPosition++;
    }
}
