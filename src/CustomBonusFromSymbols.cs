using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Symbols of the given kinds on a spin's board fill a bar and gather a bonus: each one adds its
/// share of the bar and credits as a multiple of the bet. A full bar wins the bonus game, which pays
/// what was gathered (ResetBonusAmount); the symbols past a full bar start the next one. Both
/// amounts are kept in the save.
/// </summary>
public sealed class CustomBonusFromSymbols : CustomMechanics
{
	public const string AMOUNT_KEY = "BONUS_FROM_SYMBOLS_AMOUNT";
	public const string PROGRESS_KEY = "BONUS_FROM_SYMBOLS_PROGRESS";

	public List<SymbolValue> _symbols = new List<SymbolValue>();
	public int _symbolsToFill = 10;
	public float _creditsPerSymbol = 0.5f;

	/// <summary>
	/// Where the last spin's symbols are on the board.
	/// </summary>
	[HideInInspector] public List<SymbolPosition> _symbolsPositions = new List<SymbolPosition>();

	public double _bonusAmount
	{
		get { return DataPersister.instance._data.genericKeyValueCollection.GetDoubleOrDefault(AMOUNT_KEY, 0d); }
		private set { DataPersister.instance._data.genericKeyValueCollection.SafeSet(AMOUNT_KEY, value); }
	}

	public float _progressPercent
	{
		get { return (float)DataPersister.instance._data.genericKeyValueCollection.GetDoubleOrDefault(PROGRESS_KEY, 0d); }
		private set { DataPersister.instance._data.genericKeyValueCollection.SafeSet(PROGRESS_KEY, value); }
	}

	protected override void Init()
	{
		_model.OnPostProcessSpinResults += OnPostProcessSpinResults;
	}

	public override void Unload()
	{
		_model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
	}

	public void ResetBonusAmount()
	{
		_bonusAmount = 0d;
	}

	void OnPostProcessSpinResults(List<PaylineResult> paylines, SpinResultSummary summary, SymbolSpriteData[][] board)
	{
		_symbolsPositions.Clear();
		if (_model._inReelEditMode)
		{
			return;
		}
		for (int i = 0; i < board.Length; i++)
		{
			for (int j = 0; j < board[i].Length; j++)
			{
				if (_symbols.Contains(board[i][j]._symbolValue))
				{
					_symbolsPositions.Add(new SymbolPosition(i, j));
				}
			}
		}
		int count = _symbolsPositions.Count;
		if (count == 0)
		{
			return;
		}

		// E.g. 3 symbols at 0.5 per symbol and bet 100 add 150; with 10 to fill they add 0.3 of the bar.
		_bonusAmount += count * _creditsPerSymbol * _model._lastBetAmount;
		float progress = _progressPercent + (float)count / _symbolsToFill;
		if (progress >= 1f)
		{
			summary._minigamePlays = 1;
			progress -= 1f;
		}
		_progressPercent = progress;
		FC.Debug.LogFormat("BonusFromSymbols: {0} symbols, bonus {1}, bar {2:0.##}{3}", count, _bonusAmount, progress, summary._minigamePlays > 0 ? ", full: bonus game" : string.Empty);
	}
}
