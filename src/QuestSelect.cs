using System;
using UnityEngine;

/// <summary>
/// The quest choice on the quest overview screen: the quest at each difficulty (Silver, Gold,
/// Diamond), with its goal, minimum bet and coin reward; a difficulty the player's level has not
/// unlocked shows locked.
/// </summary>
public class QuestSelect : MonoBehaviour
{
	[Serializable]
	public class Tier
	{
		public TextBoxProxy _name;
		public TextBoxProxy _goal;
		public TextBoxProxy _minBet;
		public TextBoxProxy _reward;
		public GameObject _locked;
	}

	public Tier[] _tiers = new Tier[0];

	public void Init(Quest quest, QuestOverviewScreen screen)
	{
		int maxStars = QuestManager.instance.GetMaxStarsForLevel(quest._level);
		for (int i = 0; i < _tiers.Length; i++)
		{
			Tier tier = _tiers[i];
			tier._name.text = Quest.GetDifficultyText(i);
			tier._goal.text = quest.GetInstructionTextSimple(i);
			tier._minBet.text = HelperMethods.ConvertToShortNumberNotation(quest.GetBetAmount(i));
			tier._reward.text = quest._rewards[i].ToString("N0");
			tier._locked.SetActive(i >= maxStars);
		}
	}
}
