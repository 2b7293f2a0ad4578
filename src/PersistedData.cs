using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The player's save: balance, level, progress and settings. DataPersister writes it as JSON
/// (public fields, by JsonFx) with its checksum in front, and reads it back at start.
/// </summary>
public class PersistedData : PersistedDataSaveFile
{
	// identity
	public string guid;
	public string fbUserId;
	public int clientGameVersion;
	public int numActions;
	public int numSessions;
	public int age;
	public string gender;

	// balance and progress
	public ObscuredDouble numCoins;
	public ObscuredDouble numGems;
	public ObscuredInt xpLevel;
	public ObscuredDouble xpAmount;
	public ObscuredDouble vipPoints;
	public DateTime vipPromoEnd;
	public DateTime vipPromoLastClaim;
	public ObscuredInt loyaltyStars;
	public ObscuredInt numKeys;
	public int numSpins;
	public double totalCoinsBet;
	public double maxCoinsToday;
	public double maxCoinsYesterday;
	public double maxCoinsEver;
	public bool vipWindowShown;
	public DateTime goldPassEndTime;

	// settings
	public bool sounds;
	public bool music;

	// machines
	public HashSet<string> unlockedMachines;
	public List<string> startThemes;
	public string uaTheme;
	public Dictionary<string, int[]> themeSpins;
	public Dictionary<string, double> highestWinForTheme;

	// quests
	public Dictionary<string, ObscuredDouble> questProgress;
	public ObscuredDouble currentQuestPercent;
	public string lastPlayedQuestTheme;
	public int lastPlayedQuestStarIndex;
	public int maxBigWinBetLevel;
	public int pinataPoints;

	// daily challenges
	public DateTime _dailyChallengeDate;
	public Dictionary<string, double> _dailyChallengeProgress;
	public List<string> _dailyChallengeCollected;

	// trophy cards
	public List<int[]> cardData;
	public Dictionary<string, int> _collectedCards;
	public HashSet<int> _collectedTrophies;
	public HashSet<int> _completedSeasons;

	// watch to earn
	public DateTime _w2eLast;
	public int _w2eDayCnt;

	// purchases
	public int numPurchases;
	public HashSet<string> purchasedSkus;
	public HashSet<string> owedSkus;
	public List<string> iapReceipts;

	// promotions
	public ConsecPromoInfo[] consecPromoInfo;
	public PromoAction[] passivePromoActions;
	public Dictionary<string, int> timedActivityCounts;

	public GenericKeyValueCollection genericKeyValueCollection;

	/// <summary>
	/// A new player's save: level 1 with the starting coins of the game settings, sound and music
	/// on, the first theme and those open at level 1 by level alone unlocked, and empty progress. The guid stays empty: the server gives
	/// it with the answer to the first save (saves are not written to disk until then).
	/// </summary>
	public static PersistedData SetupNewData()
	{
		PersistedData data = new PersistedData();
		data.guid = string.Empty;
		data.numSessions = 1;
		data.numCoins = GameSettings.instance.startCoins;
		data.xpLevel = 1;
		data.xpAmount = 0d;
		data.sounds = true;
		data.music = true;
		data.unlockedMachines = new HashSet<string>();

		string firstTheme = UiManager.GetFirstTheme();
		if (firstTheme.IsNotEmpty())
		{
			data.unlockedMachines.Add(firstTheme);
		}
		foreach (ThemeSpecificSettings settings in GameSettings.instance._themeSpecificSettings)
		{
			if (settings.RequiresLevel() && !settings.RequiresKeys() && settings._unlockLevel <= data.xpLevel)
			{
				data.unlockedMachines.Add(settings._theme._id);
			}
		}

		data.questProgress = new Dictionary<string, ObscuredDouble>();
		data.cardData = new List<int[]>();
		data._dailyChallengeCollected = new List<string>();
		data._dailyChallengeProgress = new Dictionary<string, double>();
		data.purchasedSkus = new HashSet<string>();
		data.owedSkus = new HashSet<string>();
		data.iapReceipts = new List<string>();
		data.genericKeyValueCollection = new GenericKeyValueCollection();

		FC.Debug.Log("PersistedData.SetupNewData: " + data.GetSaveInfo());
		return data;
	}

	public override string GetGuid()
	{
		return guid;
	}

	/// <summary>
	/// One-line summary of the save for the log.
	/// </summary>
	public override string GetSaveInfo()
	{
		return string.Format("guid({0}) level({1}) xp({2}) coins({3}) numActions({4}) numSessions({5}) version({6})",
			guid, xpLevel, xpAmount, numCoins, numActions, numSessions, clientGameVersion);
	}

	/// <summary>
	/// An age was entered and it is under 18.
	/// </summary>
	public bool IsUnderAge()
	{
		return age > 0 && age < 18;
	}

	/// <summary>
	/// The gold pass was bought and has not run out yet.
	/// </summary>
	public bool HasGoldPass()
	{
		return goldPassEndTime > DateTime.UtcNow;
	}

	/// <summary>
	/// The player has unlocked the theme, or the game settings unlock every theme.
	/// </summary>
	public bool IsMachineUnlocked(string themeId)
	{
		if (GameSettings.instance != null && GameSettings.instance._allThemesUnlocked)
		{
			return true;
		}

		return unlockedMachines != null && themeId != null && unlockedMachines.Contains(themeId);
	}

	/// <summary>
	/// The count of videos watched today starts again on a new day (server time) after the last one.
	/// </summary>
	public void ResetWatchToEarnDayCounterIfNewDay()
	{
		if (_w2eLast.Date < ServerTimeManager.instance.GetServerTimeUtcNow().Date)
		{
			_w2eDayCnt = 0;
		}
	}

	/// <summary>
	/// Keeps a timed promo action (a buff, a new unlock cost) until its end time has passed; the
	/// same promo's action triggered again is kept once, with its new end time.
	/// </summary>
	public void AddPassivePromoAction(PromoAction action)
	{
		List<PromoAction> actions = new List<PromoAction>(passivePromoActions ?? new PromoAction[0]);
		actions.RemoveAll(a => a._promoId == action._promoId && a._type == action._type && a._gift == action._gift && a._themeIds.SequenceEqual(action._themeIds));
		actions.Add(action);
		passivePromoActions = actions.ToArray();
		FC.Debug.Log("PersistedData.AddPassivePromoAction: " + action.ToStringSpecial());
	}
}
