using System;
using UnityEngine;

/// <summary>
/// How one theme unlocks: by level, by keys, or both.
/// </summary>
[Serializable]
public class ThemeSpecificSettings
{
	public SlotMachineLobbyConfig _theme;
	public int _unlockLevel;
	public bool _requiresLevel;
	public bool _requiresKeys;
	/// <summary>
	/// The keys that unlock the theme when it requires keys.
	/// </summary>
	public int _keyCost;

	public bool RequiresLevel()
	{
		return _requiresLevel;
	}

	public bool RequiresKeys()
	{
		return _requiresKeys;
	}
}
