using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Resolves a spin's board into its results. A payline pays for its first symbol and the ones like
/// it that follow from the first reel, wilds standing in for any symbol but scatters and bonuses;
/// a run of wilds alone pays as wilds when that pays more. Paytable amounts are per line bet (the
/// bet shared among the paylines). Scatters pay anywhere on the board, times the whole bet.
/// </summary>
public class SlotMachineSpinResolverModel
{
    /// <summary>
    /// The candidate results of each payline, before the best of each is kept, and the scatter win.
    /// </summary>
    public class RawSpinResults
    {
        public List<List<PaylineResult>> _paylines = new List<List<PaylineResult>>();
        public List<PaylineResult> _scatter = new List<PaylineResult>();
    }

    /// <summary>
    /// Each payline's row on each reel.
    /// </summary>
    public int[][] _paylines;

    /// <summary>
    /// What 1, 2, 3... of a symbol pay, index 0 for one.
    /// </summary>
    public Dictionary<SymbolValue, double[]> _paytable = new Dictionary<SymbolValue, double[]>();

    /// <summary>
    /// A symbol by its name; special symbols also by their short names (SP1 for Hi_Special1).
    /// </summary>
    public static SymbolValue StringToSymbolValue(string name)
    {
        if (System.Text.RegularExpressions.Regex.IsMatch(name, @"^SP\d+$"))
        {
            name = "Hi_Special" + name.Substring(2);
        }
        SymbolValue value;
        return Enum.TryParse(name, out value) ? value : SymbolValue.None;
    }

    /// <summary>
    /// A payline file: one line a payline, its row (0 at the top) on each reel split by tabs.
    /// </summary>
    public void LoadPaylines(TextAsset file)
    {
        List<int[]> paylines = new List<int[]>();
        foreach (string line in file.text.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries))
        {
            paylines.Add(Array.ConvertAll(line.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries), int.Parse));
        }
        _paylines = paylines.ToArray();
    }

    /// <summary>
    /// A paytable: one line a symbol, its name then what 1, 2, 3... of it pay, split by tabs.
    /// </summary>
    public void LoadPaytable(TextAsset file)
    {
        _paytable.Clear();
        foreach (string line in file.text.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] fields = line.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries);
            double[] pays = new double[fields.Length - 1];
            for (int i = 1; i < fields.Length; i++)
            {
                pays[i - 1] = double.Parse(fields[i], System.Globalization.CultureInfo.InvariantCulture);
            }
            _paytable[StringToSymbolValue(fields[0])] = pays;
        }
    }

    double GetPay(SymbolValue symbol, int count)
    {
        double[] pays;
        return count > 0 && _paytable.TryGetValue(symbol, out pays) && count <= pays.Length ? pays[count - 1] : 0d;
    }

    static bool IsScatter(SymbolValue value)
    {
        return value == SymbolValue.Hi_Scatter || value == SymbolValue.Hi_Bonus;
    }

    /// <summary>
    /// Every paying result of each payline, and the scatter win, for the board and bet.
    /// </summary>
    public RawSpinResults GetRawSpinResults(SymbolSpriteData[][] board, double bet)
    {
        RawSpinResults raw = new RawSpinResults();
        double lineBet = bet / _paylines.Length;
        for (int p = 0; p < _paylines.Length; p++)
        {
            List<PaylineResult> results = new List<PaylineResult>();
            SymbolValue[] symbols = new SymbolValue[board.Length];
            for (int reel = 0; reel < board.Length; reel++)
            {
                symbols[reel] = board[reel][_paylines[p][reel]]._symbolValue;
            }

            int wilds = 0;
            while (wilds < symbols.Length && symbols[wilds] == SymbolValue.Hi_Wild)
            {
                wilds++;
            }
            AddLineResult(results, p, symbols, SymbolValue.Hi_Wild, wilds, lineBet);

            if (wilds < symbols.Length && !IsScatter(symbols[wilds]))
            {
                SymbolValue symbol = symbols[wilds];
                int count = wilds;
                while (count < symbols.Length && (symbols[count] == symbol || symbols[count] == SymbolValue.Hi_Wild))
                {
                    count++;
                }
                AddLineResult(results, p, symbols, symbol, count, lineBet);
            }
            raw._paylines.Add(results);
        }

        List<int> reels = new List<int>();
        List<int> rows = new List<int>();
        for (int reel = 0; reel < board.Length; reel++)
        {
            for (int row = 0; row < board[reel].Length; row++)
            {
                if (board[reel][row]._symbolValue == SymbolValue.Hi_Scatter)
                {
                    reels.Add(reel);
                    rows.Add(row);
                }
            }
        }
        double scatterPay = GetPay(SymbolValue.Hi_Scatter, reels.Count);
        if (scatterPay > 0d)
        {
            raw._scatter.Add(new PaylineResult
            {
                _symbol = SymbolValue.Hi_Scatter,
                _count = reels.Count,
                _paylineIndex = -1,
                _reelPositions = reels.ToArray(),
                _symbolPositions = rows.ToArray(),
                _payOut = scatterPay * bet,
            });
        }
        return raw;
    }

    /// <summary>
    /// Bonus symbols anywhere on the board win the theme's bonus game, as many plays as the
    /// paytable's Hi_Bonus row gives for their count: a result that pays no coins, or null when
    /// they win no play.
    /// </summary>
    public PaylineResult GetBonusResult(SymbolSpriteData[][] board)
    {
        List<int> reels = new List<int>();
        List<int> rows = new List<int>();
        for (int reel = 0; reel < board.Length; reel++)
        {
            for (int row = 0; row < board[reel].Length; row++)
            {
                if (board[reel][row]._symbolValue == SymbolValue.Hi_Bonus)
                {
                    reels.Add(reel);
                    rows.Add(row);
                }
            }
        }
        if (GetBonusPlays(reels.Count) <= 0)
        {
            return null;
        }
        return new PaylineResult
        {
            _symbol = SymbolValue.Hi_Bonus,
            _count = reels.Count,
            _paylineIndex = -1,
            _reelPositions = reels.ToArray(),
            _symbolPositions = rows.ToArray(),
        };
    }

    public int GetBonusPlays(int bonusSymbols)
    {
        return (int)GetPay(SymbolValue.Hi_Bonus, bonusSymbols);
    }

    void AddLineResult(List<PaylineResult> results, int payline, SymbolValue[] symbols, SymbolValue symbol, int count, double lineBet)
    {
        double pay = GetPay(symbol, count);
        if (pay <= 0d)
        {
            return;
        }

        int[] reels = new int[count];
        int[] rows = new int[count];
        for (int reel = 0; reel < count; reel++)
        {
            reels[reel] = reel;
            rows[reel] = _paylines[payline][reel];
        }
        results.Add(new PaylineResult
        {
            _symbol = symbol,
            _count = count,
            _paylineIndex = payline,
            _reelPositions = reels,
            _symbolPositions = rows,
            _payOut = pay * lineBet,
            _processPaylineData = new PaylineResult.ProcessPaylineData { _originalSymbols = symbols },
        });
    }

    /// <summary>
    /// The best result of each payline (the first of equal ones), then the scatter win.
    /// </summary>
    public List<PaylineResult> GetBestResults(RawSpinResults raw)
    {
        List<PaylineResult> best = new List<PaylineResult>();
        foreach (List<PaylineResult> results in raw._paylines)
        {
            PaylineResult top = null;
            foreach (PaylineResult result in results)
            {
                if (top == null || result._payOut > top._payOut)
                {
                    top = result;
                }
            }
            if (top != null)
            {
                best.Add(top);
            }
        }
        best.AddRange(raw._scatter);
        return best;
    }
}
