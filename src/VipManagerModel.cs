using System;
using System.Collections.Generic;

/// <summary>
/// The player's VIP status. The points live in the save (PersistedData.vipPoints); the levels come
/// from the tuning data, one entry per level from level 0: vipPointsToNextLevel (points needed to
/// go from that level to the next), vipNames, vipCoinPackageMult (extra share of coins on a coin
/// package, used as 1 + value), vipPointMultiplier and vipXpMultiplier (factors). Brain.Init
/// creates it and it registers itself on the brain.
/// </summary>
public class VipManagerModel
{
	/// <summary>
	/// What adding VIP points did.
	/// </summary>
	public class AddPointsResult
	{
	}

	/// <summary>
	/// Whether the daily VIP promo is running.
	/// </summary>
	public bool _promoActive;

	/// <summary>
	/// When set, every lobby theme counts as unlocked (UITileNew.ResetLockedStatus).
	/// </summary>
	public bool AllThemesUnlocked { get; set; }

	public VipManagerModel(Brain brain)
	{
		brain._vipManagerModel = this;
	}

	private static TuningData Tuning
	{
		get { return TuningDataManager._data; }
	}

	private static List<int> PointsToNextLevel
	{
		get { return Tuning != null ? Tuning.vipPointsToNextLevel : null; }
	}

	/// <summary>
	/// The player's VIP points, as saved.
	/// </summary>
	public double GetTotalPoints()
	{
		return DataPersister.instance._data.vipPoints;
	}

	/// <summary>
	/// The highest level: the last entry of the tuning's level table (0 while there is no table).
	/// </summary>
	public int GetMaxLevel()
	{
		List<int> points = PointsToNextLevel;
		if (points == null || points.Count == 0)
		{
			return 0;
		}

		return points.Count - 1;
	}

	/// <summary>
	/// The level reached with this many points: level L needs the points of all levels below it.
	/// For example, with 100, 200 and 500 to the next level, 0-99 points is level 0, 100-299
	/// level 1 and from 300 on level 2 (the max).
	/// </summary>
	public int GetLevelForPoints(double points)
	{
		List<int> toNext = PointsToNextLevel;
		int maxLevel = GetMaxLevel();
		int level = 0;
		double needed = 0;

		while (level < maxLevel)
		{
			needed += toNext[level];
			if (points < needed)
			{
				break;
			}

			level++;
		}

		return level;
	}

	public int GetCurrentLevel()
	{
		return GetLevelForPoints(GetTotalPoints());
	}

	/// <summary>
	/// The points of all levels below this one, i.e. the total at which this level starts.
	/// </summary>
	public int GetTotalPointsFromAllPreviousLevels(int level)
	{
		List<int> toNext = PointsToNextLevel;
		int total = 0;

		for (int i = 0; toNext != null && i < level && i < toNext.Count; i++)
		{
			total += toNext[i];
		}

		return total;
	}

	/// <summary>
	/// The points gathered within the current level.
	/// </summary>
	public int GetCurrentPointsForLevel()
	{
		int level = GetCurrentLevel();
		return (int)(GetTotalPoints() - GetTotalPointsFromAllPreviousLevels(level));
	}

	/// <summary>
	/// The points needed to go from the current level to the next.
	/// </summary>
	public int GetPointsForNextLevel()
	{
		return GetPointsForNextLevel(GetCurrentLevel());
	}

	/// <summary>
	/// The points needed to go from this level to the next (0 while there is no table).
	/// </summary>
	public int GetPointsForNextLevel(int level)
	{
		List<int> toNext = PointsToNextLevel;
		if (toNext == null || level < 0 || level >= toNext.Count)
		{
			return 0;
		}

		return toNext[level];
	}

	public string GetCurrentVipLevelName()
	{
		List<string> names = Tuning != null ? Tuning.vipNames : null;
		int level = GetCurrentLevel();
		if (names == null || level >= names.Count)
		{
			return string.Empty;
		}

		return names[level];
	}

	/// <summary>
	/// The extra share of coins on a coin package at the current level (0.25 gives 25% more).
	/// </summary>
	public float GetCurrentCoinPackageMultiplier()
	{
		return ValueForCurrentLevel(Tuning != null ? Tuning.vipCoinPackageMult : null, 0f);
	}

	/// <summary>
	/// The factor on VIP points from purchases at the current level.
	/// </summary>
	public float GetCurrentVipPointMultiplier()
	{
		return ValueForCurrentLevel(Tuning != null ? Tuning.vipPointMultiplier : null, 1f);
	}

	/// <summary>
	/// The factor on experience prizes at the current level.
	/// </summary>
	public float GetCurrentXpMultiplier()
	{
		return ValueForCurrentLevel(Tuning != null ? Tuning.vipXpMultiplier : null, 1f);
	}

	/// <summary>
	/// A level without an entry in the table gets the value that changes nothing.
	/// </summary>
	private float ValueForCurrentLevel(List<float> values, float noEffect)
	{
		int level = GetCurrentLevel();
		if (values == null || level >= values.Count)
		{
			return noEffect;
		}

		return values[level];
	}

	/// <summary>
	/// Adds the points as given, with no multiplier.
	/// </summary>
	public AddPointsResult AddPointsNoMult(float points, TrackingEventSub2 source, DateTime time, bool fromCoinStore = false)
	{
		DataPersister.instance._data.vipPoints += points;
		FC.Debug.Log("VipManagerModel.AddPointsNoMult: " + points + " from " + source + ", now " + GetTotalPoints() + " (level " + GetCurrentLevel() + ")");
		return new AddPointsResult();
	}

	public bool PromoCanClaimReward()
	{
		throw new NotImplementedException();
	}

	public void PromoPurchase()
	{
		throw new NotImplementedException();
	}
}
