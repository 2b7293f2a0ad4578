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

	/// <summary>
	/// Unlocks, in lobby order, every level-locked theme the player's level now reaches; newTheme
	/// is the first whose unlock level is the level just reached, null when none is.
	/// </summary>
	public void UnlockThemesOnLevelUp(out SlotMachineLobbyConfig newTheme)
	{
		newTheme = null;
		PersistedData data = DataPersister.instance._data;
		foreach (ThemeSpecificSettings settings in GameSettings.instance._themeSpecificSettings)
		{
			if (!settings.RequiresLevel() || settings._unlockLevel > data.xpLevel || data.unlockedMachines.Contains(settings._theme._id))
			{
				continue;
			}
			data.unlockedMachines.Add(settings._theme._id);
			FC.Debug.Log("KeyManager.UnlockThemesOnLevelUp: " + settings._theme._id + " at level " + data.xpLevel);
			if (newTheme == null && settings._unlockLevel == data.xpLevel)
			{
				newTheme = settings._theme;
			}
		}
	}
}
