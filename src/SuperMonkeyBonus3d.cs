using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The bonus meter's game: the monkey ball rolls down to one of the goals, drawn by their weights
/// (a forced win never misses, a forced win-all takes the best goal), and wins the bonus credits
/// gathered from the symbols (CustomBonusPoints, or the bonus of CustomBonusFromSymbols) times the
/// goal's multiplier; the credits then start again from nothing.
/// </summary>
public class SuperMonkeyBonus3d : MiniGameBase
{
	public static bool _forceWin;
	public static bool _forceWinAll;

	[Serializable]
	public class Goal
	{
		public Transform _target;
		public int _multiplier;
		public int _weight;
	}

	public Goal[] _goals;
	public Transform _ball;
	public float _rollTime = 3f;
	public TextBoxProxy _winText;

	protected override void Start()
	{
		base.Start();
		CustomBonusPoints cbp = SlotMachine.instance._model.GetCustomMechanics<CustomBonusPoints>();
		CustomBonusFromSymbols fromSymbols = SlotMachine.instance._model.GetCustomMechanics<CustomBonusFromSymbols>();
		int goal = PickGoal();
		_forceWin = _forceWinAll = false;

		if (cbp != null)
		{
			_totalWinnings = cbp._credits * _goals[goal]._multiplier;
			cbp.ResetBonusCredits();
		}
		else
		{
			_totalWinnings = fromSymbols._bonusAmount * _goals[goal]._multiplier;
			fromSymbols.ResetBonusAmount();
		}
		Brain.instance._credits.AddCredits(_totalWinnings, false, CreditBalanceModel.Giver.SlotMachineWin);

		_trackingName = "SuperMonkeyBonus3d";
		_trackingVal1 = _totalWinnings;
		_trackingVal2 = _goals[goal]._multiplier;
		StartCoroutine(Roll(goal));
	}

	IEnumerator Roll(int goal)
	{
		while (_blockMinigame)
		{
			yield return null;
		}
		yield return _ball.DOMove(_goals[goal]._target.position, _rollTime).WaitForCompletion();
		ZENLANIX.Debug.LogFormat("SuperMonkeyBonus3d: the ball is in goal {0} (x{1}), won {2}", goal, _goals[goal]._multiplier, _totalWinnings);
		_winText.text = _totalWinnings.ToString("N0");
		yield return StartCoroutine(EndGame(1f, true));
	}

	int PickGoal()
	{
		int best = 0;
		URandom.ShuffleBagCollection<int> bag = new URandom.ShuffleBagCollection<int>(Brain.instance._rnd._rand);
		for (int i = 0; i < _goals.Length; i++)
		{
			if (_goals[i]._multiplier > _goals[best]._multiplier)
			{
				best = i;
			}
			if (!_forceWin || _goals[i]._multiplier > 0)
			{
				bag.Add(i, _goals[i]._weight);
			}
		}
		return _forceWinAll ? best : bag.Next();
	}
}
