using System;
using UnityEngine;

/// <summary>
/// The lobby map, loaded after the lobby when the footprint names one.
/// </summary>
public class UILobbyMap : MonoBehaviour
{
	public static UILobbyMap instance;

	/// <summary>
	/// Set when a level up should be shown on the map the next time it is seen.
	/// </summary>
	public static bool _showLevelUp;

	void Awake()
	{
		instance = this;
	}

	public void ShowSlotMachineSelection(int level, bool animate, string themeId)
	{
		throw new NotImplementedException();
	}

	public void UpdatePosition()
	{
		throw new NotImplementedException();
	}
}
