/*
 * After spin results are post-processed, builds a per-reel grid of the visible cells that took
 * part in a win, which other code reads through _state. A cell is 0 when unused and 1 when part of
 * a win. It is 2 for every position of a three-count win of the special symbols. Init and Unload
 * pair the subscription to the model event.
 */
using System.Collections.Generic;

public sealed class CustomAnimationsBoardState : CustomMechanics
{
    public int[][] _state { get; private set; }

    public static List<SymbolValue> _specialWinSymbols = new List<SymbolValue>()
    {
        SymbolValue.Hi_Scatter,
        SymbolValue.Hi_Wild
    };

    protected override void Init()
    {
        _model.OnPostProcessSpinResults += ModelOnPostProcessSpinResults;
    }

    public override void Unload()
    {
        _model.OnPostProcessSpinResults -= ModelOnPostProcessSpinResults;
    }

    private void ModelOnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
    {
        ReelsConfig reelsConfig = _model._reelsConfig;
        _state = new int[reelsConfig._NumReels][];
        for (int i = 0; i < reelsConfig._NumReels; i++)
        {
            int numSymbolsVisible = reelsConfig._Reels[i]._NumSymbolsVisible;
            _state[i] = new int[numSymbolsVisible];
            for (int j = 0; j < numSymbolsVisible; j++)
            {
                _state[i][j] = 0;
            }
        }

        // Results that list real symbol positions mark those cells 1 directly; the others are
        // walked through their parallel reel and row arrays.
        foreach (var payLine in results)
        {
            if (payLine._realSymbolPositions.Count == 0)
            {
                for (int i = 0; i < payLine._symbolPositions.Length; i++)
                {
                    if (_specialWinSymbols.Contains(payLine._symbol) && payLine._count == 3)
                    {
                        _state[payLine._reelPositions[i]][payLine._symbolPositions[i]] = 2;
                    }

                    // A cell already set to 2 keeps that value; in-a-row wins mark only their
                    // first _count positions, e.g. a count of 3 marks the positions at indices 0
                    // to 2.
                    if (_state[payLine._reelPositions[i]][payLine._symbolPositions[i]] != 2
                        && payLine._match == PaylineResultMatchType.InARow && i < payLine._count)
                    {
                        _state[payLine._reelPositions[i]][payLine._symbolPositions[i]] = 1;
                    }
                }
            }
            else
            {
                foreach (var p in payLine._realSymbolPositions)
                {
                    _state[p._reel][p._position] = 1;
                }
            }
        }
    }
}
