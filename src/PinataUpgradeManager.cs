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
		throw new NotImplementedException();
	}

	/// <summary>
	/// Whether the level just reached unlocks a pinata rank, and which.
	/// </summary>
	public static bool DidPinataUnlock(out int pinataRank)
	{
		throw new NotImplementedException();
	}

	public static void AddUpgradePoints(int points)
	{
		throw new NotImplementedException();
	}
}
