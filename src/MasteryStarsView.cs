using System;
using UnityEngine;

/// <summary>
/// The mastery stars shown on a lobby card.
/// </summary>
public class MasteryStarsView : MonoBehaviour
{
	public void SetUpLobbyCardPrefab(string themeId)
	{
		throw new NotImplementedException();
	}
}
