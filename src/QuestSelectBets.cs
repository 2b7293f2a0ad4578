using System;
using UnityEngine;

/// <summary>
/// The bet choice on the quest overview screen.
/// </summary>
public class QuestSelectBets : MonoBehaviour
{
	public void Init(Quest quest, QuestOverviewScreen screen)
	{
		throw new NotImplementedException();
	}
}
