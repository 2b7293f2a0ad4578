using System;

/// <summary>
/// What one cell of a board shows.
/// </summary>
public class SymbolSpriteData
{
    public SymbolValue _symbolValue;

    public SymbolSpriteData(Symbol symbol, bool fromCycleSymbol)
    {
        throw new NotImplementedException();
    }
}
