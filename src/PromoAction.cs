/*
 * Turns one dash-separated action string into a promo action, checks whether it may run, and
 * carries it out. The first field names the ActionType, later fields depend on it, and for some
 * types the trailing fields are kept as theme ids. Buff and NewUnlockCost actions become passive:
 * TriggerAction stamps an end time from server time and stores them in persisted data.
 * CheckPassives later prunes expired ones, while GetPassiveBuffMod and GetPassiveUnlockCost fold
 * the live ones into a multiplier or the lowest key cost.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using ZENLANIX;
using UnityEngine;

public class PromoAction
{
    public enum ActionType
    {
        None,
        Buff,
        TryEnterMachine,
        NewUnlockCost,
        WheelSpin,
        OpenAppPage,
        ShowLimit,
        DontActivate,
        EventTimer,
        FacebookConnect,
        NotificationEnable,
        DailyVip
    }

    public enum GiftType
    {
        None,
        Coins,
        Exp,
        Keys,
        Gems,
    }

    public string _promoId;
    /// <summary>
    /// ActionType stored as an int; it stays 0, None, when the string is empty or its first field
    /// is not a known type name.
    /// </summary>
    public int _type;
    public int _gift;
    /// <summary>
    /// Key cost for NewUnlockCost actions and maximum show count for ShowLimit actions.
    /// </summary>
    public double _amount;
    public double _minutes;
    /// <summary>
    /// A percentage: GetBuffMod divides it by 100, so 50 adds 0.5 to the passive multiplier.
    /// </summary>
    public double _buffModifier;
    public List<string> _themeIds;
    /// <summary>
    /// Set from server time by TriggerAction; CheckPassives drops the action once server time
    /// passes it.
    /// </summary>
    public System.DateTime _endTime;

    public PromoAction() { }

    public PromoAction(string promoId, string action)
    {
        // Null or empty input leaves every field at its default, _promoId included, so the action
        // reads as None with no themes.
        if(string.IsNullOrEmpty(action))
        {
            return;
        }

        _promoId = promoId;
        _gift = 0;
        int curr = 0;
        // Fields are consumed in order through curr; e.g. 'Buff-Coins-50-60-all' gives gift Coins,
        // modifier 50, 60 minutes and themes [all]. A missing field makes the indexing throw, and
        // a non-numeric one makes double.Parse throw.
        string[] actionSplit = action.Split('-');
        ActionType actionType = ActionType.None;
        // An unknown type name returns here with _promoId set but _type left at 0.
        if(!actionSplit[curr++].TryParseEnum(out actionType))
        {
            return;
        }
        _type = (int)actionType;
        // Types without a case here read no further fields, ignore any extras and keep _themeIds
        // null.
        switch(actionType)
        {
            case ActionType.None:
                break;

            case ActionType.Buff:
                _gift = (int)actionSplit[curr++].ParseEnum<GiftType>();
                _buffModifier = double.Parse(actionSplit[curr++]);
                _minutes = double.Parse(actionSplit[curr++]);
                ParseThemes(curr, actionSplit);
                break;

            case ActionType.TryEnterMachine:
                ParseThemes(curr, actionSplit);
                break;

            case ActionType.NewUnlockCost:
                _amount = double.Parse(actionSplit[curr++]);
                _minutes = double.Parse(actionSplit[curr++]);
                ParseThemes(curr, actionSplit);
                break;

            case ActionType.WheelSpin:
                break;

            case ActionType.ShowLimit:
                _amount = double.Parse(actionSplit[curr++]);
                break;
        }
    }

    public string ToStringSpecial()
    {
        return string.Format("ActionType({0}), GiftType({1}), Amount({2}), Duration({3}), BuffMod({4}%), ThemeIds({5}), EndTime({6})",
            (ActionType)_type, (GiftType)_gift, _amount, _minutes, _buffModifier, string.Join(",", _themeIds.ToArray()), _endTime);
    }

    /// <summary>
    /// Every field from startIndex to the end becomes a theme id; when startIndex equals the
    /// length, the list is empty rather than null.
    /// </summary>
    void ParseThemes(int startIndex, string[] data)
    {
        List<string> themes = new List<string>();
        for(int i = startIndex; i < data.Length; i++)
        {
            themes.Add(data[i]);
        }

        _themeIds = themes;
    }

    public bool ContainsTheme(string themeId)
    {
        // No themes means no machine matches here, whereas IsValid treats a missing theme list as
        // valid.
        if(_themeIds == null || _themeIds.Count == 0)
        {
            return false;
        }

        // List.Contains is case-sensitive, so only the two spellings 'all' and 'All' act as
        // wildcards; IsValid lowercases instead.
        return _themeIds.Contains("all") || _themeIds.Contains("All") || _themeIds.Contains(themeId);
    }

    /// <summary>
    /// Type-specific gates run first; then at least one theme must be 'all' in any case or valid
    /// for the game, and a null or empty theme list passes.
    /// </summary>
    public bool IsValid()
    {
        switch ((ActionType)_type)
        {
            case ActionType.ShowLimit:
            {
                PersistedDataLog log = PersistedDataLog.GetLog();
                // shownPromoLog counts showings per promo id and is incremented by
                // PromoInfo.SetPromoActiveTimes; e.g. _amount 3 rejects the promo once the count
                // reaches 3.
                if (log.shownPromoLog.ContainsKey(_promoId) && log.shownPromoLog[_promoId] >= _amount)
                {
                    ZENLANIX.Debug.Log("PromoAction: ShowLimit reached for promo " + _promoId);
                    return false;
                }
                break;
            }
            case ActionType.FacebookConnect:
            {
                bool connectedCampaignCompleted = Tracking.IsObjectiveComplete(TrackingObjective.FacebookConnected);
                // In any of these cases the connect reward is granted here before rejecting, so
                // validating has a side effect.
                if (SocialNetworkFacebook._loggedIn || FB.IsLoggedIn || DataPersister.instance._data.IsUnderAge() || connectedCampaignCompleted)
                {
                    SocialNetworkFacebook.GiveConnectReward();
                    ZENLANIX.Debug.Log("PromoAction: facebook connect already logged in or underage");
                    return false;
                }
                break;
            }
            case ActionType.NotificationEnable:
            {
                PersistedDataLog log = PersistedDataLog.GetLog();
                if (log.incPuStatus == IncentivizedPush.IncentivizedPushStatus.Connected || log.incPuStatus == IncentivizedPush.IncentivizedPushStatus.Yes)
                {
                    ZENLANIX.Debug.Log("PromoAction: notifications already active");
                    return false;
                }
                
                else if (Tracking.IsObjectiveComplete(TrackingObjective.GotIncentivizedPushReward))
                {
                    // The incentivized push reward was already earned, so the status is recorded
                    // as Yes, registration runs, and the promo is not shown.
                    log = PersistedDataLog.GetLog();
                    log.incPuStatus = IncentivizedPush.IncentivizedPushStatus.Yes;
                    DeviceNotifs.RegisterForPushNotifications();
                    return false;
                }
                break;
            }
            case ActionType.DailyVip:
            {
                if (Brain.instance._vipManagerModel._promoActive)
                {
                    ZENLANIX.Debug.Log("PromoAction: daily vip already active");
                    return false;
                }
                break;
            }
        }

        bool valid = false;
        if(_themeIds == null || _themeIds.Count == 0)
        {
            valid = true;
        }
        else
        {
            for(int i = 0; i < _themeIds.Count; i++)
            {
                string themeId = _themeIds[i];
                if(themeId.ToLower() == "all" || UiManager.instance.IsThemeValidForGame(themeId))
                {
                    valid = true;
                    break;
                }
            }
        }

        if(!valid)
        {
            ZENLANIX.Debug.Log("PromoAction: no valid theme ids for action " + (ActionType)_type + " for promo " + _promoId);
        }
        return valid;
    }

    /// <summary>
    /// None, ShowLimit, DontActivate, EventTimer and DailyVip have no case here and do nothing when
    /// triggered.
    /// </summary>
    public void TriggerAction(PromoV2 promo)
    {
        switch((ActionType)_type)
        {
            case ActionType.Buff:
            case ActionType.NewUnlockCost:
                // Uses server time, as CheckPassives does, so _minutes 60 keeps the action live
                // for one hour of server time; the data is saved right after adding it.
                _endTime = ServerTimeManager.instance.GetServerTimeUtcNow().AddMinutes(_minutes);
                DataPersister.instance._data.AddPassivePromoAction(this);
                DataPersister.instance.SaveData();
                break;

            case ActionType.TryEnterMachine:
                if(UILobbyMap.instance != null)
                {
                    // Reads the first theme id, so a TryEnterMachine action string needs at least
                    // one theme field.
                    UILobbyMap.instance.ShowSlotMachineSelection(-1, false, _themeIds[0]);
                }
                else
                {
                    //hack: just using UILobby's method
                    UILobby.instance.SelectTheme(_themeIds[0], true);
                }
                break;

            case ActionType.WheelSpin:
                ZENLANIX.Debug.LogError("PromoAction: WheelSpin not supported yet");
                break;

            case ActionType.OpenAppPage:
                UpdateDialog.GoToAppStore();
                break;

            case ActionType.FacebookConnect:
                SocialNetworkFacebook.FacebookLogin(
                    (firstName, id) =>
                    {
                        ZENLANIX.Debug.Log("Promo: FB connect success! firstName=" + firstName + ", id=" + id);
                        // promo may be null; the success callback hides it only when one was
                        // passed.
                        if(promo != null)
                        {
                            promo.TryHide();
                        }
                    },
                    (s) =>
                    {
                        ZENLANIX.Debug.LogError("Promo: FB connect error! " + s);
                    }
                    
                );
                break;

            case ActionType.NotificationEnable:
                PersistedDataLog log = PersistedDataLog.GetLog();
                log.incPuStatus = IncentivizedPush.IncentivizedPushStatus.Yes;
                log.incPuSeenTime = ServerTimeManager.instance.GetServerTimeUtcNow(true);
                log.incPuSeenCount += 1;
                DeviceNotifs.RegisterForPushNotifications();
                break;
        }
    }

    /// <summary>
    /// Returns the fraction this action adds for buffType, or 0 when the type, gift, machine state
    /// or theme does not match.
    /// </summary>
    public double GetBuffMod(GiftType buffType)
    {
        //if type is active and gift matches
        if(_type == (int)ActionType.Buff && _gift == (int)buffType)
        {
            //if theme is active: what the game awards in a machine comes with a spin (its payout,
            //bonus games, quests), a purchase never does
            if(SlotMachine.instance != null && SlotMachine.instance.IsSpinningOrEndOfSpin && ContainsTheme(SlotMachine.instance._themeId))
            {
                return _buffModifier / 100.0;
            }
        }
        return 0;
    }

    /// <summary>
    /// Works on a copy: expired actions are dropped from it, cb sees each unexpired one in order,
    /// and the copy replaces the stored array. Nothing is saved here, and a null array skips cb
    /// entirely.
    /// </summary>
    public static void CheckPassives(System.Action<PromoAction> cb)
    {
        PersistedData data = DataPersister.instance._data;
        if(data.passivePromoActions == null)
        {
            return;
        }
        System.DateTime currentTime = ServerTimeManager.instance.GetServerTimeUtcNow();
        List<PromoAction> persistedActions = data.passivePromoActions.ToList();
        for(int i = 0; i < persistedActions.Count; i++)
        {
            if(currentTime > persistedActions[i]._endTime)
            {
                persistedActions.RemoveAt(i);
                // Step back so the element that shifted into slot i is not skipped.
                i--;
            }
            else if(cb != null)
            {
                cb(persistedActions[i]);
            }
        }

        data.passivePromoActions = persistedActions.ToArray();
    }

    public static double GetPassiveBuffMod(GiftType buffType)
    {
        // Starts at 1 so the result is a multiplier; live Coins buffs of 25 and 50 give 1 + 0.25 +
        // 0.5 = 1.75.
        double mod = 1.0f;
        CheckPassives((action) =>
        {
            mod += action.GetBuffMod(buffType);
        });
        return mod;
    }

    /// <summary>
    /// Returns -1 before tuning data is downloaded or when no live NewUnlockCost action covers
    /// themeId; otherwise the lowest matching _amount, truncated to int, so amounts 5 and 3 give 3.
    /// </summary>
    public static int GetPassiveUnlockCost(string themeId)
    {
        int keyCost = -1;

        if(!TuningDataManager.instance._tuningDataDownloaded)
        {
            return keyCost;
        }

        CheckPassives((action) =>
        {
            if(action._type == (int)ActionType.NewUnlockCost && action.ContainsTheme(themeId))
            {
                if(keyCost == -1 || action._amount < keyCost)
                {
                    keyCost = (int)action._amount;
                }
            }
        });
        return keyCost;
    }
}
