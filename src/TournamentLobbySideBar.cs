using System;
using UnityEngine;

/// <summary>
/// The tournament side bar of the lobby.
/// </summary>
public class TournamentLobbySideBar : MonoBehaviour
{
	public static TournamentLobbySideBar instance;

	void Awake()
	{
		instance = this;
	}

	public void ShowExpanded(bool expanded)
	{
		throw new NotImplementedException();
	}
}
