using System;
using System.Collections.Generic;

/// <summary>
/// The pinata ranks: unlocked by level, upgraded with pinata points from quest chests.
/// </summary>
public static class PinataUpgradeManager
{
	/// <summary>
	/// The level at which each pinata rank unlocks, indexed by rank.
	/// </summary>
	public static List<int> GetPinataUnlockList()
	{
		return new List<int>(GameSettings.instance._footprint._pinataUnlockLevels);
	}

	/// <summary>
	/// Whether the level just reached unlocks a pinata rank, and which.
	/// </summary>
	public static bool DidPinataUnlock(out int pinataRank)
	{
		pinataRank = GetPinataUnlockList().IndexOf(DataPersister.instance._data.xpLevel);
		return pinataRank != -1;
	}

	/// <summary>
	/// Pinata points are kept in the save.
	/// </summary>
	public static void AddUpgradePoints(int points)
	{
		DataPersister.instance._data.pinataPoints += points;
	}
}
