using System;
using System.Collections.Generic;

/// <summary>
/// The save's companion file (Save_Log.exe): which rotating save file is current, crash and memory
/// bookkeeping, loading times, promo and tooltip logs. DataPersister writes it as plain JSON on
/// every save and reads it first at start.
/// </summary>
public class PersistedDataLog
{
	// save bookkeeping
	public int version;
	public int fileId;
	public int numActions;
	public int serverTypeOverride;

	// crashes and memory
	public bool _crashed;
	public int crashes;
	public int memoryWarnings;
	public MemoryTier mt;

	// loading times: llt is the whole loading, lltsmab / lltsmr a slot machine from an asset
	// bundle / from resources
	public float llt;
	public float lltsmab;
	public float lltsmr;

	// player
	public string firstName;
	public DateTime fbConxNextTime;
	public bool seenAgeGateScreen;
	public bool seenReviewQuestionnaire;
	public bool reviewButtonUsed;
	/// <summary>
	/// Until this server time the age gate takes no new age (after under-age answers).
	/// </summary>
	public DateTime canSelectAgeAgainTime;
	public bool notifications = true;
	public DateTime updateDate;

	// incentivized push
	public IncentivizedPush.IncentivizedPushStatus incPuStatus;
	public DateTime incPuSeenTime;
	public int incPuSeenCount;

	// promos
	public Dictionary<string, int> shownPromoLog = new Dictionary<string, int>();
	public Dictionary<string, DateTime> promoActivateTimes = new Dictionary<string, DateTime>();
	public Dictionary<string, DateTime> promoDisplayGroupActivateTimes = new Dictionary<string, DateTime>();
	public Dictionary<string, DateTime> promoSeenTimes = new Dictionary<string, DateTime>();

	// progressive jackpots last shown per theme
	public Dictionary<string, string> jackpotThemeToKey;
	public Dictionary<string, double> jackpotAmounts;

	public Dictionary<string, ToolTipShowData> _availableTips;

	/// <summary>
	/// The log DataPersister holds, or null before there is one.
	/// </summary>
	public static PersistedDataLog GetLog()
	{
		return DataPersister.instance != null ? DataPersister.instance._log : null;
	}
}
