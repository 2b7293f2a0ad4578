/// <summary>
/// One winning payline: the symbol, how many in a row and where they are.
/// </summary>
public class PaylineResult
{
    /// <summary>
    /// The payline's symbols as they were on the board, before wilds were resolved.
    /// </summary>
    public class ProcessPaylineData
    {
        public SymbolValue[] _originalSymbols;
    }

    public SymbolValue _symbol;
    public int _count;
    public int[] _reelPositions;
    public int[] _symbolPositions;
    public ProcessPaylineData _processPaylineData;
}
