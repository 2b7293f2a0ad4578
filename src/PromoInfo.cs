/*
 * Holds one promo's configured data and decides when it may be shown. InitAndValidate maps the
 * _trigger and _type strings to enums and validates the combos; each ComboInfo parses its
 * '|'-separated action string into PromoAction objects, runs their IsValid checks and later
 * triggers them. Timing state lives in the persisted log: SetPromoActiveTimes records activation
 * per view id and per display group (_segmentName) and counts shows per promo id. InActiveTime,
 * InRetriggerTime, IsDisplayGroupBlocked and OnCooldown compare those entries with
 * DateTime.UtcNow, and IsCurrentlyValidPromo joins these time gates with VIP level, SKU and combo
 * checks.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PromoInfo
{
    /// <summary>
    /// One package in a promo: reward amounts, store price text, card drops, and the actions parsed
    /// from _actions.
    /// </summary>
    [Serializable]
    public class ComboInfo
    {
        public double _coinAmount;
        [UnityEngine.HideInInspector]
        public double _expAmount;
        [UnityEngine.HideInInspector]
        public int _keyAmount;
        public int _vipPoints;
        [UnityEngine.HideInInspector]
        public int _stamps;
        public string _sku;
        public string _strikeThrough;
        public int _bonusPercent;
        public string _actions;
        [UnityEngine.HideInInspector]
        public Tag _tag;

        public string _gemStrikeThrough;
        public int _gemBonusPercent;
        public double _gemAmount;

        public string _cardDropTable;
        public int _numCards;

        /// <summary>
        /// Filled lazily by Validate; TriggerActions and PromoInfo.GetActionsOfType index it
        /// directly, so Validate must run first.
        /// </summary>
        public PromoAction[] _promoActions;

        /// <summary>
        /// Created once by GetOrCreateGift; ClaimGift logs and returns false while it is null.
        /// </summary>
        private FreeGifts _gift;
        
        public bool Validate(string promoId)
        {
            //check card info
            if(!string.IsNullOrEmpty(_cardDropTable)) //only validate if they are listed
            {
                // A listed drop table with zero cards is accepted without a lookup.
                if (_numCards > 0 && !CardManagerModel.HasDropTable(_cardDropTable))
                {
                    ZENLANIX.Debug.Log(string.Format("ComboInfo: drop table not found. promoId: {0}, dropTable {1}, numCards {2}", 
                        promoId, _cardDropTable, _numCards));
                    return false;
                }   
            }

            // E.g. 'Buff-Coins-50-60-all|ShowLimit-3' yields two actions; an empty _actions splits
            // into one empty string, which parses to a None action that passes IsValid.
            string[] splits = _actions.Split(new char[] { '|' });
            // Parses only when the array is missing or its length differs from the split count, so
            // repeat validation reuses the same PromoAction objects.
            if (_promoActions == null || _promoActions.Length != splits.Length)
            {
                _promoActions = new PromoAction[splits.Length];
                for (int i = 0; i < splits.Length; i++)
                {
                    _promoActions[i] = new PromoAction(promoId, splits[i]);
                }
            }

            for (int i = 0; i < _promoActions.Length; ++i)
            {
                //if even one action is invalid, return false
                if (!_promoActions[i].IsValid())
                {
                    return false;
                }
            }

            return true;
        }

        public void TriggerActions(PromoV2 promo)
        {
            for (int i = 0; i < _promoActions.Length; i++)
            {
                _promoActions[i].TriggerAction(promo);
            }
        }

        public bool HasActionType(PromoAction.ActionType actionType)
        {
            if (_promoActions == null)
            {
                return false;
            }

            foreach (PromoAction action in _promoActions)
            {
                if (action._type == (int) actionType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The gift is built once and cached; later calls return it whatever giftGuid they pass.
        /// Its quantity is _coinAmount cast to ulong, so 1500.7 becomes 1500.
        /// </summary>
        public FreeGifts GetOrCreateGift(string giftGuid)
        {
            if (_gift == null)
            {
                _gift = new FreeGifts()
                {
                    giftGuid = giftGuid,
                    giftSource = "promo",
                    prizeId = 1001,
                    quantity = (ObscuredULong) (ulong) _coinAmount,
                    isPermanent = true
                };
            }

            return _gift;
        }

        public bool ClaimGift()
        {
            if (_gift == null)
            {
                ZENLANIX.Debug.LogError("null gift in promo");
                return false;
            }

            // Claimability is read before claiming, so the result reports whether the gift was
            // still claimable; ClaimPromoGift runs either way.
            bool claimable = FreeGiftManager.instance.IsGiftClaimable(_gift);
            _gift.ClaimPromoGift();
            return claimable;
        }

        public string GetFullSku()
        {
            // Concatenating with string.Empty turns a null _sku into an empty string.
            return string.Empty + _sku;
        }

        public string GetFullStrikeThrough()
        {
            // Same null-to-empty behavior for the strike-through text.
            return string.Empty + _strikeThrough;
        }

        public override string ToString()
        {
            // Placeholder {8} is stamps, placed after VIP points in the text though it is the
            // ninth argument.
            return string.Format(
                "Coin Amount: {0:N0}, Exp Amount: {1:N0}, Keys: {2}, Vip Points: {3}, Stamps: {8}, Sku: {4}, Strikethrough: {5}, Bonus Percent: {6}%, Actions: {7}, Card DropTable: {9}, NumCards: {10}",
                _coinAmount, _expAmount, _keyAmount, _vipPoints, _sku, _strikeThrough, _bonusPercent, _actions, _stamps, _cardDropTable, _numCards);
        }

        public IAPPackageData GetIAPPackageData(bool coinStore = false)
        {
            return new IAPPackageData(this, coinStore);
        }
    }

    public enum PromoType
    {
        Sale,
        CoinStore,
        Event,
        Gift,
        ConsecutiveDays,
        GemStore,
        TournamentPack,
        None,
        VipData
    }

    public enum SaleType
    {
        Default,
        ValueAddSale,
        DiscountSale
    }

    public enum TriggerType
    {
        Auto,
        Welcome,
        ConsecutiveDays,
        OocNoTourney,
        OocTourney,
        Bigwin,
        Active
    }

    public enum Tag
    {
        None,
        Hot,
        BestValue
    }

    [UnityEngine.HideInInspector]
    public string _coinStoreName;
    public string _id;
    public string _segmentName;
    public string _url;

    /// <summary>
    /// Display group window in minutes: SetPromoActiveTimes keeps the group's activation time
    /// within it, and IsDisplayGroupBlocked blocks for that long after it.
    /// </summary>
    [UnityEngine.TooltipAttribute("display_duration")]
    public double _triggerTime;
    /// <summary>
    /// Minutes after per-view activation during which InRetriggerTime is true and ReadyToActivate
    /// false.
    /// </summary>
    [UnityEngine.TooltipAttribute("retrigger_interval")]
    public double _retriggerTime;
    /// <summary>
    /// Minutes after the last seen time during which auto-triggered shows are on cooldown.
    /// </summary>
    public double _timeBetweenShows;

    public string _type;
    public string _trigger;

    [UnityEngine.HideInInspector]
    public TriggerType _triggerType;
    [UnityEngine.HideInInspector]
    public PromoType _promoType;

    //Time in minutes to show the dialog, once triggered
    [UnityEngine.TooltipAttribute("short show_time")]
    public int _showTime;
    public int _priority;
    public int _priority2;
    /// <summary>
    /// Null, empty or 'All' matches any VIP level; other values compare case-insensitively with the
    /// player's current level name.
    /// </summary>
    public string _vipLevel;

    public DateTime _startDateUTC;
    public DateTime _endDateUTC;
    [UnityEngine.HideInInspector]
    public double _promoTime;

    public ComboInfo[] _comboInfo;
    /// <summary>
    /// Index into _comboInfo read by GetPurchasingCombo.
    /// </summary>
    [UnityEngine.HideInInspector]
    public int _purchasingCombo;

    [UnityEngine.HideInInspector]
    public SaleType _saleType;
    [UnityEngine.HideInInspector]
    public double _salePercent;

    //New dynamic animation tokens
    public string _tokenName;
    public string _tokenState;
    public string _tokenName2;
    public string _tokenState2;

    public bool _forceSkip;

    /// <summary>
    /// Cached by GetViewId; it keys per-view activation and seen times, so the same id with
    /// different tokens is tracked separately.
    /// </summary>
    private string _viewId;

    public IAPPackageData[] _iapPackageData { get; set; }

    /// <summary>
    /// Indexes _comboInfo directly, so comboId must be in range.
    /// </summary>
    public string GetSku(int comboId = 0)
    {
        return _comboInfo[comboId].GetFullSku();
    }

    public ComboInfo GetCombo(int comboId)
    {
        if(_comboInfo == null)
        {
            ZENLANIX.Debug.LogError("PromoInfo.GetCombo: _comboInfo is null");
            return null;
        }

        // An id at or past the end logs an error and returns null rather than throwing.
        if(comboId >= _comboInfo.Length)
        {
            ZENLANIX.Debug.LogError("PromoInfo.GetCombo: Invalid Combo Id: " + comboId);
            return null;
        }

        return _comboInfo[comboId];
    }

    public ComboInfo GetPurchasingCombo()
    {
        return GetCombo(_purchasingCombo);
    }

    public int NumCombos
    {
        get { return _comboInfo.Length; }
    }

    /// <summary>
    /// Records one showing: the per-view activation time, the display group window, and the show
    /// count that ShowLimit actions read.
    /// </summary>
    public void SetPromoActiveTimes()
    {
        PersistedDataLog log = PersistedDataLog.GetLog();
        DateTime currentTime = DateTime.UtcNow;
        // Set only outside the current show window, so showings within _showTime keep the first
        // start time; promos with a DontActivate action never set it.
        if (!HasActionType(PromoAction.ActionType.DontActivate) && !InActiveTime())
        {
            log.promoActivateTimes[GetViewId()] = currentTime;
        }

        bool activatedWithinDisplayGroups = false;
        if (log.promoDisplayGroupActivateTimes.ContainsKey(_segmentName))
        {
            DateTime dgTime = log.promoDisplayGroupActivateTimes[_segmentName];
            // E.g. group activated at 10:00 with _triggerTime 30: a call at 10:20 keeps 10:00, a
            // call at 10:45 moves it to 10:45.
            activatedWithinDisplayGroups = currentTime >= dgTime && currentTime <= dgTime.AddMinutes(_triggerTime);
        }

        //only set if blank or lastTimeactivated > time between display group duration
        if (!activatedWithinDisplayGroups)
        {
            log.promoDisplayGroupActivateTimes[_segmentName] = currentTime;
        }

        // A promo shown for the first time is seeded with 0 so the increment below yields 1.
        if (!log.shownPromoLog.ContainsKey(_id))
        {
            log.shownPromoLog.Add(_id, 0);
        }

        log.shownPromoLog[_id]++;
    }

    /// <summary>
    /// Missing entries yield DateTime.MinValue, so end times computed from them lie in the past and
    /// the promo reads as neither active nor retriggering.
    /// </summary>
    public DateTime GetActivedTime(string key, bool displayGroup)
    {
        PersistedDataLog log = PersistedDataLog.GetLog();
        DateTime time;
        if (displayGroup)
        {
            if (log.promoDisplayGroupActivateTimes.TryGetValue(key, out time))
            {
                return time;
            }
        }
        else
        {
            if (log.promoActivateTimes.TryGetValue(key, out time))
            {
                return time;
            }
        }

        return DateTime.MinValue;
    }

    public DateTime GetLastSeenTime()
    {
        PersistedDataLog log = PersistedDataLog.GetLog();
        if (log.promoSeenTimes.ContainsKey(GetViewId()))
        {
            return log.promoSeenTimes[GetViewId()];
        }
        return DateTime.MinValue;
    }

    public DateTime GetActiveEndTime(bool displayGroup, double minutes)
    {
        // Display groups are keyed by _segmentName, single promos by view id.
        string key = displayGroup ? _segmentName : GetViewId();
        return GetActivedTime(key, displayGroup).AddMinutes(minutes);
    }

    public DateTime GetShowEndTime()
    {
        return GetActiveEndTime(false, _showTime);
    }

    public bool InActiveTime()
    {
        DateTime currentTime = DateTime.UtcNow;
        // Active only before both the configured end date and _showTime minutes after activation.
        return currentTime < _endDateUTC && currentTime < GetActiveEndTime(false, _showTime);
    }

    public bool InRetriggerTime()
    {
        return DateTime.UtcNow < GetActiveEndTime(false, _retriggerTime);
    }

    public bool IsActive()
    {
        return InActiveTime() && IsCurrentlyValidPromo();
    }

    public bool ReadyToActivate()
    {
        return !InRetriggerTime() && IsCurrentlyValidPromo();
    }

    public bool IsDisplayGroupBlocked()
    {
        //if promo is active, display group should never block
        if (InActiveTime())
        {
            return false;
        }

        DateTime currentTime = DateTime.UtcNow;
        // Inclusive window from group activation to _triggerTime minutes later; e.g. activation at
        // 10:00 with 30 blocks from 10:00 through 10:30.
        return currentTime >= GetActiveEndTime(true, 0) && currentTime <= GetActiveEndTime(true, _triggerTime);
    }

    /// <summary>
    /// Only Auto triggers have a cooldown, lasting _timeBetweenShows minutes from the last seen
    /// time; a promo never seen, with MinValue, is not on cooldown.
    /// </summary>
    public bool OnCooldown(TriggerType triggerType)
    {
        if(triggerType == TriggerType.Auto)
        {
            return GetLastSeenTime().AddMinutes(_timeBetweenShows) > DateTime.UtcNow;
        }
        
        return false;
    }

    public bool CheckType(PromoType filterType)
    {
        // PromoType.None acts as a match-all filter.
        return filterType == PromoType.None || filterType == _promoType;
    }

    /// <summary>
    /// ComboInfo.HasActionType returns false until Validate has parsed its actions, so this finds
    /// nothing before validation.
    /// </summary>
    public bool HasActionType(PromoAction.ActionType actionType)
    {
        foreach (ComboInfo combo in _comboInfo)
        {
            if (combo.HasActionType(actionType))
            {
                return true;
            }
        }
        return false;
    }

    public IAPPackageData GetIAPPackageData(int comboId, bool coinStore)
    {
        IAPPackageData data = _comboInfo[comboId].GetIAPPackageData(coinStore);
        data._promoInfo = this;
        return data;
    }

    public PromoAction[] GetActionsOfType(PromoAction.ActionType action)
    {
        // Flattens the actions of all combos; each combo's _promoActions must already be parsed.
        return _comboInfo.SelectMany(ci => ci._promoActions).Where(pa => pa._type == (int)action).ToArray();
    }

    /// <summary>
    /// Setting activation to MinValue ends both the show and retrigger windows, so ReadyToActivate
    /// then rests on IsCurrentlyValidPromo.
    /// </summary>
    public bool HandlePurchased()
    {
        PersistedDataLog log = PersistedDataLog.GetLog();
        log.promoActivateTimes[GetViewId()] = DateTime.MinValue;
        WindowManager.instance.RemovePromosFromQueue();
        return true;
    }

    public bool InitAndValidate()
    {
        // An unknown trigger string rejects the promo; TriggerType.Active has no string here.
        switch (_trigger)
        {
            case "auto":
                _triggerType = TriggerType.Auto;
                break;
            case "welcome":
                _triggerType = TriggerType.Welcome;
                break;
            case "consecutive_days":
                _triggerType = TriggerType.ConsecutiveDays;
                break;
            case "ooc_no_tourney":
                _triggerType = TriggerType.OocNoTourney;
                break;
            case "ooc_tourney":
                _triggerType = TriggerType.OocTourney;
                break;
            case "bigwin":
                _triggerType = TriggerType.Bigwin;
                break;

            default:
                ZENLANIX.Debug.LogError("PromoInfo: trigger not supported: " + _trigger);
                return false;
        }

        // PromoType.None has no string here; an unknown type rejects the promo before any combo is
        // checked.
        switch (_type)
        {
            case "sale":
                _promoType = PromoType.Sale;
                break;
            case "event":
                _promoType = PromoType.Event;
                break;
            case "coin_store":
                _promoType = PromoType.CoinStore;
                break;
            case "gem_store":
                _promoType = PromoType.GemStore;
                break;
            case "vip_data":
                _promoType = PromoType.VipData;
                break;
            case "tournament_pack":
                _promoType = PromoType.TournamentPack;
                break;
            case "gift":
                _promoType = PromoType.Gift;
                break;
            case "consecutive_days":
                _promoType = PromoType.ConsecutiveDays;
                break;

            default:
                ZENLANIX.Debug.LogError("PromoInfo: type not supported: " + _type);
                return false;
        }

        return ValidateComboData();
    }

    /// <summary>
    /// Stops at the first failing combo; gift promos are dropped once their gift is claimed, and
    /// consecutive-days promos while a ConsecPromoInfo with this id is stored.
    /// </summary>
    public bool ValidateComboData()
    {
        for(int i = 0; i < _comboInfo.Length; i++)
        {
            ComboInfo info = _comboInfo[i];
            if (!info.Validate(_id))
            {
                return false;
            }

            if (_promoType == PromoType.Gift)
            {
                // The first call fixes the gift's guid to _id; later calls reuse the cached gift.
                FreeGifts gift = info.GetOrCreateGift(_id);
                if (!FreeGiftManager.instance.IsGiftClaimable(gift))
                {
                    ZENLANIX.Debug.Log("PromoInfo: Ignoring gift promo " + _id + ". Gift already claimed.");
                    return false;
                }
            }
            else if(_promoType == PromoType.ConsecutiveDays)
            {
                ConsecPromoInfo[] consecPromos = DataPersister.instance._data.consecPromoInfo;
                if (consecPromos != null && consecPromos.Any(consec => consec._promoId == _id))
                {
                    ZENLANIX.Debug.Log("PromoInfo: Ignoring consec_days promo " + _id + ". Already collecting daily prizes from this promo.");
                    return false;
                } 
            }
        }

        return true;
    }

    public bool IsSalePromo()
    {
        return _promoType == PromoType.Sale;
    }

    public bool IsCoinStorePromo()
    {
        return _promoType == PromoType.CoinStore || _promoType == PromoType.GemStore || _promoType == PromoType.VipData;
    }

    /// <summary>
    /// Segment plus id joined by a dash; unlike GetViewId it leaves out the token fields.
    /// </summary>
    public string GetUniqueId()
    {
        return string.Format("{0}-{1}", _segmentName, _id);
    }

    public string GetViewId()
    {
        if(string.IsNullOrEmpty(_viewId))
        {
            // E.g. id 'p1' with tokens 'coin' and 'idle' and no second token gives
            // 'p1|coin|idle||'; the separators keep it non-empty, so it is built once.
            _viewId = string.Format("{0}|{1}|{2}|{3}|{4}", _id, _tokenName, _tokenState, _tokenName2, _tokenState2);
        }
        return _viewId;
    }

    /// <summary>
    /// Cheap flag and time checks come first; the final ValidateComboData reruns combo and action
    /// checks, including their side effects such as granting a Facebook connect reward.
    /// </summary>
    public bool IsCurrentlyValidPromo()
    {
        if (_forceSkip || DateTime.UtcNow > _endDateUTC || IsDisplayGroupBlocked())
        {
            return false;
        }

        // 'All' matches only in that exact case; other values compare case-insensitively.
        if (!string.IsNullOrEmpty(_vipLevel) && _vipLevel != "All" 
            && _vipLevel.ToLower() != Brain.instance._vipManagerModel.GetCurrentVipLevelName().ToLower())
        {
            return false;
        }

        for (int i = 0; i < _comboInfo.Length; i++)
        {
            ComboInfo info = _comboInfo[i];
            // Combos without a SKU skip the store lookup.
            if (info._sku.IsNotEmpty() && !IAPManager.instance.IsValidSku(GetSku(i)))
            {
                ZENLANIX.Debug.LogError("PROMO WITH INVALID SKU THROWN OUT! " + _id + " Sku: " + info._sku);
                return false;
            }
        }

        return ValidateComboData();
    }

    public override string ToString()
    {
        return string.Format("{0} {1}", _id, _coinStoreName);
    }

    public void PrintDebugInfo()
    {
        // Store promos print only id and type.
        if (IsCoinStorePromo())
        {
            ZENLANIX.Debug.Log(string.Format("PromoInfo: id({0}), type({1})", _id, _type));
            return;
        }
        ZENLANIX.Debug.Log(string.Format(
            "PromoInfo: id({0}), viewId({1}), trigger({2}), type({3})\nactiveTime({4}), displayGroupTime({5}), lastSeenTime({6}), eventEndTime({11})\nInActiveTime({7}), InRetriggerTime({8}), BlockedByDisplayGroup({8}), BlockedByTimeBetweenShows({9}), ReadyToActivate({10}), IsCurrentlyValid({12})",
            _id, GetViewId(), _triggerType, _promoType,
            GetActivedTime(GetViewId(), false), GetActivedTime(_segmentName, true), GetLastSeenTime(), 
            InActiveTime(), IsDisplayGroupBlocked(), OnCooldown(TriggerType.Auto), ReadyToActivate(), _endDateUTC, IsCurrentlyValidPromo()));
    }
}
