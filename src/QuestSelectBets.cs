using System;
using UnityEngine;

/// <summary>
/// The bet choice on the quest overview screen: one row per bet-bonus level the quest offers, the
/// bet that reaches it and the extra quest progress it gives.
/// </summary>
public class QuestSelectBets : MonoBehaviour
{
	[Serializable]
	public class Row
	{
		public GameObject _root;
		public TextBoxProxy _bet;
		public TextBoxProxy _bonus;
	}

	public Row[] _rows = new Row[0];

	public void Init(Quest quest, QuestOverviewScreen screen)
	{
		var questManager = QuestManager.instance;
		var model = SlotMachine.instance._model;
		int minBetIndex = model.GetBetIndexForAmount(quest.GetMinBet());
		// A quest without the bet bonus has one row: its minimum bet.
		int levels = quest.ShouldApplyBonusPercent() ? questManager.NumBonusLevelsAvailable(quest) : 1;

		for (int i = 0; i < _rows.Length; i++)
		{
			Row row = _rows[i];
			row._root.SetActive(i < levels);
			if (i >= levels)
			{
				continue;
			}

			var level = questManager._progressLevels[i];
			int betIndex = Math.Min(minBetIndex + level._baseBetIndex, model._betAmounts.Length - 1);
			row._bet.text = HelperMethods.ConvertToShortNumberNotation(model._betAmounts[betIndex]);
			row._bonus.text = string.Format("+{0:N0}%", (level.GetBonusPercent(minBetIndex, betIndex) - 1f) * 100f);
		}
	}
}
