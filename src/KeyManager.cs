using System;
using UnityEngine;

/// <summary>
/// The player's keys, which unlock machines in the lobby. Brain holds it in _keyManager (set on
/// the brain's object); the keys live in the save (PersistedData.numKeys).
/// </summary>
public class KeyManager : MonoBehaviour
{
	public int _keys
	{
		get { return DataPersister.instance._data.numKeys; }
	}

	public void AddKeys(int amount)
	{
		DataPersister.instance._data.numKeys += amount;
		FC.Debug.Log("KeyManager.AddKeys: " + amount + ", now " + _keys);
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
