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

    public void IncTallSymbolPosition()
    {
        _tallSymbolPosition++;
    }
}
