using System.Collections.Generic;

/// <summary>
/// A spin's board with its payline results and summary, as the reel spin conditions read it.
/// </summary>
public class FullSpinData
{
    public SpinResultSummary _summary;
    public List<PaylineResult> _paylineResults;
    public SymbolSpriteData[][] _board;

    public FullSpinData(SpinResultSummary summary, List<PaylineResult> paylineResults, SymbolSpriteData[][] board)
    {
        _summary = summary;
        _paylineResults = paylineResults;
        _board = board;
    }
}
