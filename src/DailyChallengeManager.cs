/*
 * Tracks daily challenge quests. Tuning text is parsed into one quest per type, slot spins and
 * piñata plays add progress, and each finished quest is handed to a popup that pays it out.
 * Progress and the collected list live in persisted data keyed by the quest type's name. Every
 * read or write first runs a once-per-frame clock check that wipes both when the server's local
 * date moves past the stored one. Finished quests are shown one at a time: CheckForComplete opens
 * a popup for the first finished, unpaid quest, the popup calls GiveRewardForQuest when its coins
 * land, and destroying the popup calls CheckForComplete again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public static class DailyChallengeManager
{
    public static event Action OnChallengesReset;

    /// <summary>
    /// Time.time of the last clock check, so UpdateChallengeTime does its work at most once per
    /// frame.
    /// </summary>
    private static float _lastTimeUpdate;
    /// <summary>
    /// Time from the last clock check to the next local midnight; it stays at its default of zero
    /// until a check finds that time has moved forward.
    /// </summary>
    private static TimeSpan _timeLeft;

    /// <summary>
    /// GotTuningData replaces this whole dictionary, and it holds at most one quest per type.
    /// </summary>
    public static Dictionary<Quest.Type, Quest> _questDict { get; private set; }

    /// <summary>
    /// Read through the persister on every access, so progress always goes to the data object it
    /// currently holds.
    /// </summary>
    private static PersistedData _pd { get { return DataPersister.instance._data; } }

    static DailyChallengeManager()
    {
        // Empty until tuning with a challenge section arrives, so the handlers have nothing to count.
        _questDict = new Dictionary<Quest.Type, Quest>();
    }

    public static void Init()
    {
        // Init runs on every tuning arrival: the handlers are taken off first so each is on once.
        SlotMachine.instance.OnSpinStart -= OnSpinStart;
        SlotMachine.instance.OnSpinStart += OnSpinStart;
        SlotMachine.instance.OnEndOfSpinSequenceDone -= CheckForComplete;
        SlotMachine.instance.OnEndOfSpinSequenceDone += CheckForComplete;

        HourlyBonusPinataWindow.OnPinataPlay -= OnPinataPlay;
        HourlyBonusPinataWindow.OnPinataPlay += OnPinataPlay;
        HourlyBonusPinataWindow.OnPinataComplete -= CheckForComplete;
        HourlyBonusPinataWindow.OnPinataComplete += CheckForComplete;

        TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
    }

    static void OnPinataPlay()
    {
        if (!_questDict.ContainsKey(Quest.Type.PinataX))
        {
            return;
        }

        // Progress stops once the quest reports itself complete.
        Quest quest = _questDict[Quest.Type.PinataX];
        if (!quest.IsComplete())
        {
            quest.AddProgress(1);
        }
    }
    
    /// <summary>
    /// Runs at the start of every spin. Each incomplete SpinX quest gains one per spin, while
    /// BigWinX and FreeSpinXTriggers gain one only when the machine's model shows a big win or a
    /// nonzero free-spin count at that moment. Other types are not counted here.
    /// </summary>
    static void OnSpinStart()
    {
        foreach (KeyValuePair<Quest.Type, Quest> keyVal in _questDict)
        {
            Quest quest = keyVal.Value;
            if (quest.IsComplete())
            {
                continue;
            }

            switch (quest._type)
            {
                case Quest.Type.SpinX:
                    quest.AddProgress(1);
                    break;
                case Quest.Type.BigWinX:
                    if (SlotMachine.instance._model._gotBigWin)
                    {
                        quest.AddProgress(1);
                    }
                    break;
                case Quest.Type.FreeSpinXTriggers:
                    if (SlotMachine.instance._model._currentSpinResultSummary._freeSpins > 0)
                    {
                        quest.AddProgress(1);
                    }
                    break;
            }
        }
    }

    public static void CheckForComplete()
    {
        // && binds tighter than ||, so this waits while a popup is up, or while the player is in
        // the slot machine with free spins running or won; outside the machine, free spins don't
        // block.
        if (DailyChallengePopupWindow._isBlocked || UiManager.instance.InSlotMachine && SlotMachine.instance._isFreeSpinningOrWonFreeSpins)
        {
            return;
        }

        foreach (KeyValuePair<Quest.Type, Quest> keyVal in _questDict)
        {
            Quest quest = keyVal.Value;
            // A quest stays uncollected until the popup's coins land, so the _isBlocked flag set
            // at once by ShowPopup is what stops a second popup for the same quest.
            if (!quest.IsComplete() || IsCollected(quest))
            {
                continue;
            }

            SetCollected(quest);
            // Only one popup opens per call; the popup's OnDestroy calls back here to show the
            // next finished quest.
            break;
        }
    }

    /// <summary>
    /// This isn't a coroutine because this could be ran from editor and changing this setup would require an overhaul on all challenges
    /// I tested that this works from editor, so I don't see any reason to change the layout of this thing
    /// </summary>
    static void UpdateChallengeTime()
    {
        // Time.time doesn't change within a frame, so many progress reads in one frame cost a
        // single server-time lookup.
        if (_lastTimeUpdate == Time.time)
        {
            return;
        }

        // Stamped before the reset below, so any call back into this method during that reset in
        // the same frame returns at once.
        _lastTimeUpdate = Time.time;

        DateTime utcNow = ServerTimeManager.instance.GetServerTimeUtcNow();
        DateTime time = ServerTimeManager.instance.GetServerTimeLocal();
        // Caps how far the local server clock may run ahead of UTC at one day.
        if (time > utcNow.AddDays(1))
        {
            time = utcNow.AddDays(1);
        }

        // Only forward moves count: an earlier time leaves the stored date and _timeLeft as they
        // were.
        if (time > _pd._dailyChallengeDate)
        {
            // Comparing calendar dates resets once per local day. A stored 23:50 and a now of
            // 00:05 the next day resets; 08:00 to 21:00 on the same day only updates the stamp.
            if (time.Date > _pd._dailyChallengeDate.Date)
            {
                ResetChallengeProgress();
            }

            _pd._dailyChallengeDate = time;
            // Time until the next local midnight; at 22:30 this is 1:30:00.
            _timeLeft = time.AddDays(1).Date.Subtract(time);
        }
    }

    public static void ResetChallengeProgress()
    {
        // New collections replace the old ones rather than clearing them.
        _pd._dailyChallengeProgress = new Dictionary<string, double>();
        _pd._dailyChallengeCollected = new List<string>();

        if (_questDict != null)
        {
            foreach (KeyValuePair<Quest.Type, Quest> keyVal in _questDict)
            {
                keyVal.Value.Reset();
            }
        }

        if (OnChallengesReset != null)
        {
            // Raised only after every quest's Reset has run.
            OnChallengesReset();
        }
    }

    public static double GetChallengeProgress(Quest.Type questType)
    {
        UpdateChallengeTime();

        string typeStr = questType.ToString();
        // A type that was never set reads as zero.
        if (!_pd._dailyChallengeProgress.ContainsKey(typeStr))
        {
            return 0;
        }

        return _pd._dailyChallengeProgress[typeStr];
    }

    public static void SetChallengeProgress(Quest.Type questType, double progress)
    {
        UpdateChallengeTime();

        string typeStr = questType.ToString();
        // Writing creates the entry for a new type, and an existing value is overwritten, not
        // added to.
        if (!_pd._dailyChallengeProgress.ContainsKey(typeStr))
        {
            _pd._dailyChallengeProgress.Add(typeStr, 0);
        }

        _pd._dailyChallengeProgress[typeStr] = progress;
    }

    public static bool IsCollected(Quest quest)
    {
        UpdateChallengeTime();

        // Collected quests are stored by type name, so each type can be marked collected once per
        // day.
        return _pd._dailyChallengeCollected.Contains(quest._type.ToString());
    }

    /// <summary>
    /// Only opens the popup; GiveRewardForQuest adds the quest to the collected list later.
    /// </summary>
    static void SetCollected(Quest quest)
    {
        DailyChallengePopupWindow.ShowPopup(quest);        
    }

    /// <summary>
    /// Called from the popup when its first coin lands. It pays the quest's coins, marks the quest
    /// collected and counts it toward CompleteOthers.
    /// </summary>
    public static void GiveRewardForQuest(Quest quest)
    {
        Brain.instance._credits.AddCredits(
            quest.GetCoinWinnings(),
            false,
            CreditBalanceModel.Giver.SlotMachineWin
        );

        _pd._dailyChallengeCollected.Add(quest._type.ToString());

        // EXCEPTION - Please add this completion as complete in the CompleteOthers challenge
        Quest.Type others = Quest.Type.CompleteOthers;
        // The CompleteOthers quest doesn't count its own completion, and it stops counting once
        // complete.
        if (quest._type != others && _questDict.ContainsKey(others) && !_questDict[others].IsComplete())
        {
            _questDict[others].AddProgress(1);
        }

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.daily_challenge)
        {
            interaction = TrackingEvent.Interaction.collect.ToString(),
            coin_source = (ulong)quest.GetCoinWinnings(),
            sub4 = quest._type.ToString(),
            sub5 = quest._displayName
        });
    }

    public static TimeSpan GetResetTimeLeft()
    {
        UpdateChallengeTime();
        return _timeLeft;
    }

    //This works off the assumption that it can only happen once in the lifetime of the app
    //This gets the DailyChallenge Dictionary on a better start speed then if if failed first
    public static void GotTuningData(TuningData tuningData)
    {
        // Missing or empty challenge text keeps the quests already loaded.
        if (String.IsNullOrEmpty(tuningData._dc))
        {
            return;
        }

        Dictionary<Quest.Type, Quest> challenges = new Dictionary<Quest.Type, Quest>();

        // The text holds one quest per line. Blank lines and lines starting with # are skipped,
        // and lines the parser returns null for are dropped.
        foreach (string line in tuningData._dc.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries))
        {
            if (string.IsNullOrEmpty(line.Trim()) || line.StartsWith("#"))
                continue;

            var quest = Quest.ParseQuest(line, true);
            if ( quest != null )
            {
                // Dictionary.Add throws if two lines parse to the same type, which ends the parse
                // and leaves the old quests in place.
                challenges.Add(quest._type, quest);
            }
        }

        // The new set is swapped in only after the whole text is parsed, so the handlers never see
        // a half-built set.
        _questDict = challenges;
    }

    public static void DebugAddProgress(Quest.Type type, double progress)
    {
        // Throws if the type has no configured quest.
        _questDict[type].AddProgress(progress);
    }
}
