/*
 * Replaces the placeholder symbol Hi_Special1 with a symbol chosen for each reel, renewed before
 * each final board generation. GenerateNewMysts fills one symbol per reel from one of three
 * sources: a debug-forced value, the current server spin, or a weighted pass. In the weighted pass
 * a global draw is overlaid by multi-reel and then per-reel overrides. OnReelSpecialSymbol reads
 * that array, except that positions off the final board can take a per-reel value pushed by
 * ReelSpinManager through SetRsmOverride. Init must run before board generation, and Unload
 * detaches the handlers it attached.
 */
using FC;
using URandom;
using UnityEngine;
using System.Collections.Generic;
using System;

public class CustomSymbolReplacementPerReel : CustomMechanics
{
    /// <summary>
    /// Only this symbol is rewritten; any other special symbol is logged as an error and left as it
    /// is.
    /// </summary>
    public const SymbolValue REPLACEABLE_SYMBOL_VALUE = SymbolValue.Hi_Special1;

    public SymbolValueWeightPair[] _globalWeights;
    /// <summary>
    /// One entry per reel; its length sets the size of the generated per-reel symbol array.
    /// </summary>
    public WeightsPerReel[] _weightsPerReel;
    /// <summary>
    /// Applied after the global draw in array order, so a later entry wins on reels it shares with
    /// an earlier one.
    /// </summary>
    public MultiReelOverride[] _multiReelOverrides;

    /// <summary>
    /// Generated symbol for each reel, read by OnReelSpecialSymbol.
    /// </summary>
    private SymbolValue[] _perReelOverrideSymbols = null;
    private ShuffleBagCollection<SymbolValue> _globalShufflebag;
    /// <summary>
    /// Null for any reel that has no weights.
    /// </summary>
    private ShuffleBagCollection<SymbolValue>[] _perReelShuffleBags;
    /// <summary>
    /// Recreated on every board generation, so values set by SetRsmOverride last only until the
    /// next one.
    /// </summary>
    private SymbolValue[] _rsmOverrideSymbols;
    /// <summary>
    /// END_ENUM is the sentinel meaning no symbol is forced.
    /// </summary>
    private SymbolValue _debugForceSymbol = SymbolValue.END_ENUM;

    [Serializable]
    public class WeightsPerReel
    {
        /// <summary>
        /// Compared with UnityEngine.Random.value: 0.25 replaces the reel's symbol on about a
        /// quarter of spins, and 0 never does.
        /// </summary>
        public float _chanceToOverride;
        public SymbolValueWeightPair[] _weights;
    }

    [Serializable]
    public class MultiReelOverride
    {
        public float _chanceToOverride;
        /// <summary>
        /// Each index must be below the length of _weightsPerReel.
        /// </summary>
        public int[] _reelIndexes;
        public SymbolValue _symbolValue;
    }

    protected override void Init()
    {
        _globalShufflebag = new ShuffleBagCollection<SymbolValue>(_brain._rnd._rand);
        for (int i = 0, cnt = _globalWeights.Length; i < cnt; i++)
        {
            _globalShufflebag.Add(_globalWeights[i]._symbolValue, _globalWeights[i]._weight);
        }

        // Create Reel Bags.
        int reelCount = _weightsPerReel.Length;
        _perReelOverrideSymbols = new SymbolValue[reelCount];
        _perReelShuffleBags = new ShuffleBagCollection<SymbolValue>[reelCount];
        for (int i = 0; i < reelCount; i++)
        {
            // A reel with no weights gets no bag, so its _chanceToOverride must be 0.
            if (_weightsPerReel[i]._weights.Length > 0)
            {
                _perReelShuffleBags[i] = new ShuffleBagCollection<SymbolValue>(_brain._rnd._rand);
                for (int j = 0, cnt = _weightsPerReel[i]._weights.Length; j < cnt; j++)
                {
                    SymbolValue symbolValue = _weightsPerReel[i]._weights[j]._symbolValue;
                    int weight = _weightsPerReel[i]._weights[j]._weight;
                    _perReelShuffleBags[i].Add(symbolValue, weight);
                }
            }
        }

        // Register callbacks.
        _model.OnBeforeFinalBoardGeneration += ModelOnBoardGeneration;
        _model.OnReelSpecialSymbol += OnReelSpecialSymbol;
        // The per-reel hook is attached only when a ReelSpinManager exists at Init, and Unload
        // applies the same check.
        if (ReelSpinManager.instance != null)
        {
            ReelSpinManager.instance.OnPerReelReplacement += SetRsmOverride;
        }

        // Add the 2nd page debug buttons.
        OptionsScreenDebugButtons._debugButtonsSecondPageOverride += AddDebugButtons;
        _debugForceSymbol = SymbolValue.END_ENUM;
    }

    public override void Unload()
    {
        _model.OnBeforeFinalBoardGeneration -= ModelOnBoardGeneration;
        _model.OnReelSpecialSymbol -= OnReelSpecialSymbol;
        if (ReelSpinManager.instance != null)
        {
            ReelSpinManager.instance.OnPerReelReplacement -= SetRsmOverride;
        }
        OptionsScreenDebugButtons._debugButtonsSecondPageOverride -= AddDebugButtons;
    }

    /// <summary>
    /// Adds buttons that force one of four mid symbols onto every reel until reset; each label
    /// shows the symbol collection's display name.
    /// </summary>
    private void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        var syCol = _model._symbolCollectionManagerModel;

        buttons.Add(debug.AddButton("Set Stacked Symbol: " + syCol.GetNameForSymbolId(SymbolValue.Mid7), () =>
        {
            _debugForceSymbol = SymbolValue.Mid7;
        }));
        buttons.Add(debug.AddButton("Set Stacked Symbol: " + syCol.GetNameForSymbolId(SymbolValue.Mid6), () =>
        {
            _debugForceSymbol = SymbolValue.Mid6;
        }));
        buttons.Add(debug.AddButton("Set Stacked Symbol: " + syCol.GetNameForSymbolId(SymbolValue.Mid5), () =>
        {
            _debugForceSymbol = SymbolValue.Mid5;
        }));
        buttons.Add(debug.AddButton("Set Stacked Symbol: " + syCol.GetNameForSymbolId(SymbolValue.Mid4), () =>
        {
            _debugForceSymbol = SymbolValue.Mid4;
        }));
        buttons.Add(debug.AddButton("Reset Stacked Symbol", () =>
        {
            _debugForceSymbol = SymbolValue.END_ENUM;
        }));
    }

    /// <summary>
    /// The array is allocated only in ModelOnBoardGeneration, so this must be called after a board
    /// generation has started, with reelId below the model's reel count.
    /// </summary>
    public void SetRsmOverride(int reelId, SymbolValue sv)
    {
        _rsmOverrideSymbols[reelId] = sv;
    }

    private void OnReelSpecialSymbol(ref SymbolValue value, int reelId, int reelStripPos)
    {
        if (value == REPLACEABLE_SYMBOL_VALUE)
        {
            // A pushed value applies only off the final board and only when it is not None;
            // final-board positions always use the generated symbol.
            if (_rsmOverrideSymbols != null && !_model._symbolCollectionManagerModel.IsPositionOnFinalBoard(reelId, reelStripPos) && _rsmOverrideSymbols[reelId] != SymbolValue.None)
            {
                value = _rsmOverrideSymbols[reelId];
            }
            else
            {
                value = _perReelOverrideSymbols[reelId];
            }
        }
        else
        {
            UnityEngine.Debug.LogError("CustomSymbolReplacementPerReel.OnReelSpecialSymbol: Symbol not supported:" + value);
        }
    }

    private void ModelOnBoardGeneration()
    {
        // A fresh array drops any values pushed during the previous spin.
        _rsmOverrideSymbols = new SymbolValue[_model._reelsConfig._NumReels];
        // If the spin result includes a replay, don't generate new Sandgrids since we're replaying an existing one.
        if (!_model._symbolCollectionManagerModel._IsOrWillReplay)
        {
            GenerateNewMysts();
        }
    }

    public void GenerateNewMysts()
    {
        // Records which branch produced the symbols, for the log line at the end.
        int path = 0;

        if (_debugForceSymbol != SymbolValue.END_ENUM)
        {
            path = 1;
            // Debug forcing takes priority over server spins and puts the same symbol on every
            // reel.
            for (int i=0, cnt = _perReelOverrideSymbols.Length; i < cnt; i++)
            {
                _perReelOverrideSymbols[i] = _debugForceSymbol;
            }
        }
        else if (ServerSpinsManager.UseServerSpins)
        {
            path = 2;
            SymbolValue[] fromServer = ServerSpinsManager.GetCurrentSpin()._symbolReplacements;
            // Copies as many entries as the server sends, and reels beyond that keep their
            // previous values. The server array must be no longer than the reel count.
            for (int i = 0, cnt = fromServer.Length; i < cnt; i++)
            {
                _perReelOverrideSymbols[i] = fromServer[i];
            }
        }
        else
        {
            path = 3;
            // One global draw sets the base symbol for every reel.
            SymbolValue symbolValue = _globalShufflebag.Next();
            for (int i = 0, cnt = _weightsPerReel.Length; i < cnt; i++)
            {
                _perReelOverrideSymbols[i] = symbolValue;
            }

            for (int i = 0, cnt = _multiReelOverrides.Length; i < cnt; i++)
            {
                var item = _multiReelOverrides[i];
                // The chances use UnityEngine.Random, while the bags draw from the brain's
                // generator.
                if (UnityEngine.Random.value < item._chanceToOverride)
                {
                    var reelIndexes = item._reelIndexes;
                    for (int j = 0, cnt2 = reelIndexes.Length; j < cnt2; j++)
                    {
                        _perReelOverrideSymbols[reelIndexes[j]] = item._symbolValue;
                    }
                }
            }

            for (int i = 0, cnt = _weightsPerReel.Length; i < cnt; i++)
            {
                // Per-reel draws run last, so they overwrite both the global and the multi-reel
                // values on that reel.
                if (UnityEngine.Random.value < _weightsPerReel[i]._chanceToOverride)
                {
                    _perReelOverrideSymbols[i] = _perReelShuffleBags[i].Next();
                }
            }
        }
        // Logs the branch number and the final symbol for each reel.
        FC.Debug.Log("CustomSymbolReplacementPerReel: path " + path + ", " + string.Join(" ", _perReelOverrideSymbols));
    }
}
