using System;
using System.Collections.Generic;

/// <summary>
/// The player's VIP status. The points live in the save (PersistedData.vipPoints); the levels come
/// from the tuning data, one entry per level from level 0 (VipLevelInfo): vipPointsToNextLevel
/// (points needed to go from that level to the next), vipNames, vipCoinPackageMult (extra share of
/// coins on a coin package, used as 1 + value), vipPointMultiplier and vipXpMultiplier (factors),
/// vipService, vipBonusKeysUnlocked and vipDailyGiftMultiplier (0 when missing); a
/// VipDebugOverrideData in the scene replaces tables first. The daily VIP promo, once bought, runs
/// for vipPromo[0] days and gives vipPromo[1] coins and vipPromo[2] VIP points once each server day.
/// Brain.Init creates it and it registers itself on the brain.
/// </summary>
public class VipManagerModel
{
	/// <summary>
	/// What adding VIP points did.
	/// </summary>
	public class AddPointsResult
	{
		public double _points;
		public int _oldLevel;
		public int _newLevel;
	}

	/// <summary>
	/// One prize of the VIP promo's daily reward.
	/// </summary>
	public class PromoReward
	{
		public TreasurePrizeType _type;
		public double _amount;
	}

	/// <summary>
	/// Whether the daily VIP promo is running.
	/// </summary>
	public bool _promoActive;

	/// <summary>
	/// Days of the running promo left, today included.
	/// </summary>
	public int _promoDaysLeft;

	/// <summary>
	/// How long the promo runs once bought.
	/// </summary>
	public TimeSpan _promoDuration;

	/// <summary>
	/// When set, every lobby theme counts as unlocked (UITileNew.ResetLockedStatus).
	/// </summary>
	public bool AllThemesUnlocked { get; set; }

	private List<VipLevelInfo> _levels = new List<VipLevelInfo>();
	private List<PromoReward> _promoRewards = new List<PromoReward>();

	public VipManagerModel(Brain brain)
	{
		brain._vipManagerModel = this;
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
		DataPersister.instance.AddOnDataLoadedCallback(data => UpdatePromo());
	}

	private void GotTuningData(TuningData data)
	{
		VipDebugOverrideData overrides = UnityEngine.Object.FindObjectOfType<VipDebugOverrideData>();
		if (overrides != null)
		{
			overrides.ReplaceData(data);
		}

		_levels = new List<VipLevelInfo>();
		for (int i = 0; data.vipPointsToNextLevel != null && i < data.vipPointsToNextLevel.Count; i++)
		{
			_levels.Add(new VipLevelInfo(At(data.vipNames, i, string.Empty), data.vipPointsToNextLevel[i],
				At(data.vipCoinPackageMult, i, 0f), At(data.vipPointMultiplier, i, 1f), At(data.vipXpMultiplier, i, 1f),
				At(data.vipService, i, 0) != 0, At(data.vipBonusKeysUnlocked, i, 0), At(data.vipDailyGiftMultiplier, i, 0f)));
		}

		List<double> promo = data.vipPromo ?? new List<double>();
		_promoDuration = TimeSpan.FromDays(At(promo, 0, 0d));
		_promoRewards = new List<PromoReward>();
		if (At(promo, 1, 0d) > 0)
		{
			_promoRewards.Add(new PromoReward { _type = TreasurePrizeType.CoinVariableAmount, _amount = promo[1] });
		}
		if (At(promo, 2, 0d) > 0)
		{
			_promoRewards.Add(new PromoReward { _type = TreasurePrizeType.VIPPoints, _amount = promo[2] });
		}

		FC.Debug.Log("VipManagerModel.GotTuningData: " + _levels.Count + " levels, promo " + _promoDuration.TotalDays + " days");
		UpdatePromo();
	}

	private static T At<T>(List<T> values, int index, T missing)
	{
		return values != null && index < values.Count ? values[index] : missing;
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
		return Math.Max(_levels.Count - 1, 0);
	}

	/// <summary>
	/// The level reached with this many points: level L needs the points of all levels below it.
	/// For example, with 100, 200 and 500 to the next level, 0-99 points is level 0, 100-299
	/// level 1 and from 300 on level 2 (the max).
	/// </summary>
	public int GetLevelForPoints(double points)
	{
		int maxLevel = GetMaxLevel();
		int level = 0;
		double needed = 0;

		while (level < maxLevel)
		{
			needed += _levels[level]._pointsToNextLevel;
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
		int total = 0;

		for (int i = 0; i < level && i < _levels.Count; i++)
		{
			total += _levels[i]._pointsToNextLevel;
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
		if (level < 0 || level >= _levels.Count)
		{
			return 0;
		}

		return _levels[level]._pointsToNextLevel;
	}

	public string GetCurrentVipLevelName()
	{
		return GetVipLevelName(GetCurrentLevel());
	}

	public string GetVipLevelName(int level)
	{
		return level < _levels.Count ? _levels[level]._name : string.Empty;
	}

	/// <summary>
	/// The extra share of coins on a coin package at the current level (0.25 gives 25% more).
	/// </summary>
	public float GetCurrentCoinPackageMultiplier()
	{
		return _levels.Count > 0 ? _levels[GetCurrentLevel()]._coinPackageMultiplier : 0f;
	}

	/// <summary>
	/// The factor on VIP points from purchases at the current level.
	/// </summary>
	public float GetCurrentVipPointMultiplier()
	{
		return _levels.Count > 0 ? _levels[GetCurrentLevel()]._vipPointMultiplier : 1f;
	}

	/// <summary>
	/// The factor on experience prizes at the current level.
	/// </summary>
	public float GetCurrentXpMultiplier()
	{
		return _levels.Count > 0 ? _levels[GetCurrentLevel()]._xpMultiplier : 1f;
	}

	/// <summary>
	/// Adds the points as given (the level's point multiplier is not applied) and tracks them by
	/// source; the result tells the levels before and after.
	/// </summary>
	public AddPointsResult AddPointsNoMult(float points, TrackingEventSub2 source, DateTime time, bool fromCoinStore = false)
	{
		PersistedData data = DataPersister.instance._data;
		AddPointsResult result = new AddPointsResult { _points = points, _oldLevel = GetCurrentLevel() };
		data.vipPoints += points;
		result._newLevel = GetCurrentLevel();

		FC.Debug.Log("VipManagerModel.AddPointsNoMult: " + points + " from " + source + ", total " + GetTotalPoints()
			+ ", level " + result._oldLevel + (result._newLevel != result._oldLevel ? " -> " + result._newLevel : string.Empty));
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect)
		{
			sub2 = source,
			store = fromCoinStore ? "coin_store" : null,
			vip_exp_source = (ulong)points,
			level = result._newLevel,
			val = GetTotalPoints(),
			txt_val = time == DateTime.MinValue ? null : time.ToString("o")
		});
		return result;
	}

	public List<PromoReward> GetPromoRewards()
	{
		return _promoRewards;
	}

	/// <summary>
	/// The promo is running and its reward was not claimed yet this server day.
	/// </summary>
	public bool PromoCanClaimReward()
	{
		UpdatePromo();
		return _promoActive && DataPersister.instance._data.vipPromoLastClaim.Date < Now().Date;
	}

	public void PromoClaimReward()
	{
		DataPersister.instance._data.vipPromoLastClaim = Now();
		FC.Debug.Log("VipManagerModel.PromoClaimReward: claimed, " + _promoDaysLeft + " days left");
	}

	/// <summary>
	/// The promo bought: it runs for its duration from now (from its end while it still runs), and
	/// today's reward can be claimed.
	/// </summary>
	public void PromoPurchase()
	{
		PersistedData data = DataPersister.instance._data;
		DateTime now = Now();
		data.vipPromoEnd = (data.vipPromoEnd > now ? data.vipPromoEnd : now) + _promoDuration;
		data.vipPromoLastClaim = DateTime.MinValue;
		UpdatePromo();
		FC.Debug.Log("VipManagerModel.PromoPurchase: the promo runs until " + data.vipPromoEnd.ToString("o"));
	}

	private static DateTime Now()
	{
		return ServerTimeManager.instance.GetServerTimeUtcNow();
	}

	private void UpdatePromo()
	{
		PersistedData data = DataPersister.instance._data;
		TimeSpan left = data != null ? data.vipPromoEnd - Now() : TimeSpan.Zero;
		_promoActive = left > TimeSpan.Zero;
		_promoDaysLeft = _promoActive ? (int)Math.Ceiling(left.TotalDays) : 0;
	}
}
