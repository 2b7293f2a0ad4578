using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Builds a level-sorted list of upcoming rewards and tracks the next one above the player's level;
/// index -1 means none remain.
/// </summary>
public class NextRewardSliderManager : MonoBehaviour
{
	public static NextRewardSliderManager instance;

	List<NextRewardEntry> _rewardEntries;
	
	int _nextRewardIndex;
	NextRewardSlider _slider;

	void Awake()
	{
		instance = this;
		TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataLoaded);
		SlotMachine.instance.OnLoad += OnMachineLoad;
	}
	
	void OnTuningDataLoaded(TuningData data)
	{
		// Runs on Brain's coroutine host, so it proceeds even if this object is inactive.
		Brain.instance.StartCoroutine(OnTuningDataLoadedCor(data));
	}

	void OnMachineLoad(SlotMachineThemeConfig themeConfig)
	{
		_slider = SlotMachine.instance._uiManagerSlotMachine._nextRewardSlider;
	}

	public void ShowReward()
	{
		if (_nextRewardIndex == -1)
		{
			return;
		}

		// _slider is only set in OnMachineLoad, so a machine must have loaded before a reward is
		// shown.
		_slider.ShowSlider(_rewardEntries[_nextRewardIndex]);
		UpdateRewardIndex();
	}

	/// <summary>
	/// Advances at most one entry per call, and only when the current entry's level is at or below
	/// xpLevel + 1; nothing once every reward is passed (index -1), as the quests' level-ups call it
	/// then too.
	/// </summary>
	public void UpdateRewardIndex()
	{
		if (_nextRewardIndex == -1)
		{
			return;
		}

		if (_rewardEntries[_nextRewardIndex]._level <= (int)DataPersister.instance._data.xpLevel + 1)
		{
			_nextRewardIndex++;

			if (_nextRewardIndex >= _rewardEntries.Count)
			{
				_nextRewardIndex = -1;
				return;
			}
		}

		CheckForUpcomingThemeIcon();
	}

	IEnumerator OnTuningDataLoadedCor(TuningData data)
	{
		// Waits one frame before reading GameSettings, QuestManager and pinata data.
		yield return null;

		_rewardEntries = new List<NextRewardEntry>();

		// Add reward entries for each theme to unlock
		ThemeSpecificSettings[] themesSettings = GameSettings.instance._themeSpecificSettings;
		for (int i = 0; i != themesSettings.Length; ++i)
		{
			// Only level-locked themes not tagged ComingSoon become theme rewards.
			if (themesSettings[i].RequiresLevel() && themesSettings[i]._theme._TagType != ThemeSelectorTags.TagType.ComingSoon)
			{
				_rewardEntries.Add(new NextRewardEntry(themesSettings[i]));
			}
		}

		// Add reward entries for each pinata upgrade
		List<int> pinataUnlocks = PinataUpgradeManager.GetPinataUnlockList();
		for (int i = 0; i < pinataUnlocks.Count; i++)
		{
			// The list position i is stored as the pinata rank, which indexes the footprint pinata
			// names and sprites.
			_rewardEntries.Add(new NextRewardEntry(i, pinataUnlocks[i]));
		}

		// Add the Free Max Bet level reward (pulled from treasure quest data). Currently only free max bet comes from treasure quests.
		List<int> addedLevels = new List<int>();
		List<int> treasureQuests = QuestManager.instance._treasureQuestLevels;
		for (int i = 0, cnt = treasureQuests.Count; i < cnt; i++)
		{
			// A treasure quest at level L yields a free max bet reward at L + 1; duplicate levels
			// are added once.
			int level = treasureQuests[i] + 1;
			if (addedLevels.Contains(level))
			{
				continue;
			}

			_rewardEntries.Add(new NextRewardEntry(level));
			addedLevels.Add(level);
		}

		// Sort entry levels lowest to highest
		_rewardEntries.Sort(SortRewards);

		// Check if there is a reward to show
		CheckForNextReward();
		CheckForUpcomingThemeIcon();
	}

	/// <summary>
	/// Pre-fetches the icon of an upcoming theme reward in the background so ShowTheme has less to
	/// download.
	/// </summary>
	void CheckForUpcomingThemeIcon()
	{
		if (_nextRewardIndex != -1 && _rewardEntries[_nextRewardIndex]._type == RewardType.Theme)
		{
			string filename = TournamentDataManagerModel.IconFilenameForTheme(_rewardEntries[_nextRewardIndex]._themeId);
			if (!DownloadManager.instance.IsFileDownloaded(filename))
			{
				DownloadRequestCallbackGroup callbackGroup = new DownloadRequestCallbackGroup();
				callbackGroup._successCb = BackgroundDownloadSuccess;
				DownloadManager.instance.DownloadFile(filename, DownloadRequestSource.NextRewardSlider, callbackGroup, DownloadFlags.Texture | DownloadFlags.Background);
			}
		}
	}

	bool BackgroundDownloadSuccess(DownloadRequest request)
	{
		FC.Debug.Log("NewRewardSliderManager.BackgroundDownloadSuccess: Finished downloading " + request._filename);
		return true;
	}

	public void CheckForNextReward()
	{
		_nextRewardIndex = -1;
		// Compares against xpLevel + 1, so a reward for the level just after the current one is
		// treated as reached and skipped.
		int nextLevel = (int)DataPersister.instance._data.xpLevel + 1;
		for (int i = 0, cnt = _rewardEntries.Count; i < cnt; i++)
		{
			if (_rewardEntries[i]._level > nextLevel)
			{
				_nextRewardIndex = i;
				break;
			}
		}
	}

	static int SortRewards(NextRewardEntry a, NextRewardEntry b)
	{
		if (a._level > b._level)	// going up in priority
		{
			return 1;
		}
		else if (a._level < b._level)
		{
			return -1;
		}

		return 0;
	}

	public class NextRewardEntry
	{
		public RewardType _type;
		public int _level;
		public string _themeId;
		public int _pinataRank;

		public NextRewardEntry(ThemeSpecificSettings theme)
		{
			_type = RewardType.Theme;
			_level = theme._unlockLevel;
			_themeId = theme._theme._id;
		}

		public NextRewardEntry(int pinataRank, int level)
		{
			_type = RewardType.Pinata;
			_level = level;
			_pinataRank = pinataRank;
		}

		public NextRewardEntry(int freeMaxBetLevel)
		{
			_type = RewardType.FreeMaxBet;
			_level = freeMaxBetLevel;
		}
	}

	public enum RewardType
	{
		FreeMaxBet,
		Pinata,
		Theme
	}
}
