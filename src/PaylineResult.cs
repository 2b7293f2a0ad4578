using System.Collections.Generic;

/// <summary>
/// One win: the symbol, how many in a row, where they are and what they pay. A scatter win
/// (symbols anywhere on the board) has payline index -1.
/// </summary>
public class PaylineResult
{
    /// <summary>
    /// The payline's symbols as they were on the board, before wilds were resolved.
    /// </summary>
    public class ProcessPaylineData
    {
        public SymbolValue[] _originalSymbols;

        /// <summary>
        /// The line's symbol at the cell stood in for the symbol (a wild), not the symbol itself.
        /// </summary>
        public bool HasSymbolSubstitution(SymbolValue symbol, SymbolPosition position)
        {
            return _originalSymbols[position._reel] != symbol;
        }
    }

    public SymbolValue _symbol;
    public int _count;
    public int _paylineIndex;
    public int[] _reelPositions;
    public int[] _symbolPositions;
    public double _payOut;

    /// <summary>
    /// What the payout was multiplied by (wild multipliers, free spin extras).
    /// </summary>
    public int _multiplier = 1;

    /// <summary>
    /// How the result's symbols lie.
    /// </summary>
    public PaylineResultMatchType _match;

    /// <summary>
    /// The cells that make the win when they are not the payline's path; empty for a payline win.
    /// </summary>
    public List<SymbolPosition> _realSymbolPositions = new List<SymbolPosition>();
    public ProcessPaylineData _processPaylineData;
}
