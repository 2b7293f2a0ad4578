/*
 * Runs the quest that goes with slot-machine play. Tuning text is parsed into per-level tables of
 * quests keyed by theme id, plus chest rows and boss levels, and then one quest at a time is made
 * current. StartNewQuest ends the previous quest, hooks the slot-machine events that the new
 * quest's type needs, and raises the start and update events. OnSpinStart, OnPayout, the
 * bonus-game handler and the timer coroutine add progress. The slot machine calls back into
 * CheckForComplete or CheckForCompleteBankroll, which level the player up, grant rewards and move
 * on to the next level's quest. The persisted xpLevel is 1-based, while _levelIndex and the quest
 * tables are 0-based.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Debug = FC.Debug;

public class QuestManager : MonoBehaviour {
	#region Quest IDs
	public const string QUEST_3_DAVY = "quest3rowan";
	public const string QUEST_3_IAN = "quest3theo";
	public const string QUEST_4_DAVY = "quest4rowan";
	public const string QUEST_4_IAN = "quest4theo";
	public const string QUEST_5_IAN = "quest5theo";
	public const string QUEST_5_SCATTER = "quest5scatter";
	#endregion

	public const int SCATTER_TOOLTOP_LEVEL = 8;
	/// <summary>
	/// Chest row that every star index is forced to when _singleDifficulty is set. The same row's
	/// _unlockLevel is what _unlockLevel2 returns.
	/// </summary>
	public const int SINGLE_DIFFICULTY_CHEST_INDEX = 1;

	/// <summary>
	/// Assigned in Awake, so any QuestManager that wakes later replaces it.
	/// </summary>
	public static QuestManager instance;
	public event Action<Quest> OnQuestStart;
	public event Action<Quest> OnQuestEnd;
	public event Action<Quest> OnQuestUpdate;
	public event Action<int> OnQuestCompleteLevelUp;

	/// <summary>
	/// Indexed by 0-based level (a quest's _level minus one), and each dictionary maps a theme id
	/// to that level's quest. It stays null until GotTuningData runs, and most getters test for
	/// that.
	/// </summary>
	private Dictionary<string, Quest>[] _data;
	private Quest _currentQuest;
	/// <summary>
	/// 0-based level that GetQuest(themeId) reads. It is set from xpLevel minus one, or from the
	/// started quest's own level.
	/// </summary>
	private int _levelIndex;
	private int _starIndex;
	private QuestChestInfo[] _chestInfo;
	/// <summary>
	/// Holds 0-based level indices of FreeMaxBet quests, so IsTreasureNode compares node indices
	/// against it directly.
	/// </summary>
	public List<int> _treasureQuestLevels { get; private set; }
	/// <summary>
	/// Holds levels exactly as written on the tuning line, so IsBossNode adds one to a node index
	/// before the lookup.
	/// </summary>
	private List<int> _bossQuestLevels;
	private int _firstMultiThemeLevel;
	/// <summary>
	/// Holds the running timer coroutine, or null once it has finished or been stopped.
	/// </summary>
	private Coroutine _timedQuestCor;
	/// <summary>
	/// Both unlock properties read fixed chest rows, so the parsed chest data needs at least three
	/// rows or these throw IndexOutOfRangeException.
	/// </summary>
	public int _unlockLevel2 { get { return _chestInfo[SINGLE_DIFFICULTY_CHEST_INDEX]._unlockLevel; } }
	public int _unlockLevel3 { get { return _chestInfo[2]._unlockLevel; } }

	/// <summary>
	/// Rows are in ascending _baseBetIndex order, and the lookups scan from the last row down to
	/// find the highest row reached, so that order must hold.
	/// </summary>
	public readonly BonusProgressLevel[] _progressLevels = {
		new BonusProgressLevel { _baseBetIndex =  0, _basePercent =  1.0f, _addPercent = 0.10f },
		new BonusProgressLevel { _baseBetIndex =  6, _basePercent =  3.0f, _addPercent = 0.20f },
		new BonusProgressLevel { _baseBetIndex = 12, _basePercent =  9.0f, _addPercent = 0.25f },
		new BonusProgressLevel { _baseBetIndex = 17, _basePercent = 16.0f, _addPercent = 0.50f },
		new BonusProgressLevel { _baseBetIndex = 22, _basePercent = 26.0f, _addPercent = 1.00f },
		new BonusProgressLevel { _baseBetIndex = 27, _basePercent = 41.0f, _addPercent = 2.00f },
	};
	public int _bonusProgressLevelIndex { get; private set; }

	//SIMPLIFIED LOGIC FOR NEW BUZZBUST FLOW
	public bool _singleDifficulty { get; private set; }
	public bool _scatterFlow { get; private set; }
	public bool _round5Ian { get; private set; }
	public bool _setup { get; private set; }

	/// <summary>
	/// Only registers callbacks. The real setup waits for tuning data to arrive in GotTuningData.
	/// </summary>
	private void Awake() {
		instance = this;

		DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
	}

	/// <summary>
	/// Fires the callback at once when a quest is already running, so a late subscriber still sees
	/// the current quest.
	/// </summary>
	public void AddStartCallback(Action<Quest> cb) {
		OnQuestStart += cb;

		if(_currentQuest != null) {
			cb(_currentQuest);
		}
	}

	/// <summary>
	/// Can run more than once, because OnDataLoaded calls it again. Each run rebuilds the chest,
	/// quest, treasure and boss tables from scratch.
	/// </summary>
	public void GotTuningData(TuningData tuningData) {
		Debug.Log("QuestManager.GotTuningData");

		_setup = true;

		_treasureQuestLevels = new List<int>();
		_bossQuestLevels = new List<int>();

		// These flags are fixed here: _round5Ian and _singleDifficulty are true and _scatterFlow
		// is false. They are all false before the first run.
		_round5Ian = true;
		_scatterFlow = false;
		_singleDifficulty = true;

		if(_scatterFlow) {
			_firstMultiThemeLevel = 8;
		} else {
			_firstMultiThemeLevel = -1;
		}

		var chestInfo = tuningData.ci;
		var chestLines = chestInfo.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
		var chestData = new List<QuestChestInfo>();
		int chestIndex = 0;
		// chestIndex advances for each non-blank, non-comment line passed to Parse, including
		// lines Parse rejects.
		for(int i = 0; i < chestLines.Length; i++) {
			var line = chestLines[i];
			if(string.IsNullOrEmpty(line.Trim()) || line.StartsWith("#")) {
				continue;
			}
			var info = QuestChestInfo.Parse(line, chestIndex++);
			if(info != null) {
				chestData.Add(info);
			}
		}
		_chestInfo = chestData.ToArray();

		var questInfo = tuningData.ql;
		var lines = questInfo.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
		var data = new List<Dictionary<string, Quest>>();
		for(int i = 0; i < lines.Length; i++) {
			var line = lines[i];
			if(string.IsNullOrEmpty(line.Trim()) || line.StartsWith("#")) {
				continue;
			}
			// A line starting with '*' lists boss levels. For example, "*4,9,15" adds 4, 9 and 15.
			if(line.StartsWith("*")) {
				ParseBossLevels(line);
				continue;
			}
			var quest = Quest.ParseQuest(line, false);
			if(quest != null) {
				// A quest with _level 3 goes to index 2.
				int level = quest._level - 1;
				if(quest._type == Quest.Type.FreeMaxBet) {
					_treasureQuestLevels.Add(level);
				}
				// Pads with empty dictionaries so levels may be missing or out of order. For
				// example, if the first quest is level 5, indices 0 to 4 are created and 0 to 3
				// stay empty.
				while(data.Count <= level) {
					data.Add(new Dictionary<string, Quest>());
				}
				// Dictionary.Add throws ArgumentException if the same theme id appears twice at
				// one level.
				data[level].Add(quest._themeId, quest);
			}
		}
		_data = data.ToArray();

		//add listeners
		SlotMachine.instance.OnBetAmountChange -= OnBetAmountChange;
		// Each remove-then-add pair keeps a single subscription when GotTuningData runs again
		// after a data reload.
		SlotMachine.instance.OnBetAmountChange += OnBetAmountChange;

		SlotMachine.instance.OnIntroComplete -= OnSlotMachineIntroComplete;
		SlotMachine.instance.OnIntroComplete += OnSlotMachineIntroComplete;

		SlotMachine.instance.OnSpinStart -= OnSpinStart;
		SlotMachine.instance.OnSpinStart += OnSpinStart;

		UiManager.instance._onLobbyShow -= StartQuestForLevel;
		UiManager.instance._onLobbyShow += StartQuestForLevel;

		OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
		OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;

		// Only the first run starts a quest from the persisted level. Later runs leave the current
		// quest in place.
		if(_currentQuest == null) {
			StartQuestForLevel();
		}
	}

	private void OnDataLoaded(PersistedData pd) {
		// xpLevel is 1-based, hence the minus one. For example, _levelIndex 4 with xpLevel 7
		// triggers a rebuild, but only after setup has happened once.
		if(_setup && _levelIndex != (int)pd.xpLevel - 1) {
			//Some stuff has changed, but probably need to wait for next 
			//spin to take effect
			GotTuningData(TuningDataManager._data);
		}
	}

	private void ParseBossLevels(string bossLevels) {
		// int.Parse throws FormatException on any piece that is not a number, including the empty
		// piece left by a trailing comma.
		string levels = bossLevels.TrimStart(new char[] { '*' });
		var splitLevels = levels.Split(new char[] {','});
		for(int i = 0, len = splitLevels.Length; i < len; i++) {
			_bossQuestLevels.Add(int.Parse(splitLevels[i]));
		}
	}

	public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons) {	
		// Forces completion outside the lobby and broadcasts the change. The completion flow
		// itself is started here only when the gameplay tracker asks for it.
		buttons.Add(debug.AddButton("Complete Quest", () => {
			if(_currentQuest != null && _currentQuest._type != Quest.Type.None) {
				if(UiManager.instance._parentState == UiState.Lobby) {
					Debug.Log("Can't complete quest -- we are in the lobby");
				} else {
					_currentQuest.DebugComplete();
					UpdateProgress();

					if(DebugGameplayTracker.instance != null && DebugGameplayTracker.instance._showQuestFlow) {
						StartCoroutine(CheckForComplete());
					}
				}
			}
		}, true, OptionsScreenDebugButtons.Visiblity.SlotMachine));

		buttons.Add(debug.AddButton("Almost Complete Quest", () => {
			if(_currentQuest != null) {
				_currentQuest.DebugAlmostComplete();
				UpdateProgress();
			}
		}, true, OptionsScreenDebugButtons.Visiblity.SlotMachine));
	}

	public QuestChestInfo GetChestInfo(int chestIndex) {
		// Returns null rather than throwing for an index outside the parsed rows.
		if(chestIndex < 0 || chestIndex >= _chestInfo.Length) {
			return null;
		}
		return _chestInfo[chestIndex];
	}

	/// <summary>
	/// Undoes every handler that StartNewQuest may attach and clears both completion delegates, so
	/// the old quest's handlers stop firing. OnQuestEnd still receives the ending quest before the
	/// field is cleared.
	/// </summary>
	private void EndCurrentQuest() {
		SlotMachine.instance.OnSpinStarted -= UpdateProgress;
		SlotMachine.instance._bigWin.OnHide -= UpdateProgress;
		SlotMachine.instance.OnPayout -= OnPayout;
		SlotMachine.instance.OnEndMinigame -= OnAfterBonusGame;
		SlotMachine.instance.CheckQuestCompleteBlocking = null;
		SlotMachine.instance.CheckQuestCompleteBankroll = null;

		if(OnQuestEnd != null) {
			OnQuestEnd(_currentQuest);
		}

		_currentQuest = null;
	}

	private void OnSlotMachineIntroComplete() {
		// An active tournament gets no quest: StartNewQuest(null) installs Quest.Empty.
		if(TournamentDataManager.instance.TournamentActive(true)) {
			StartNewQuest(null);
		} else {
			var theme = SlotMachine.instance._themeConfig;
			StartNewQuest(GetQuest(theme._id));
		}
		
		if(ShouldShowOverviewScreen(_currentQuest, true)) {
			ShowQuestOverview();
		} else {
			UiManager.instance.SetSlotMachineButtonStatus(true, true);
		}

		// _currentQuest cannot be null here, because StartNewQuest substitutes Quest.Empty.
		if(_currentQuest._type == Quest.Type.FreeMaxBet) {
			ShowTimedQuestScreen();
		}
	}

	public void ShowQuestOverview() {
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.questOverviewScreen, (WindowV2 window) => {
			var overview = window as QuestOverviewScreen;
			overview.Init(_currentQuest, false);
		}, BusyBehaviour.Queue);
	}

	public void ShowTimedQuestScreen() {
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.timedQuestStartScreen);
	}

	public void StartNewQuest(string themeId, int levelIndex) {
		// The level index must be set first, because GetQuest(themeId) looks up the quest at
		// _levelIndex.
		SetLevelIndex(levelIndex);
		StartNewQuest(GetQuest(themeId));
	}

	/// <summary>
	/// Swaps in a quest (Quest.Empty for null), raises OnQuestStart, and for a real quest records
	/// it in persisted data and wires the slot-machine events that feed its progress.
	/// </summary>
	public void StartNewQuest(Quest quest) {
		if(_currentQuest != null) {
			EndCurrentQuest();
		}

		_currentQuest = quest == null ? Quest.Empty : quest;

		if(_currentQuest._type == Quest.Type.None) {
			Debug.Log("QuestManager: StartNewQuest: quest type is None, using an empty quest");
		}

		// The bonus level reads the slot machine's bet model, so it is only computed while in the
		// machine.
		if(UiManager.instance.InSlotMachine) {
			SetBonusProgressLevel();
		}
		
		if(OnQuestStart != null) {
			OnQuestStart(_currentQuest);
		}

		if(_currentQuest != null && _currentQuest._type != Quest.Type.None) {
			var data = DataPersister.instance._data;
			data.lastPlayedQuestTheme = quest._themeId;
			data.lastPlayedQuestStarIndex = quest._starIndex;
			// Resyncs the level index from the quest's own 1-based level.
			SetLevelIndex(_currentQuest._level - 1);

			var machine = SlotMachine.instance;
			if(machine != null && machine.isActiveAndEnabled) {
				// Each quest type needs one progress hook: spin start, the big-win popup hiding,
				// payouts, or the end of a minigame. WinXBonusGame uses payouts when the machine
				// has the random-symbols mechanic and the minigame end otherwise.
				if(_currentQuest.UpdateAtSpinStart()) {
					machine.OnSpinStarted += UpdateProgress;
				} else if(_currentQuest._type == Quest.Type.BigWinX) {
					machine._bigWin.OnHide += UpdateProgress;
				} else if(_currentQuest._type == Quest.Type.WinXBonusGame) {
					var randomSymbols = machine._model.GetCustomMechanics<CustomRandomSymbolsWithConditions>();
					if(randomSymbols != null) {
						machine.OnPayout += OnPayout;
					} else {
						machine.OnEndMinigame += OnAfterBonusGame;
					}
				} else {
					machine.OnPayout += OnPayout;
				}

				if(_currentQuest._type == Quest.Type.FreeMaxBet || _currentQuest._type == Quest.Type.MaxBet) {
					// The player's bet index is saved only once (-1 means none is saved) so
					// CheckForComplete can restore it after the forced max bet.
					if(_currentQuest._type == Quest.Type.FreeMaxBet && _savedBetIndex == -1) {
						_savedBetIndex = SlotMachine.instance._model._currentBetAmountIndex;
					}
					machine.BetMax();
				}
				
				// The slot machine calls these delegates to test completion, and EndCurrentQuest
				// clears them.
				machine.CheckQuestCompleteBlocking = CheckForComplete;
				machine.CheckQuestCompleteBankroll = CheckForCompleteBankroll;
			}

			UpdateProgress();

			Debug.Log("QuestManager: StartNewQuest: theme: " + _currentQuest._themeId + ", type:" + _currentQuest._type);
		}
	}

	private void OnBetAmountChange(double d) {
		SetBonusProgressLevel();
	}

	private void SetBonusProgressLevel() {
		// A null or None quest leaves the previous index unchanged.
		if(_currentQuest != null && _currentQuest._type != Quest.Type.None)
			_bonusProgressLevelIndex = GetBonusProgressLevelForQuest(_currentQuest);
	}

	public int NumBonusLevelsAvailable(Quest quest) {
		// Counts the rows whose threshold lies within the bet steps above the quest's minimum. For
		// example, with 30 bet amounts and a minimum at index 10, there are 20 steps: 27 and 22
		// fail, 17 passes, so the result is 4.
		if(_round5Ian) {
			var minBetIndex = SlotMachine.instance._model.GetBetIndexForAmount(quest.GetMinBet());
			var count = SlotMachine.instance._model._betAmounts.Length;
			var betStepsFromMin = count - minBetIndex;
			for(int i = _progressLevels.Length - 1; i >= 0; i--) {
				var level = _progressLevels[i];
				if(betStepsFromMin > level._baseBetIndex) {
					return i + 1;
				}
			}
		}
		
		return 0;
	}

	public int GetBonusProgressLevelForQuest(Quest quest) {
		// Picks the highest row whose _baseBetIndex the current bet reaches. For example, current
		// index 25 and minimum 10 give 15, so the row at 12 (index 2) is chosen. A bet below the
		// minimum gives a negative difference and falls to 0.
		if(_round5Ian) {
			var minBetIndex = SlotMachine.instance._model.GetBetIndexForAmount(quest.GetMinBet());
			var curBetIndex = SlotMachine.instance._model._currentBetAmountIndex;
			var levelBetIndex = curBetIndex - minBetIndex;
			for(int i = _progressLevels.Length - 1; i >= 0; i--) {
				var level = _progressLevels[i];
				if(levelBetIndex >= level._baseBetIndex) {
					return i;
				}
			}
			return 0;
		}
		
		return 0;
	}

	public BonusProgressLevel GetBonusProgressLevel() {
		// When _round5Ian is false, the first row is always used.
		if(_round5Ian) {
			return _progressLevels[_bonusProgressLevelIndex];
		}
		
		return _progressLevels[0];
	}

	public void UpdateProgress() {
		// Only broadcasts. Progress itself is added by the spin, payout, bonus and timer handlers.
		if(OnQuestUpdate != null) {
			OnQuestUpdate(_currentQuest);
		}
	}

	/// <summary>
	/// Completion without any screens: the player levels up, gets credits, moves to the next
	/// level's quest and has the bet raised to that quest's minimum.
	/// </summary>
	public void CheckForCompleteBankroll() {
		if(_currentQuest.IsComplete()) {
			SlotMachineLobbyConfig newTheme;
			int rank;
			LevelUp(out newTheme, out rank);

			double completeCredits = _currentQuest.GetCoinWinnings();
			CreditBalance.instanceTotalCredits.AddCredits(completeCredits, true, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, 0, false, false);

			// LevelUp leaves _levelIndex untouched, so _levelIndex + 1 is the next level's index.
			StartNewQuest(GetQuest(_currentQuest._themeId, _levelIndex + 1));
			SlotMachine.instance._model.UpdateBetAmounts();
			NextRewardSliderManager.instance.CheckForNextReward();
			var machine = SlotMachine.instance;
			if(!DebugGameplayTracker.StatsRun(false) || DebugGameplayTracker.instance._bankrollConfig._increaseMinBetForQuest) {
				// By this point _currentQuest is already the newly started quest, so its minimum
				// bet applies.
				if(machine._model._currentBetAmount < _currentQuest.GetMinBet()) {
					machine.SetBetIndexByAmount(_currentQuest.GetMinBet());
				}
			}
		}
	}

	private float _showDelay = 0.5f;
	/// <summary>
	/// A value of -1 means no bet index is saved. Otherwise it holds the bet chosen before a
	/// FreeMaxBet quest forced the max bet.
	/// </summary>
	int _savedBetIndex = -1;

	/// <summary>
	/// Does nothing while the quest is incomplete, which lets the timer coroutine start it on every
	/// idle frame. On completion it locks the buttons, levels up, shows the count-up, reward and
	/// unlock screens, then waits for the reward screen before giving control back.
	/// </summary>
	private IEnumerator CheckForComplete() {
		if(_currentQuest.IsComplete()) {
			UiManager.instance.SetSlotMachineButtonStatus(false, true);
			UILobbyMap._showLevelUp = true;

			Debug.Log("QuestManager.CheckForComplete: Running quest complete flow");

			//Let the reward screen know that it shouldn't remove the lock until its ready
			QuestRewardScreen._blocking = true;

			SlotMachineLobbyConfig newTheme;
			int rank;
			LevelUp(out newTheme, out rank);

			//if we're on a FreeMaxBet quest, show a coutn up screen for that displaying coins won for that
			//quest
			if(_currentQuest._type == Quest.Type.FreeMaxBet && _currentQuest._coinsWonDuringQuest > 0) {
				// The count-up is only shown when coins were won during the quest.
				yield return new WaitForSeconds(0.5f);
				Debug.Log("QuestManager.CheckForComplete: Showing countup for FreeMaxBet quest");
				WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.freeMaxBetCountUpScreen, (v2) => {
					var screen = v2.GetComponent<FreeMaxBetCountUpScreen>();
					screen.SetCoinTotal(_currentQuest._coinsWonDuringQuest);
				}, BusyBehaviour.Queue);

				//wait until the count up screen has hidden
				while(WindowManager.instance.IsShowingWindow()) {
					// Yielding a non-null value other than a wait instruction resumes the
					// coroutine on the next frame.
					yield return 1;
				}
			}

			yield return new WaitForSeconds(_showDelay);
			SlotMachine.instance.SetAutoSpin(false);
			Debug.Log("QuestManager.CheckForComplete: Showing quest reward screen.");
			UiManager.instance.ShowQuestRewardScreen(_currentQuest);

			if(newTheme != null) {
				UiManager.instance.ShowNewGameUnlocked(newTheme, _scatterFlow);
			}
			if(rank != -1) {
				//pinata rank had 0 in it before scatter launched, so account for that
				UiManager.instance.ShowNewPinataUnlocked(rank, _scatterFlow || rank > 0);
			}
			if(TournamentDataManager.instance != null
				&& TournamentDataManager.instance._tournamentsOnTuning
				&& TournamentDataManager.instance._tournaments != null && TournamentDataManager.instance._tournaments.Length > 0) {
				// Tournaments are announced only on the level-up that lands exactly on the first
				// tournament's unlock level.
				if(DataPersister.instance._data.xpLevel == TournamentDataManager.instance._tournaments[0].unlockLevel) {
					UiManager.instance.ShowTournamentsUnlocked(_scatterFlow);
				}
			}

			//see if we unlocked a new chest
			if(!_singleDifficulty) {
				// Starts at row 1 and shows at most one chest: the first whose unlock level equals
				// the new xpLevel.
				for(int i = 1; i < _chestInfo.Length; i++) {
					var info = _chestInfo[i];
					if(info._unlockLevel == DataPersister.instance._data.xpLevel) {
						UiManager.instance.ShowChestUnlocked(info);
						break;
					}
				}
			}

			//see if the next level is a FreeMaxBetQuest and animate to that instead of the zeus bar
			var nextQuest = GetQuest(_currentQuest._themeId, _currentQuest._level);
			// Passing the finished quest's 1-based level as a 0-based index fetches the next
			// level; for example, a level 3 quest looks up index 3, which holds level 4. The
			// second and third branches defer their UI until all windows have closed.
			if(_scatterFlow || (nextQuest != null && nextQuest._type == Quest.Type.FreeMaxBet)) {
				NextRewardSliderManager.instance.UpdateRewardIndex();
				UiManager.instance.ShowFreeMaxBetEarned();
			} else if(SlotMachine.instance._model.UpdateBetAmounts()) {
				NextRewardSliderManager.instance.UpdateRewardIndex();
				WindowManager.instance._onWindowCloseAndQueueEmpty += ShowNewBetUnlocked;
			} else {
				WindowManager.instance._onWindowCloseAndQueueEmpty += ShowRewardSlider;
			}

			// Stays here until the reward screen clears the flag set above.
			while(QuestRewardScreen._blocking) {
				yield return 1;
			}

			if(_savedBetIndex >= 0) {
				// Restores the bet index that StartNewQuest saved for a FreeMaxBet quest.
				SlotMachine.instance.SetBetIndex(_savedBetIndex);
				_savedBetIndex = -1;
			}

			// A quest completed with the reels idle (a timed quest's seconds out) has no spin's end to give the buttons back.
			if(!SlotMachine.instance.IsSpinningOrEndOfSpin) {
				UiManager.instance.SetSlotMachineButtonStatus(true);
			}
			SlotMachine.instance._triedToSpin = false;

			Debug.Log("QuestManager.CheckForComplete: done");
		}
	}

	/// <summary>
	/// Applies the level-up to persisted data and hands out rewards. It reports any newly unlocked
	/// theme and the pinata rank, or -1 when no pinata unlocked.
	/// </summary>
	private void LevelUp(out SlotMachineLobbyConfig newTheme, out int pinataRank) {
		//level up
		DataPersister.instance._data.currentQuestPercent = 0.0d;
		// A level 3 quest sets xpLevel to 4.
		DataPersister.instance._data.xpLevel = _currentQuest._level + 1;

		if(_scatterFlow) {
			CleanProgressForLevel();
		}

		//unlock machines
		Brain.instance._keyManager.UnlockThemesOnLevelUp(out newTheme);
		//unlock pinatas
		if(!PinataUpgradeManager.DidPinataUnlock(out pinataRank)) {
			pinataRank = -1;
		}

		//add credits
		double completeCredits = _currentQuest.GetCoinWinnings();
		Brain.instance._credits.AddCredits(completeCredits, false, CreditBalanceModel.Giver.SlotMachineWin, 0d, false);

		// The gem and pinata rewards come from the chest row matching the quest's star index,
		// which is row 1 under single difficulty.
		int chestGemReward = GetChestInfo(_currentQuest._starIndex)._gemReward;
		Brain.instance._gems.AddCredits(chestGemReward, false, CreditBalanceModel.Giver.Other, 0d, false);

		//Award pinata points
		var chestKeyPoints = GetChestInfo(_currentQuest._starIndex)._pinataPoints;
		PinataUpgradeManager.AddUpgradePoints(chestKeyPoints);

		//add cards
		CardManagerModel.CheckForLevelUpCards(DataPersister.instance._data.xpLevel, newTheme != null || pinataRank != -1);

		if(OnQuestCompleteLevelUp != null) {
			OnQuestCompleteLevelUp(DataPersister.instance._data.xpLevel);
		}
	}

	public void StartQuestForLevel() {
		// xpLevel is 1-based, so level 1 maps to index 0. The star index is restored before the
		// quest starts so GetQuest applies it.
		int levelIndex = DataPersister.instance._data.xpLevel - 1;
		var data = DataPersister.instance._data;
		SetStarIndex(data.lastPlayedQuestStarIndex);
		StartNewQuest(data.lastPlayedQuestTheme, levelIndex);
	}

	private void CleanProgressForLevel() {
		DataPersister.instance._data.questProgress.Clear();
	}

	public bool ShouldShowOverviewScreen(Quest quest) {
		// The public form never applies the bet check that is used on entering the machine.
		return ShouldShowOverviewScreen(quest, false);
	}

	/// <summary>
	/// The checks run in order and the first match returns false. With the flags GotTuningData
	/// sets, level 1 quests and quests with any progress never show the overview.
	/// </summary>
	private bool ShouldShowOverviewScreen(Quest quest, bool onMachineEnter) {
		if(quest == null) {
			Debug.Log("QuestManager: ShouldShowOverviewScreen: false, quest is null");
			return false;
		} else if(quest._type == Quest.Type.None) {
			Debug.Log("QuestManager: ShouldShowOverviewScreen: false, quest type is None");
			return false;
		} else if(quest._level == 1 && !_scatterFlow) {
			Debug.Log("QuestManager: ShouldShowOverviewScreen: false, not scatter flow and level 1");
			return false;
		} else if(quest._progress > 0 && _round5Ian) {
			Debug.Log("QuestManager: ShouldShowOverviewScreen: false, has quest progress and Theo variant");
			return false;
		} else if(onMachineEnter && SlotMachine.instance._model._currentBetAmount >= quest.GetMinBet()) {
			Debug.Log("QuestManager: ShouldShowOverviewScreen: false, current bet > quest min bet");
			return false;
		}

		Debug.Log("QuestManager: ShouldShowOverviewScreen: true");
		
		return true;
	}

	public bool CanBetUnderQuestMin() {
		// With the values GotTuningData sets, this returns false.
		return _singleDifficulty && !_round5Ian;
	}

	private void ReturnToLobby() {
		Debug.Log("QuestManager.ReturnToLobby: Returning to lobby.");
		UiManager.instance.ShowLobby(true, false);
		// Each of these deferred handlers unsubscribes itself, so it runs once per subscription.
		WindowManager.instance._onWindowCloseAndQueueEmpty -= ReturnToLobby;
	}

	private void ShowNewBetUnlocked() {
		if(UiManager.instance._parentState == UiState.SlotMachine) {
			SlotMachine.instance._uiManagerSlotMachine.ShowNewBetUnlocked();
		}
		WindowManager.instance._onWindowCloseAndQueueEmpty -= ShowNewBetUnlocked;
	}

	private void ShowRewardSlider() {
		if(UiManager.instance._parentState == UiState.SlotMachine) {
			NextRewardSliderManager.instance.ShowReward();
		}
		WindowManager.instance._onWindowCloseAndQueueEmpty -= ShowRewardSlider;
	}

	/// <summary>
	/// Reads the finished spin's board, summary and bet and adds progress according to the quest
	/// type. Types not listed here gain nothing at spin start.
	/// </summary>
	private void OnSpinStart() {
		if(_currentQuest == null) {
			return;
		}

		var model = SlotMachine.instance._model;
		var amount = model.GetBetAmount();
		var board = model._symbolCollectionManagerModel._finalBoard;
		var spinSummary = model._currentSpinResultSummary;

		switch(_currentQuest._type) {
		case Quest.Type.SpinX:
			_currentQuest.AddProgress(1, amount);
			break;
		case Quest.Type.BetX:
			if(model._spinType == SlotMachineModel.SpinType.Paid) {
				// Progress grows by the bet amount, but only on paid spins.
				_currentQuest.AddProgress(amount, double.MaxValue);
			}
			break;
		case Quest.Type.MaxBet:

			if(SlotMachine.instance._model.IsMaxBetIndex()) {
				_currentQuest.AddProgress(1, amount);
			}
			break;
		case Quest.Type.FreeSpinX:
			if(model._spinType == SlotMachineModel.SpinType.FreeSpin) {
				_currentQuest.AddProgress(1, amount);
			}
			break;
		case Quest.Type.BonusGameX:
			if(spinSummary._minigamePlays > 0) {
				_currentQuest.AddProgress(1, amount);
			}
			break;
		case Quest.Type.CollectSymbolX:
			// On a spin with special spins, no progress is added when the quest symbol is the
			// respin mechanic's symbol.
			if(spinSummary._specialSpins > 0) {
				var respins = SlotMachine.instance._model.GetCustomMechanics<CustomRespins>();
				if(respins != null && _currentQuest.GetSymbolValue() == respins._symbol) {
					break;
				}
			}

			// Counts every board cell holding the quest symbol, whether or not it is on a winning
			// line.
			var total = 0;
			var sym = _currentQuest.GetSymbolValue();
			for(int i = 0; i < board.Length; i++) {
				for(int j = 0; j < board[i].Length; j++) {
					if(board[i][j]._symbolValue == sym) {
						total++;
					}
				}
			}

			_currentQuest.AddProgress(total, amount);
			break;
		case Quest.Type.WinSymbolX:
			//All payline results count here, even free dust/multidust etc
			var paylineResults = model._currentPaylineResults;
			var targetSymbol = _currentQuest.GetSymbolValue();
			var countedSymbol = 0;
			// A position on several winning paylines is counted once. For example, a cell on two
			// lines adds 1, not 2.
			var symbolCoords = new List<SymbolPosition>();//keep track of symbols we've already counted
			for(int i = 0; i < paylineResults.Count; i++) {
				var result = paylineResults[i];
				for(int j = 0; j < result._count; j++) {
					var pos = new SymbolPosition(result._reelPositions[j], result._symbolPositions[j]);
					var paylineSymbol = result._symbol;
					var actualSymbol = board[pos._reel][pos._position];
					if(actualSymbol._symbolValue == SymbolValue.Hi_Wild) {
						//A "Hi_Wild" in the bonus setup might not substitute all
						//the symbols it would in the actual game.
						paylineSymbol = SymbolValue.Hi_Wild;
					}
					//If the symbol is our quest symbol add it up
					if(paylineSymbol == targetSymbol && !symbolCoords.Contains(pos)) {
						countedSymbol++;
						symbolCoords.Add(pos);
					}
				}
			}
			_currentQuest.AddProgress(countedSymbol, amount);
			break;
		case Quest.Type.BigWinX:
			if(model._gotBigWin) {
				_currentQuest.AddProgress(1, amount);
			}
			break;
		case Quest.Type.WinX:
			_currentQuest.AddProgress(spinSummary._totalPayout, amount);
			break;
		case Quest.Type.WinTimes:
			// Any payout, minigame play or free-spin award counts as one win.
			if(spinSummary._totalPayout > 0 || spinSummary._minigamePlays > 0 || spinSummary._freeSpins > 0) {
				_currentQuest.AddProgress(1, amount);
			}
			break;
		case Quest.Type.WinXFreeSpins:
			var customRespins = model.GetCustomMechanics<CustomRespins>();
			// Payouts count when respins have just ended or the spin is a free spin.
			if(customRespins != null && customRespins._endedRespins) {
				_currentQuest.AddProgress(spinSummary._totalPayout, amount);
			} else if(model._spinType == SlotMachineModel.SpinType.FreeSpin) {
				_currentQuest.AddProgress(spinSummary._totalPayout, amount);
			}
			break;
		case Quest.Type.WinXBonusGame:
			var randomSymbols = model.GetCustomMechanics<CustomRandomSymbolsWithConditions>();
			if(randomSymbols != null && randomSymbols._triggered) {
				_currentQuest.AddProgress(spinSummary._totalPayout, amount);
			}
			break;
		case Quest.Type.Event:
			switch(_currentQuest._event) {
			case Quest.Event.AnimalZap:
				AnimalData animalData = null;
				// A spin counts when its summary carries mechanic data under this key.
				if(spinSummary.TryGetMechanicData<AnimalData>("animalValue", out animalData)) {
					_currentQuest.AddProgress(1, amount);
				}
				break;
			case Quest.Event.RespinX:
				if(model._spinType == SlotMachineModel.SpinType.Special) {
					_currentQuest.AddProgress(1, amount);
				}
				break;
			}
			break;
		}
	}

	private void OnPayout() {
		// For FreeMaxBet, payouts are collected for the count-up screen, with no update event
		// raised. Other types only broadcast progress.
		if(_currentQuest._type == Quest.Type.FreeMaxBet) {
			_currentQuest.AddWinningsDuringQuest(SlotMachine.instance._model._currentSpinResultSummary._totalPayout);
		} else {
			UpdateProgress();
		}
	}

	private void OnAfterBonusGame(MiniGameBase miniGameBase, TreasurePrize genericCoinPrize, bool showCongrats) {
		// Progress grows by the minigame prize quantity.
		_currentQuest.AddProgress(genericCoinPrize._quantity, SlotMachine.instance._model.GetBetAmount());
		UpdateProgress();
	}

	//Quest that "grade" itself over a time
	public void StartTimerForTimedQuest() {
		// Subscribes to the machine's disable event so the coroutine is stopped if the machine
		// shuts down mid-quest.
		_timedQuestCor = StartCoroutine(UpdateTimerQuestProgressCor());
		SlotMachine.instance.OnBeforeDisable += OnBeforeSlotMachineDisable;
	}

	private IEnumerator UpdateTimerQuestProgressCor() {
		// The bet is read once and reused for every frame of the timer.
		double bet = SlotMachine.instance._model.GetBetAmount();
		while(!_currentQuest.IsComplete()) {
			if(!SlotMachine.instance._inBonusGame) {
				
				// Progress is measured in frame time and is paused while a bonus game runs.
				_currentQuest.AddProgress(Time.deltaTime, bet, false);
				// Completion is only checked while the reels are idle and no free-spin or
				// special-spin sequence is running.
				if(!SlotMachine.instance.IsSpinningOrEndOfSpin && !SlotMachine.instance._inFreeSpinModeVfx && !SlotMachine.instance.IsSpecialSpinningOrWonSpecialSpins()) {
					StartCoroutine(CheckForComplete());
				}
				if(OnQuestUpdate != null) {
					OnQuestUpdate(_currentQuest);
				}
			}
			yield return null;
		}
		// Reaching this point means the quest is complete, so the disable hook is removed here as
		// well.
		_timedQuestCor = null;
		SlotMachine.instance.OnBeforeDisable -= OnBeforeSlotMachineDisable;

		//Staff get confused by the red bet buttons, so set normal colors instead of playing the tutorial
		SlotMachine.instance.SetBetButtonsNormal();
	}

	private void OnBeforeSlotMachineDisable() {
		// Only acts while the timer coroutine is still running.
		if(_timedQuestCor != null) {
			StopCoroutine(_timedQuestCor);
			_timedQuestCor = null;
			SlotMachine.instance.OnBeforeDisable -= OnBeforeSlotMachineDisable;
		}
	}

	public void AddMinigameWinnings(double totalWinnings) {
		if(_currentQuest == null) {
			return;
		}

		var model = SlotMachine.instance._model;
		var amount = model.GetBetAmount();

		// Only WinX quests count minigame winnings.
		if(_currentQuest._type == Quest.Type.WinX) {
			_currentQuest.AddProgress(totalWinnings, amount);
		}
	}

	//==============================================================
	// Various getters
	//==============================================================

	public Quest[] GetQuestsForLevel(int level) {
		// Returns an empty array for levels beyond the table or before tuning data exists.
		if(_data != null && level < _data.Length) {
			return _data[level].Values.ToArray();
		}
		return new Quest[0];
	}

	public Quest GetCurrentQuest() {
		return _currentQuest;
	}

	public Quest GetQuest(string themeId) {
		return GetQuest(themeId, _levelIndex);
	}

	public Quest GetQuest(string themeId, int level) {
		if(_data != null && level >= 0 && level < _data.Length) {
			Quest quest = null;
			// SetStarIndex is applied to the quest stored in the table itself. A missing theme or
			// level returns Quest.Empty, not null.
			if(_data[level].TryGetValue(themeId, out quest)) {
				quest.SetStarIndex(_starIndex);
				return quest;
			}
		}
		return Quest.Empty;
	}

	public Quest[] GetQuestsForTheme(string themeId) {
		// Returns the theme's quests in level order, skipping levels without that theme.
		var list = new List<Quest>();
		if(_data != null) {
			for(int i = 0; i < _data.Length; i++) {
				Quest quest;
				if(_data[i].TryGetValue(themeId, out quest)) {
					list.Add(quest);
				}
			}
		}
		return list.ToArray();
	}

	public Quest GetQuestForThemeAtCurrentLevel(string themeId) {
		Quest quest = null;
		// The IsMaxLevel guard keeps xpLevel - 1 inside the table. Unlike GetQuest, this returns
		// null when nothing is found.
		if(_data != null && !IsMaxLevel() && _data[DataPersister.instance._data.xpLevel - 1].TryGetValue(themeId, out quest)) {
			return quest;
		}
		return quest;
	}

	public double GetMinBet() {
		double minBet = 0;
		// A None quest has no minimum, so the result is 0.
		if(_currentQuest._type != Quest.Type.None) {
			minBet = _currentQuest.GetMinBet();
		}
		return minBet;
	}

	public float GetGoldPassPercent() {
		return _round5Ian ? 1.0f : 0.1f;
	}

	public double GetBonusPercent() {
		var bonusLevel = GetBonusProgressLevel();

		float percent = 1f;
		
		// For example, with the level 2 row, minimum index 10 and current index 25, the percent is
		// 9 + (15 - 12) * 0.25 = 9.75. A gold pass adds 1.0 while _round5Ian is set, giving 10.75.
		if(_currentQuest.ShouldApplyBonusPercent()) {
			var minBetIndex = SlotMachine.instance._model.GetBetIndexForAmount(_currentQuest.GetMinBet());
			var curBetIndex = SlotMachine.instance._model._currentBetAmountIndex;
			percent = bonusLevel.GetBonusPercent(minBetIndex, curBetIndex);
		}

		if(DataPersister.instance._data.HasGoldPass()) {
			percent += GetGoldPassPercent();
		}

		return percent;
	}

	public bool IsMaxLevel() {
		if(_data == null) {
			return true;
		}

		// For example, with 40 levels, xpLevel 41 counts as max. Missing tuning data also counts
		// as max.
		return DataPersister.instance._data.xpLevel > _data.Length;
	}

	public int GetMaxLevel() {
		if(_data == null) { return -1; }

		return _data.Length;
	}

	public bool IsFreeMaxBetQuest() {
		return _currentQuest != null && _currentQuest._type == Quest.Type.FreeMaxBet;
	}

	/// <summary>
	/// A free max bet quest's timer runs from its START until its seconds are out.
	/// </summary>
	public bool IsFreeMaxBetTimerRunning() {
		return IsFreeMaxBetQuest() && _timedQuestCor != null && !_currentQuest.IsComplete();
	}

	public bool IsTreasureNode(int nodeIndex) {
		return _treasureQuestLevels != null && _treasureQuestLevels.Count > 0 &&
			_treasureQuestLevels.Contains(nodeIndex);
	}

	public bool IsBossNode(int nodeIndex) {
		// For example, node index 3 matches boss level 4.
		return _bossQuestLevels != null && _bossQuestLevels.Count > 0 &&
			_bossQuestLevels.Contains(nodeIndex + 1);
	}

	public int GetFirstMultiThemeLevel() {
		if(_data == null) { return -1; }

		return _firstMultiThemeLevel;
	}

	public int GetFirstBossNode() {
		// Returns the first level in the order it appeared on the tuning line.
		if(_bossQuestLevels != null && _bossQuestLevels.Count > 0) {
			return _bossQuestLevels[0];
		}
		return -1;
	}

	public bool ShowQuestsInLobby() {
		return _scatterFlow && !IsMaxLevel();
	}

	public void SetLevelIndex(int levelIndex) {
		_levelIndex = levelIndex;
	}

	public int GetMaxStarsForLevel(int level) {
		// For example, with unlock levels 5 and 10, level 7 gets 2 stars and level 10 gets 3.
		return
			level >= _unlockLevel3 ? 3 :
			level >= _unlockLevel2 ? 2 :
			1;
	}

	public int GetStarIndex() {
		return _starIndex;
	}

	public void SetStarIndex(int starIndex, bool reset = false) {
		// With _singleDifficulty set, every caller's value is replaced by chest row 1.
		if(_singleDifficulty) {
			starIndex = SINGLE_DIFFICULTY_CHEST_INDEX;
		}
		_starIndex = starIndex;

		if(_currentQuest != null && _currentQuest._type != Quest.Type.None) {
			_currentQuest.SetStarIndex(starIndex);
			// Resetting wipes the current quest's progress and rebroadcasts it.
			if(reset) {
				_currentQuest.Reset();
				UpdateProgress();
			}
		}
	}

	public class BonusProgressLevel {
		public int _baseBetIndex;
		public float _basePercent;
		public float _addPercent;

		public float GetBonusPercent(int minBetIndex, int currentIndex) {
			// Grows linearly past the row's threshold. For example, 9 + (25 - 10 - 12) * 0.25 =
			// 9.75.
			return _basePercent + (currentIndex - minBetIndex - _baseBetIndex) * _addPercent;
		}
	}
}
