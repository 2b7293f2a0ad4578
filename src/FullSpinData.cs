using System;
using System.Collections.Generic;

/// <summary>
/// A spin's board with its payline results and summary, as the reel spin conditions read it.
/// </summary>
public class FullSpinData
{
    public FullSpinData(SpinResultSummary summary, List<PaylineResult> paylineResults, SymbolSpriteData[][] board)
    {
        throw new NotImplementedException();
    }
}
