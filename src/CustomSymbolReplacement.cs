/*
 * Swaps placeholder special symbols on the reels for concrete symbols, with a new mapping chosen
 * before each final board is generated. Init registers the placeholder keys in _overrideSymbols
 * from a text asset, the inspector weights or the group table, and builds weighted bags unless
 * server spins are in use. GenerateNewMysts then refills the mapping values, either from the
 * current server spin or from draws on those bags. OnReelSpecialSymbol reads the mapping whenever
 * the model resolves a special symbol. Init must run before any generation, and replays keep the
 * previous mapping.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using URandom;
using UnityEngine;

public sealed class CustomSymbolReplacement : CustomMechanics
{
    /// <summary>
    /// Rows of three word tokens: special symbol, replacement and integer weight. When this asset
    /// is assigned it is used instead of _globalWeights.
    /// </summary>
    public TextAsset _SymbolReplacementData;
    public SymbolReplacementWeight[] _globalWeights;

    /// <summary>
    /// Selects group mode, where one weighted group supplies the replacements for SP1, SP2 and so
    /// on together, instead of a separate draw for each symbol.
    /// </summary>
    public bool _useGroupWeights = false;
    public Weights[] _groupWeights;

    /// <summary>
    /// Current mapping from each registered special symbol to its replacement; every key starts as
    /// None and gets a value on each GenerateNewMysts.
    /// </summary>
    private Dictionary<SymbolValue, SymbolValue> _overrideSymbols;
    /// <summary>
    /// One weighted bag per special symbol; it stays null in group mode and in server-spin mode.
    /// </summary>
    private Dictionary<SymbolValue, ShuffleBagCollection<SymbolValue>> _shuffleBags;
    /// <summary>
    /// Null in server-spin mode, where the server supplies the replacements instead.
    /// </summary>
    private ShuffleBagCollection<Weights> _groupBag;

    /// <summary>
    /// Built only in server-spin mode: the keys in sort order, matched position by position to the
    /// replacement array the server sends.
    /// </summary>
    private List<SymbolValue> _sortedReplacements;

    protected override void Init()
    {
        _overrideSymbols = new Dictionary<SymbolValue, SymbolValue>();
        if (_useGroupWeights)
        {
            _groupBag = ServerSpinsManager.UseServerSpins ? null : new ShuffleBagCollection<Weights>(_brain._rnd._rand);
            InitGroups();
        }
        else
        {
            _shuffleBags = ServerSpinsManager.UseServerSpins ? null : new Dictionary<SymbolValue, ShuffleBagCollection<SymbolValue>>();
            if (_SymbolReplacementData != null)
            {
                InitTextData(_SymbolReplacementData.text);
            }
            else
            {
                for (int i = 0, cnt = _globalWeights.Length; i < cnt; i++)
                {
                    AddGlobalWeightsData(_globalWeights[i]._specialSymbolToReplace, _globalWeights[i]._replacementSymbol, _globalWeights[i]._weight);
                }
            }
        }
        
        if (ServerSpinsManager.UseServerSpins)
        {
            // Sorting gives a key order that does not depend on the order the keys were added, so
            // index i of the server array always maps to the same symbol.
            _sortedReplacements = new List<SymbolValue>(_overrideSymbols.Keys);
            _sortedReplacements.Sort();
        }

        // The mapping is regenerated before final board generation, and each special symbol the
        // model resolves on a reel is then rewritten through it.
        _model.OnBeforeFinalBoardGeneration += ModelOnBoardGeneration;
        _model.OnReelSpecialSymbol += OnReelSpecialSymbol;
    }

    public override void Unload()
    {
        _model.OnBeforeFinalBoardGeneration -= ModelOnBoardGeneration;
        _model.OnReelSpecialSymbol -= OnReelSpecialSymbol;
    }

    private void OnReelSpecialSymbol( ref SymbolValue value, int reelId, int reelStripPos)
    {
        value = GetReplacement( value, reelId);
    }

    private void ModelOnBoardGeneration()
    {
        // While replaying, the previous mapping is left unchanged.
        if (!_model._symbolCollectionManagerModel._IsOrWillReplay)
        {
            GenerateNewMysts();
        }
    }

    /// <summary>
    /// The first row for oldSymbol registers the key with a None placeholder and, outside server
    /// mode, creates its own bag. Repeated rows add further entries to that bag, e.g. (SP1, Mid4,
    /// 10) then (SP1, Mid5, 30) give one SP1 bag with both entries. In server mode only the key is
    /// recorded.
    /// </summary>
    private void AddGlobalWeightsData(SymbolValue oldSymbol, SymbolValue newSymbol, int weight)
    {
        if (!_overrideSymbols.ContainsKey(oldSymbol))
        {
            if (_shuffleBags != null)
            {
                _shuffleBags.Add(oldSymbol, new ShuffleBagCollection<SymbolValue>(Brain.instance._rnd._rand));
            }
            _overrideSymbols.Add(oldSymbol, SymbolValue.None);
        }
        if (_shuffleBags != null)
        {
            _shuffleBags[oldSymbol].Add(newSymbol, weight);
        }
    }

    private void InitTextData(string data)
    {
        int counter = 0;

        string[] tokens = new string[3];

        // Each match is one run of word characters, so any non-word characters separate tokens.
        // Every third token completes a row, and a trailing incomplete row is dropped. A
        // non-numeric weight makes int.Parse throw.
        foreach (System.Text.RegularExpressions.Match match in Regex.Matches(data, @"(\w+)(?:[\t\n\r]*)"))
        {
            tokens[counter] = match.Groups[1].Value;
            counter++;
            if (counter == 3)
            {
                counter = 0;
                SymbolValue oldSymbol = SlotMachineSpinResolverModel.StringToSymbolValue(tokens[0]);
                SymbolValue newSymbol = SlotMachineSpinResolverModel.StringToSymbolValue(tokens[1]);
                int weight = int.Parse(tokens[2]);
                AddGlobalWeightsData(oldSymbol, newSymbol, weight);
            }
        }
    }

    /// <summary>
    /// Registers one key per replacement position across all groups, so the key count equals the
    /// longest replacements array; a group with three entries adds SP1, SP2 and SP3.
    /// </summary>
    private void InitGroups()
    {
        for(int i = 0, cnt=_groupWeights.Length; i < cnt; i++)
        {
            if (_groupBag != null)
            {
                _groupBag.Add(_groupWeights[i], _groupWeights[i].weight);
            }
            SymbolValue[] replacements = _groupWeights[i].replacements;
            for (int j = 0; j < replacements.Length; j++)
            {
                SymbolValue specialSymbol = GetSpecialSymbol(j + 1);
                if (!_overrideSymbols.ContainsKey(specialSymbol))
                {
                    _overrideSymbols.Add(specialSymbol, SymbolValue.None);
                }
            }
        }
    }

    /// <summary>
    /// Looks up the symbol named SP followed by the number, e.g. 2 gives SP2.
    /// </summary>
    private SymbolValue GetSpecialSymbol(int number)
    {
        return SlotMachineSpinResolverModel.StringToSymbolValue("SP"+number);
    }

    /// <summary>
    /// In server mode, fromServer[i] is copied onto the i-th sorted key, so the server array must
    /// be at least as long as the key count.
    /// </summary>
    public void GenerateNewMysts()
    {
        if (ServerSpinsManager.UseServerSpins)
        {
            SymbolValue[] fromServer = ServerSpinsManager.GetCurrentSpin()._symbolReplacements;
            for (int i = 0, cnt = _sortedReplacements.Count; i < cnt; i++)
            {
                _overrideSymbols[_sortedReplacements[i]] = fromServer[i];
            }
        }
        else
        {
            if (_useGroupWeights)
            {
                // A single draw picks a whole group, and position i goes to SP(i+1). If the drawn
                // group is shorter than the longest group, the higher SP keys keep their earlier
                // values.
                SymbolValue[] repl = _groupBag.Next().replacements;
                for (int i = 0, cnt = repl.Length; i < cnt; i++)
                {
                    SymbolValue specialSymbol = GetSpecialSymbol(i + 1);
                    _overrideSymbols[specialSymbol] = repl[i];
                }
            }
            else
            {
                foreach (KeyValuePair<SymbolValue, ShuffleBagCollection<SymbolValue>> entry in _shuffleBags)
                {
                    // Each special symbol draws independently from its own bag.
                    SymbolValue repl = entry.Value.Next();
                    _overrideSymbols[entry.Key] = repl;
                }
            }

            // In the case of multiple key-value pairs instead of setting a symbol directly to another key symbol
            // we cascade it down to the final value
            // 6 -> 4 -> 2 = 6 -> 2 && 4 -> 2
            // 1 -> 4 -> 5 = 1 -> 5 && 4 -> 5
            if (_shuffleBags != null)
            {
                // Runs only in per-symbol mode. Each key follows one link, using the value its
                // target key holds at that point in the enumeration.
                foreach (KeyValuePair<SymbolValue, ShuffleBagCollection<SymbolValue>> entry in _shuffleBags)
                {
                    if (_overrideSymbols.ContainsKey(_overrideSymbols[entry.Key]))
                    {
                        _overrideSymbols[entry.Key] = _overrideSymbols[_overrideSymbols[entry.Key]];
                    }
                }
            }
        }
        // Logs every mapping after each refresh, whichever branch produced it.
        foreach (KeyValuePair<SymbolValue, SymbolValue> entry in _overrideSymbols)
        {
            FC.Debug.Log("CustomSymbolReplacement: " + entry.Key + " -> " + entry.Value);
        }
    }

    /// <summary>
    /// Returns the mapped value, which is None until the first GenerateNewMysts. An unregistered
    /// symbol is logged as an error and passed through unchanged.
    /// </summary>
    private SymbolValue GetReplacement(SymbolValue old, int reel)
    {
        if (_overrideSymbols.ContainsKey(old))
        {
            return _overrideSymbols[old];
        }
        FC.Debug.LogError("CustomSymbolReplacement.GetReplacement: No Replacement found for "+old);
        return old;
    }

    [System.Serializable]
    public class Weights
    {
        public int weight;
        public SymbolValue[] replacements;
    }

    [System.Serializable]
    public class SymbolReplacementWeight
    {
        public SymbolValue _specialSymbolToReplace;
        public SymbolValue _replacementSymbol;
        public int _weight;
    }
}
