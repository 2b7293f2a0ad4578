using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The symbols of the loaded theme and the boards generated from its reel strips. It also keeps
/// where each reel is on its strip, so the reels on screen take their symbols from here: a reel
/// spinning forward takes the symbol above its top one next, and once cut it lands with the final
/// board in view.
/// </summary>
public class SymbolCollectionManagerModel
{
    public event Action<SlotMachineModel.SpinType, SymbolSpriteData[][], BoardGenerationPhase> OnAfterBoardGeneration;

    /// <summary>
    /// The board the reels stop on, indexed [reel][position].
    /// </summary>
    public SymbolSpriteData[][] _finalBoard;

    /// <summary>
    /// The strip position of each reel's top row on the final board.
    /// </summary>
    public int[] _lastFinalBoardPositions;

    public bool[] _lockedReels;

    /// <summary>
    /// The strips hold blank symbols, which the reels are not left on when placed.
    /// </summary>
    public bool _usingBlankSymbols;

    /// <summary>
    /// The spin replays a board it had before (a respin holds it), so picks made for it stay.
    /// </summary>
    public bool _IsOrWillReplay;

    /// <summary>
    /// The next board is the current server spin's: its reel stops, not drawn ones.
    /// </summary>
    public bool _serverSpin;

    /// <summary>
    /// The odds forced on the next board: drawn this many more times, the best (positive) or the
    /// worst of the draws kept.
    /// </summary>
    int _forceOddsDraws;
    bool _forceOddsPositive;

    /// <summary>
    /// The win forced on the next board (drawn until it is one, at most this many times), and
    /// whether a debug button asked for it.
    /// </summary>
    const int MAX_FORCE_WIN_DRAWS = 1000;
    ForcedWinType _forceWin;
    bool _forceWinDebug;

    SymbolValue[][] _strips;
    Dictionary<SymbolValue, Symbol> _symbols = new Dictionary<SymbolValue, Symbol>();
    List<Symbol> _substitutes = new List<Symbol>();
    ReelsConfig _reelsConfig;

    /// <summary>
    /// The strip position of each reel's top symbol, hidden ones included.
    /// </summary>
    int[] _reelPos;

    /// <summary>
    /// Reads the theme's symbols and reel strips (one line a reel, its symbols from the top of the
    /// strip, split by tabs). Until the first spin the final board is what the reels show when
    /// they load, their top symbols at the theme's strip start.
    /// </summary>
    public void Load(SlotMachineThemeConfig theme)
    {
        _reelsConfig = theme._reelsConfig;
        _symbols.Clear();
        _substitutes.Clear();
        foreach (Symbol symbol in theme.GetSymbols())
        {
            _symbols[symbol._value] = symbol;
            if (Symbol.GetSymbolType(symbol._value) == SymbolType.Mid)
            {
                _substitutes.Add(symbol);
            }
        }

        List<SymbolValue[]> strips = new List<SymbolValue[]>();
        foreach (string line in theme._reelStrips.text.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries))
        {
            List<SymbolValue> strip = new List<SymbolValue>();
            foreach (string name in line.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries))
            {
                strip.Add(SlotMachineSpinResolverModel.StringToSymbolValue(name.Trim()));
            }
            strips.Add(strip.ToArray());
        }
        _strips = strips.ToArray();
        _usingBlankSymbols = strips.Exists(s => Array.IndexOf(s, SymbolValue.Blank) >= 0);

        int numReels = _strips.Length;
        _reelPos = new int[numReels];
        _lockedReels = new bool[numReels];
        _lastFinalBoardPositions = new int[numReels];
        for (int reel = 0; reel < numReels; reel++)
        {
            int start = theme._usePerReelStripStart && theme._perReelStripStart.Length > reel ? theme._perReelStripStart[reel] : theme._reelStripStart;
            _lastFinalBoardPositions[reel] = Wrap(reel, start + _reelsConfig._Reels[reel]._ExtraSymbolsTop);
        }
        _finalBoard = BoardAt(_lastFinalBoardPositions);
    }

    /// <summary>
    /// The name the theme gives the symbol: its prefab's, else the value's.
    /// </summary>
    public string GetNameForSymbolId(SymbolValue value)
    {
        Symbol symbol = GetSymbol(value);
        return symbol != null ? symbol.name : value.ToString();
    }

    /// <summary>
    /// The reel strip position is one of the reel's rows on the final board.
    /// </summary>
    public bool IsPositionOnFinalBoard(int reelId, int reelStripPosition)
    {
        return Wrap(reelId, reelStripPosition - _lastFinalBoardPositions[reelId]) < _finalBoard[reelId].Length;
    }

    public Symbol GetSymbol(SymbolValue value)
    {
        Symbol symbol;
        return _symbols.TryGetValue(value, out symbol) ? symbol : null;
    }

    /// <summary>
    /// The theme's symbol for the value, as GetSymbol; null when it has none.
    /// </summary>
    public Symbol GetSymbolForSymbolId(SymbolValue value)
    {
        return GetSymbol(value);
    }

    /// <summary>
    /// Draws a stop on every reel strip with Brain's random generator; the board is the symbols
    /// from each stop down, as many as the reel shows.
    /// </summary>
    public SymbolSpriteData[][] GenerateFinalBoard(SlotMachineModel.SpinType spinType)
    {
        int[] drawn = _serverSpin ? ServerStops() : DrawStops();
        SymbolSpriteData[][] board = null;
        if (_forceWin != ForcedWinType.None && !_serverSpin)
        {
            // A big win pays the model's big win amount or more; the best draw is kept.
            SlotMachineModel model = Brain.instance._slotMachineModel;
            double kept = Payout(model, drawn);
            board = _finalBoard;
            int draws = 1;
            for (; kept < model.bigWinAmount && draws < MAX_FORCE_WIN_DRAWS; draws++)
            {
                int[] stops = DrawStops();
                double payout = Payout(model, stops);
                if (payout > kept)
                {
                    kept = payout;
                    drawn = stops;
                    board = _finalBoard;
                }
            }
            FC.Debug.Log("SymbolCollectionManagerModel.ForceWin: " + _forceWin + (_forceWinDebug ? " (debug)" : "") + ", kept the board paying " + kept + " of " + draws + " draws");
            _forceWin = ForcedWinType.None;
            _forceOddsDraws = 0;
        }
        else if (_forceOddsDraws > 0 && !_serverSpin)
        {
            SlotMachineModel model = Brain.instance._slotMachineModel;
            double kept = Payout(model, drawn);
            board = _finalBoard;
            for (int i = 0; i < _forceOddsDraws; i++)
            {
                int[] stops = DrawStops();
                double payout = Payout(model, stops);
                if (_forceOddsPositive ? payout > kept : payout < kept)
                {
                    kept = payout;
                    drawn = stops;
                    board = _finalBoard;
                }
            }
            FC.Debug.Log("SymbolCollectionManagerModel.ForceOdds: kept the board paying " + kept + " of " + (_forceOddsDraws + 1) + " draws");
            _forceOddsDraws = 0;
        }
        Array.Copy(drawn, _lastFinalBoardPositions, drawn.Length);
        _finalBoard = board ?? BoardAt(_lastFinalBoardPositions);

        if (OnAfterBoardGeneration != null)
        {
            OnAfterBoardGeneration(spinType, _finalBoard, BoardGenerationPhase.Final);
        }
        return _finalBoard;
    }

    /// <summary>
    /// Makes the next drawn board a win of the type (the tuning's forced win, QuestsFlow's big win
    /// after a raised bet); server spins keep their boards.
    /// </summary>
    public void ForceWin(ForcedWinType type, bool debug)
    {
        FC.Debug.Log("SymbolCollectionManagerModel.ForceWin: next board a " + type + (debug ? " (debug)" : ""));
        _forceWin = type;
        _forceWinDebug = debug;
    }

    /// <summary>
    /// The next board is the best (positive) or the worst of numRespins + 1 draws.
    /// </summary>
    public void ForceOdds(bool positive, int numRespins, string segmentName)
    {
        FC.Debug.Log("SymbolCollectionManagerModel.ForceOdds: " + segmentName + (positive ? ", best of " : ", worst of ") + (numRespins + 1) + " draws");
        _forceOddsPositive = positive;
        _forceOddsDraws = numRespins;
    }

    int[] ServerStops()
    {
        int[] stops = new int[_strips.Length];
        for (int reel = 0; reel < _strips.Length; reel++)
        {
            stops[reel] = Wrap(reel, ServerSpinsManager.GetNextSetOfReelIndexes(_strips[reel].Length, reel));
        }
        return stops;
    }

    int[] DrawStops()
    {
        int[] stops = new int[_strips.Length];
        for (int reel = 0; reel < _strips.Length; reel++)
        {
            stops[reel] = Brain.instance._rnd._rand.Next(_strips[reel].Length);
        }
        return stops;
    }

    /// <summary>
    /// What a drawn board pays, resolved as the final board (the mechanics read it there).
    /// </summary>
    double Payout(SlotMachineModel model, int[] stops)
    {
        double payout = 0d;
        _finalBoard = BoardAt(stops);
        foreach (PaylineResult result in model.GetSpinResults(_finalBoard))
        {
            payout += result._payOut;
        }
        return payout;
    }

    SymbolSpriteData[][] BoardAt(int[] stops)
    {
        SymbolSpriteData[][] board = new SymbolSpriteData[_strips.Length][];
        for (int reel = 0; reel < board.Length; reel++)
        {
            board[reel] = new SymbolSpriteData[_reelsConfig._Reels[reel]._NumSymbolsVisible];
            for (int row = 0; row < board[reel].Length; row++)
            {
                board[reel][row] = GetSpriteData(reel, stops[reel] + row);
            }
        }
        return board;
    }

    SymbolSpriteData GetSpriteData(int reel, int stripPosition)
    {
        int pos = Wrap(reel, stripPosition);
        SymbolValue value = _strips[reel][pos];
        if (value.ToString().StartsWith("Hi_Special"))
        {
            value = Brain.instance._slotMachineModel.GetReelSpecialSymbol(value, reel, pos);
        }
        SymbolSpriteData data = new SymbolSpriteData(GetSymbol(value), false);
        data._symbolValue = value;
        data._reelStripPosition = pos;
        return data;
    }

    int Wrap(int reel, int position)
    {
        int length = _strips[reel].Length;
        return ((position % length) + length) % length;
    }

    int NumTotalSymbols(int reel)
    {
        return _reelsConfig._Reels[reel]._NumTotalSymbols;
    }

    /// <summary>
    /// The symbol entering the reel as it moves one symbol on: above its top when spinning forward,
    /// below its bottom when backwards. Cells of the final board come as the board has them.
    /// </summary>
    public SymbolSpriteData GetNextSymbolSpriteIdSlotDesigner(int reelId, bool backwards)
    {
        int entering;
        if (backwards)
        {
            entering = Wrap(reelId, _reelPos[reelId] + NumTotalSymbols(reelId));
            _reelPos[reelId] = Wrap(reelId, _reelPos[reelId] + 1);
        }
        else
        {
            _reelPos[reelId] = Wrap(reelId, _reelPos[reelId] - 1);
            entering = _reelPos[reelId];
        }

        int row = Wrap(reelId, entering - _lastFinalBoardPositions[reelId]);
        if (_finalBoard != null && row < _finalBoard[reelId].Length)
        {
            return _finalBoard[reelId][row];
        }
        return GetSpriteData(reelId, entering);
    }

    /// <summary>
    /// The next piece of the tall symbol the reel's last symbol belongs to.
    /// </summary>
    public SymbolSpriteData GetTallSymbolSpriteData(ReelSymbol lastSymbol)
    {
        SymbolSpriteData data = new SymbolSpriteData(GetSymbol(lastSymbol._SymbolValue), false);
        data._symbolValue = lastSymbol._SymbolValue;
        data._tallSymbolPosition = lastSymbol._TallPos;
        data._tallSymbolHeight = lastSymbol._TallSymbolHeight;
        return data;
    }

    /// <summary>
    /// A mid symbol at random, shown in place of one that cannot be shown.
    /// </summary>
    public SymbolSpriteData GetRandomSubstituteSprite()
    {
        Symbol symbol = _substitutes.Count > 0 ? _substitutes[UnityEngine.Random.Range(0, _substitutes.Count)] : null;
        return new SymbolSpriteData(symbol, true);
    }

    /// <summary>
    /// Puts the reel's top symbol at a strip position; with checkBlank a blank there is skipped.
    /// </summary>
    public void SetReelPos(int reelId, int position, bool checkBlank)
    {
        int pos = Wrap(reelId, position);
        if (checkBlank && _strips[reelId][pos] == SymbolValue.Blank)
        {
            pos = Wrap(reelId, pos + 1);
        }
        _reelPos[reelId] = pos;
    }

    /// <summary>
    /// Cuts the reel to its stop (the final board's, or overridePos): ordered, the reel is placed so
    /// that its next symbolsUntilEnd symbols run along the strip into the stop; otherwise it is put
    /// on the stop at once.
    /// </summary>
    public bool SetOrderedReelPos(int reelId, int symbolsUntilEnd, bool ordered, int overridePos = -1)
    {
        int stop = overridePos >= 0 ? overridePos : _lastFinalBoardPositions[reelId];
        int top = stop - _reelsConfig._Reels[reelId]._ExtraSymbolsTop;
        _reelPos[reelId] = Wrap(reelId, ordered ? top + symbolsUntilEnd : top);
        return true;
    }

    /// <summary>
    /// The board the reels show becomes the final board (reels placed by hand in edit mode).
    /// </summary>
    public void SaveReelPositions()
    {
        for (int reel = 0; reel < _strips.Length; reel++)
        {
            _lastFinalBoardPositions[reel] = GetCurrentReelIndex(reel);
        }
        _finalBoard = BoardAt(_lastFinalBoardPositions);
    }

    /// <summary>
    /// The strip position of the reel's top row in view.
    /// </summary>
    public int GetCurrentReelIndex(int reelId)
    {
        return Wrap(reelId, _reelPos[reelId] + _reelsConfig._Reels[reelId]._ExtraSymbolsTop);
    }

    public int GetReelLength(int reelId)
    {
        return _strips[reelId].Length;
    }
}
