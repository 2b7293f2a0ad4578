using System;
using UnityEngine;

/// <summary>
/// The player's keys, which unlock machines in the lobby. Brain holds it in _keyManager (set on
/// the brain's object).
/// </summary>
public class KeyManager : MonoBehaviour
{
	public int _keys;

	public void AddKeys(int amount)
	{
		throw new NotImplementedException();
	}

	public int NextMachineUnlockKeyCost(string themeId)
	{
		throw new NotImplementedException();
	}

	public void UnlockThemesOnLevelUp(out SlotMachineLobbyConfig newTheme)
	{
		throw new NotImplementedException();
	}
}
