using System;
using UnityEngine;

/// <summary>
/// The quest choice on the quest overview screen.
/// </summary>
public class QuestSelect : MonoBehaviour
{
	public void Init(Quest quest, QuestOverviewScreen screen)
	{
		throw new NotImplementedException();
	}
}
