using System;
using System.Collections.Generic;
using URandom;

/// <summary>
/// Wilds that multiply the wins they are part of: each wild on a board gets a multiplier drawn by
/// the weights (the free spin weights on every free spin), once per board of the spin (the
/// boards drawn for it keep theirs), and a payline win through wilds pays times all of their
/// multipliers.
/// </summary>
public class WildsMultiplier : CustomMechanics
{
    [Serializable]
    public class MultiplierWeight
    {
        public int _multiplier;
        public int _weight;
    }

    /// <summary>
    /// A wild on the board and the multiplier it got.
    /// </summary>
    public class Wild
    {
        public SymbolPosition _position;
        public int _multiplier;
    }

    public MultiplierWeight[] _weights = new MultiplierWeight[0];
    public MultiplierWeight[] _freeSpinWeights = new MultiplierWeight[0];

    /// <summary>
    /// A win of the last board was multiplied.
    /// </summary>
    public bool _triggered;
    public List<Wild> _wilds = new List<Wild>();

    Dictionary<SymbolSpriteData[][], List<Wild>> _drawn = new Dictionary<SymbolSpriteData[][], List<Wild>>();
    ShuffleBagCollection<int> _bag;
    ShuffleBagCollection<int> _freeSpinBag;

    protected override void Init()
    {
        _bag = Bag(_weights);
        _freeSpinBag = _freeSpinWeights.Length > 0 ? Bag(_freeSpinWeights) : _bag;
        _model.OnBeforeFinalBoardGeneration += _drawn.Clear;
    }

    public override void Unload()
    {
        _model.OnBeforeFinalBoardGeneration -= _drawn.Clear;
    }

    ShuffleBagCollection<int> Bag(MultiplierWeight[] weights)
    {
        ShuffleBagCollection<int> bag = new ShuffleBagCollection<int>(_brain._rnd._rand);
        foreach (MultiplierWeight weight in weights)
        {
            bag.Add(weight._multiplier, weight._weight);
        }
        return bag;
    }

    /// <summary>
    /// Multiplies the payline results of the final board through its wilds. The spin's type tells a
    /// free spin: numFreeSpins, the free spins left, is already counted down (0 on the last one).
    /// </summary>
    public void ApplyMultiplier(SlotMachineSpinResolverModel.RawSpinResults rawSpinResults, int numFreeSpins)
    {
        SymbolSpriteData[][] board = _model._symbolCollectionManagerModel._finalBoard;
        if (!_drawn.TryGetValue(board, out _wilds))
        {
            _drawn[board] = _wilds = DrawWilds(board, _model._spinType == SlotMachineModel.SpinType.FreeSpin ? _freeSpinBag : _bag);
        }

        _triggered = false;
        foreach (List<PaylineResult> results in rawSpinResults._paylines)
        {
            foreach (PaylineResult result in results)
            {
                int multiplier = 1;
                for (int i = 0; i < result._count; i++)
                {
                    Wild wild = _wilds.Find(w => w._position._reel == result._reelPositions[i] && w._position._position == result._symbolPositions[i]);
                    if (wild != null)
                    {
                        multiplier *= wild._multiplier;
                    }
                }
                if (multiplier > 1)
                {
                    result._payOut *= multiplier;
                    result._multiplier *= multiplier;
                    _triggered = true;
                }
            }
        }
    }

    List<Wild> DrawWilds(SymbolSpriteData[][] board, ShuffleBagCollection<int> bag)
    {
        List<Wild> wilds = new List<Wild>();
        for (int reel = 0; reel < board.Length; reel++)
        {
            for (int row = 0; row < board[reel].Length; row++)
            {
                if (board[reel][row]._symbolValue == SymbolValue.Hi_Wild)
                {
                    wilds.Add(new Wild { _position = new SymbolPosition(reel, row), _multiplier = bag.Size > 0 ? bag.Next() : 1 });
                }
            }
        }
        if (wilds.Count > 0)
        {
            FC.Debug.Log("WildsMultiplier: " + string.Join(", ", wilds.ConvertAll(w => "x" + w._multiplier + " at " + w._position._reel + "," + w._position._position)));
        }
        return wilds;
    }
}
