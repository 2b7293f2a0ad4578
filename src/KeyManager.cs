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

	/// <summary>
	/// The keys that unlock the theme: a promo's new unlock cost while one applies, else its
	/// settings' key cost; 0 for a theme that needs no keys.
	/// </summary>
	public int NextMachineUnlockKeyCost(string themeId)
	{
		ThemeSpecificSettings settings = GameSettings.instance.GetThemeSettings(themeId);
		int promoCost = PromoAction.GetPassiveUnlockCost(themeId);
		return settings == null || !settings.RequiresKeys() ? 0 : promoCost >= 0 ? promoCost : settings._keyCost;
	}

	/// <summary>
	/// Spends the theme's key cost and unlocks it; false (nothing spent) when the keys are short or
	/// the theme is already unlocked.
	/// </summary>
	public bool UnlockMachineWithKeys(string themeId)
	{
		PersistedData data = DataPersister.instance._data;
		int cost = NextMachineUnlockKeyCost(themeId);
		if (cost > _keys || data.IsMachineUnlocked(themeId))
		{
			FC.Debug.Log("KeyManager.UnlockMachineWithKeys: " + themeId + " not unlocked, keys " + _keys + " of " + cost);
			return false;
		}

		data.numKeys -= cost;
		data.unlockedMachines.Add(themeId);
		FC.Debug.Log("KeyManager.UnlockMachineWithKeys: " + themeId + " for " + cost + " keys, " + _keys + " left");
		return true;
	}

	/// <summary>
	/// Unlocks, in lobby order, every theme locked by level alone that the player's level now
	/// reaches (those that require keys are bought with keys); newTheme is the first whose unlock
	/// level is the level just reached, null when none is.
	/// </summary>
	public void UnlockThemesOnLevelUp(out SlotMachineLobbyConfig newTheme)
	{
		newTheme = null;
		PersistedData data = DataPersister.instance._data;
		foreach (ThemeSpecificSettings settings in GameSettings.instance._themeSpecificSettings)
		{
			if (!settings.RequiresLevel() || settings.RequiresKeys() || settings._unlockLevel > data.xpLevel || data.unlockedMachines.Contains(settings._theme._id))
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
