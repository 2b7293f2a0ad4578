/*
 * Runs a promo popup window and its in-app purchase flow. Init binds the promo info, fills every
 * DynamicPromoText beneath the window and registers store callbacks, which stay live until the
 * window starts hiding. A buy button calls DoPurchase, which records the chosen combo and package,
 * blocks buttons behind a spinner and starts the store purchase. PurchaseComplete checks the
 * returned sku against that package before granting coins, gems, keys, experience, cards and VIP
 * points through GiveCreditsForPurchase. A purchase-data refresh that finds an owed or unconsumed
 * sku among the combos replays DoPurchase for it once the window is shown.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

/// <summary>
/// Show a promo popup
/// </summary>
public class PromoV2 : WindowV2
{
    /// <summary>
    /// When set, a completed purchase goes through the VIP manager's promo purchase and VIP reward
    /// screen instead of granting the package.
    /// </summary>
    public bool _vipFlow;
    /// <summary>
    /// Which promo are we?
    /// </summary>
    public PromoInfo _info { get; private set; }
    /// <summary>
    /// When did this popup show?
    /// For tracking, to know how long they spent looking at our promo
    /// </summary>
    public DateTime _showTime { get; private set; }

    public TextBoxProxy _eventDuration;

    /// <summary>
    /// Where the promo was opened from; passed through to every tracking event.
    /// </summary>
    string _refer;
    GameObject _spinner;

    /// <summary>
    /// Set by DoPurchase and read by PurchaseComplete and GiveCreditsForPurchase; it keeps the last
    /// purchase after that purchase completes.
    /// </summary>
    PromoInfo.ComboInfo _purcahseCombo;
    IAPPackageData _purchaseData;

    /// <summary>
    /// Released in OnAfterHide, so the asset bundle stays in use while the window is up.
    /// </summary>
    DownloadRequest _downloadRequest;

    /// <summary>
    /// A one-shot flag shared by all promo windows: the next DoPurchase buys without consuming and
    /// clears it.
    /// </summary>
    internal static bool _unconsumedPurchase;

    public void Init(PromoInfo info, DownloadRequest request, string refer)
    {
        _info = info;
        _refer = refer;
        _downloadRequest = request;
        _info.SetPromoActiveTimes();
        SetupDynamicTexts(transform);
        SetEventDurationText();

        // Callbacks are registered before the refresh, so an owed purchase that the refresh finds
        // reaches RefreshPurchaseDataCallback.
        IAPManager.instance.AddCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
        IAPManager.instance.RefreshPurchaseData();
    }

    /// <summary>
    /// Walks the window's whole hierarchy depth first, root included, and initialises every
    /// DynamicPromoText it finds.
    /// </summary>
    void SetupDynamicTexts(Transform root)
    {
        DynamicPromoText dynamicText = root.GetComponent<DynamicPromoText>();
        if (dynamicText != null)
        {
            dynamicText.Init(this);
        }

        for(int i = 0; i < root.childCount; ++i)
        {
            SetupDynamicTexts(root.GetChild(i));
        }
    }
    void SetEventDurationText()
    {
        if (_eventDuration != null)
        {
            // clear, so that if no event type actions exist, there is no text in the Textbox.
            _eventDuration.text = string.Empty;

            if (_info.HasActionType(PromoAction.ActionType.EventTimer))
            {
                // Dates are converted to local time and written as the full month name, a
                // two-digit day and 24-hour time in parentheses.
                string startDateMessage = _info._startDateUTC.ToLocalTime().ToString("MMMM dd '('HH':'mm')'");
                string endDateMessage = _info._endDateUTC.ToLocalTime().ToString("MMMM dd '('HH':'mm')'");
                _eventDuration.text = "Event period: " + startDateMessage + " - " + endDateMessage;
            }
        }
    }

    #region WindowV2 Methods

    protected override void OnBeforeShow()
    {
        // A missing sound or clip falls back to the shared window-open sound.
        if (_showSound == null || _showSound._audioClip == null)
        {
            _showSound = AudioPlayer.instance._globalAudio._windowOpen;
        }
    }
    protected override void OnAfterShow()
    {
        // Start of the viewing time; each later tracking event reports the seconds since this
        // moment.
        _showTime = DateTime.UtcNow;
        PersistedDataLog log = PersistedDataLog.GetLog();
        if (log != null)
        {
            if (log.promoSeenTimes == null)
            {
                log.promoSeenTimes = new Dictionary<string, DateTime>();
            }

            if (_info != null)
            {
                log.promoSeenTimes[_info.GetViewId()] = _showTime;     // this wipes out any older time if we've already seen it; meh
            }
            else
            {
                ZENLANIX.Debug.LogError("Promo info is null");
            }
        }
        else
        {
            ZENLANIX.Debug.LogError("PersistedDataLog is null");
        }

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.promo)
        {
            promo = _info._id,
            segment = _info._segmentName,
            interaction = TrackingEvent.Interaction.view.ToString(),
            refer = _refer,
            val = 1,
            sub3 = _info._tokenName,
            sub4 = _info._tokenState,
            sub5 = _info._tokenName2,
            sub6 = _info._tokenState2
        });
    }

    protected override void OnBeforeHide()
    {
        if (_hideSound == null || _hideSound._audioClip == null)
        {
            _hideSound = AudioPlayer.instance._globalAudio._windowClose;
        }

        // Removed on hide, so a hidden promo no longer reacts to store results.
        IAPManager.instance.RemoveCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
    }

    protected override void OnAfterHide()
    {
        if (_downloadRequest != null)
        {
            // Releases this window's hold on the downloaded bundle; promos shown without a request
            // skip this step.
            _downloadRequest.DoneWithAssetBundle(DownloadRequestSource.PromoShow);
        }
    }

    #endregion

    /// <summary>
    /// Start the buy process
    /// </summary>
    public void DoPurchase(PromoInfo.ComboInfo combo)
    {
        if (combo == null)
        {
            ZENLANIX.Debug.LogError("PromoV2.DoPurchase Error: null combo info");
            return;
        }
        // Kept so PurchaseComplete can match the store's product id against this package's sku.
        _purcahseCombo = combo;
        _purchaseData = combo.GetIAPPackageData();

        // The first click event carries the combo's sku; the normal path below sends a second one
        // with the package's base sku and discount.
        TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.promo);
        trackingEvent.store = _info._promoType.ToString();
        trackingEvent.promo = _info._id;
        trackingEvent.segment = _info._segmentName;
        trackingEvent.refer = _refer;
        trackingEvent.sku = combo._sku;
        trackingEvent.secs = (float)DateTime.UtcNow.Subtract(_showTime).TotalSeconds;
        trackingEvent.interaction = TrackingEvent.Interaction.click.ToString();
        trackingEvent.val = 1;

        trackingEvent.sub3 = _info._tokenName;
        trackingEvent.sub4 = _info._tokenState;
        trackingEvent.sub5 = _info._tokenName2;
        trackingEvent.sub6 = _info._tokenState2;
        TrackingEngine.UploadEvent(trackingEvent);

        // The block and spinner are lifted by PurchaseComplete on success or by PurchaseError on
        // failure.
        AddButtonBlock("Start purchase flow for sku " + _purchaseData.sku);
        ShowSpinner();

        // When the flag is set, the store buys without consuming, and the flag is cleared so only
        // one purchase takes this path.
        if (_unconsumedPurchase)
        {
            IAPManager.instance.PurchaseWithoutConsume(_purchaseData.sku);
            ZENLANIX.Debug.Log("added sku as unconsumed: " + _purchaseData.sku);
            _unconsumedPurchase = false;
        }
        else
        {

            // A package with no VIP points gets them from the store manager for its sku before the
            // purchase is tracked.
            if (_purchaseData.vipPoints == 0)
            {
                _purchaseData.vipPoints = IAPManager.instance.GetVipPointsForSku(Brain.instance, _purchaseData.sku);
            }
            ZENLANIX.Debug.Log("Promo: PurchaseIAPPackage: " + _purchaseData.sku);

            trackingEvent = new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.promo);
            trackingEvent.store = _info._promoType.ToString();
            trackingEvent.promo = _info._id;
            trackingEvent.segment = _info._segmentName;
            trackingEvent.refer = _refer;
            trackingEvent.sku = _purchaseData.baseSku;
            trackingEvent.discount = _purchaseData.percentDiscount;
            trackingEvent.secs = (float)DateTime.UtcNow.Subtract(_showTime).TotalSeconds;
            trackingEvent.interaction = TrackingEvent.Interaction.click.ToString();
            trackingEvent.val = 1;

            trackingEvent.sub3 = _info._tokenName;
            trackingEvent.sub4 = _info._tokenState;
            trackingEvent.sub5 = _info._tokenName2;
            trackingEvent.sub6 = _info._tokenState2;
            TrackingEngine.UploadEvent(trackingEvent);

            // The purchase event built by GetTrackingEvent travels with the store purchase.
            IAPManager.instance.Purchase(_purchaseData, GetTrackingEvent(combo, _purchaseData));
        }
    }

    /// <summary>
    /// Builds the purchase event with the coin amount after the VIP multiplier; the casts to ulong
    /// drop fractions, so 1500.7 coins report as 1500.
    /// </summary>
    public TrackingEvent GetTrackingEvent(PromoInfo.ComboInfo combo, IAPPackageData packageData)
    {
        double coinAmount = packageData.FinalCoinAmount(Brain.instance._vipManagerModel);
        TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.promo)
        {
            promo = _info._id,
            store = _info._promoType.ToString(),
            segment = _info._segmentName,
            refer = _refer,
            interaction = "purchase",
            sku = packageData.baseSku,
            usd = packageData.dollarPrice,
            discount = packageData.percentDiscount,
            coin_source = (ulong)coinAmount,
            gem_source = (ulong)combo._gemAmount,
            key_source = (ulong)combo._keyAmount,
            exp_source = (ulong)combo._expAmount,
            vip_exp_source = (ulong)packageData.vipPoints,
            secs = (float)DateTime.UtcNow.Subtract(_showTime).TotalSeconds,
            val = 1,
            sub3 = _info._tokenName,
            sub4 = _info._tokenState,
            sub5 = _info._tokenName2,
            sub6 = _info._tokenState2,
            mmpName = "IAP"
        };

        return trackingEvent;
    }

    void PurchaseComplete(IAPManager.GenericStoreProduct product)
    {
        var sku = product.productId;

        // _purchaseData is only set by DoPurchase, so a completion that arrives before any
        // DoPurchase on this window is handled as an error, which lifts the block and hides the
        // spinner.
        if (_purchaseData == null)
        {
            var msg = "PromoV2: purchase complete but we cant find a package for this sku. " + sku;
            ZENLANIX.Debug.LogError(msg);
            PurchaseError(msg);
        }
        else if (StringExtensions.IsEmpty(sku) || sku != _purchaseData.sku)
        {
            // An empty product id, or one that differs from the pending package's sku, is also an
            // error, and no credits are granted.
            var msg = string.Format("PromoV2: purchased sku ({0}) doesn't match what we expected ({1}).", sku, _purchaseData.sku);
            ZENLANIX.Debug.LogWarning(msg);
            PurchaseError(msg);
        }
        else
        {
            ZENLANIX.Debug.LogFormat("PromoV2.PurchaseComplete: Adding unverified sku ({0}) and giving credits. orderId={1}", sku, product.orderId);
            // Recorded as unverified before any grant is made.
            IAPManager.instance.AddPurchasedSkuUnverified(product);

            if (_vipFlow)
            {
                Brain.instance._vipManagerModel.PromoPurchase();
                UiManager.instance.ShowVipPromoReward();
            }
            else
            {
                // The result drives the post-purchase screen.
                var result = GiveCreditsForPurchase(_purchaseData);
                UiManager.instance.ShowIAPPostPurchase(result);
            }

            RemoveButtonBlock("Purchase Complete");
            TryHide(false);
        }
    }

    public PurchaseResult GiveCreditsForPurchase(IAPPackageData package)
    {
        // Coins include the VIP package multiplier; the VIP points at the end are added without
        // one.
        double coinAmount = package.FinalCoinAmount(Brain.instance._vipManagerModel);
        Brain.instance._credits.AddCredits(
            coinAmount,
            false,
            CreditBalanceModel.Giver.Other
        );

        Brain.instance._gems.AddCredits(
            package.gemAmount,
            false,
            CreditBalanceModel.Giver.Other
        );

        // Keys, experience and combo actions come from the combo recorded by DoPurchase; with none
        // recorded, only coins, gems, cards and VIP points are granted.
        var combo = _purcahseCombo;
        if (combo != null)
        {
            if (combo._keyAmount > 0)
            {
                Brain.instance._keyManager.AddKeys(combo._keyAmount);
            }

            if (combo._expAmount > 0)
            {
                Brain.instance._xp.AddExperienceRaw(combo._expAmount);
            }

            combo.TriggerActions(this);
        }

        package.GrantCards();

        // if you had any partial bundles, complete them
        _info.HandlePurchased();

        // Hack to show win amount as coins added.
        // Technically the player didn't win these coins, but including it in the big win screen gives the player satisfaction, much like they won
        if (coinAmount > 0 && RegularWinMessages.instance != null)
        {
            // Shown only when coins were granted and a win message display exists.
            RegularWinMessages.instance.ShowWinAmount(coinAmount, 1.6f, 1);
        }

        // VIP points are stamped with the server's UTC time.
        VipManagerModel.AddPointsResult vipAddPointsResult = Brain.instance._vipManagerModel.AddPointsNoMult(package.GetFinalVIPPointsAmount(), TrackingEventSub2.purchase, ServerTimeManager.instance.GetServerTimeUtcNow());
        
        // _coinsAmount is the multiplied coin amount granted above.
        return new PurchaseResult {_vipPoints = vipAddPointsResult, _coinsAmount = coinAmount, _package = package};

    }

    void PurchaseError(string msg)
    {
        // Removed before the destroyed-window check, so the block is lifted even when the window
        // is gone.
        RemoveButtonBlock("Purchase Error");

        // Unity's == returns true for a destroyed object, so nothing after this touches a
        // destroyed window.
        if (gameObject == null) //promo was destroyed while waiting (let BD logic go through Brain.instance.CloseAllDialogs())
        {
            return;
        }

        // Logged only when a console log exists.
        if (ConsoleLog.instance != null)
        {
            ZENLANIX.Debug.Log("Promo.PurchaseError: " + msg);
        }
        HideSpinner();
    }

    void RefreshPurchaseDataCallback()
    {
        if (gameObject == null) // Game quit before purchase data loaded
            return;

        if (_info == null || _info._comboInfo == null)
        {
            return;
        }

        // Only the first combo with an owed or unconsumed sku is replayed per refresh.
        for (int i = 0; i < _info._comboInfo.Length; ++i)
        {
            PromoInfo.ComboInfo combo = _info._comboInfo[i];
            if (combo == null || String.IsNullOrEmpty(combo._sku))
                continue;
            var sku = combo._sku;
            if (IAPManager.instance.HasOwedSku(sku) || IAPManager.instance.HasUnconsumedSku(sku))
            {
                StartCoroutine(PurchaseAfterShow(sku, combo));
                break;
            }
        }
    }

    /// <summary>
    /// Waits a frame at a time until the window is shown, tells the player about the earlier failed
    /// purchase, then runs the normal DoPurchase flow for that combo.
    /// </summary>
    IEnumerator PurchaseAfterShow(string sku, PromoInfo.ComboInfo combo)
    {
        // Blocks buttons during the wait. DoPurchase adds its own block, so this one is removed
        // after it.
        AddButtonBlock("Start PurchaseAfterShow");
        while (!_isShown)
        {
            yield return null;
        }

        ZENLANIX.Debug.Log("Promo: found owed or unconsumed sku: " + sku);
        Brain.instance.ShowGenericInfoMessage("There was an error with your last purchase. We've given you your coins.",
            null, "OK", "DORBETOR Slots", false);
        DoPurchase(combo);
        RemoveButtonBlock("PurchaseAfterShow Complete");
    }

    void ShowSpinner()
    {
        if (UiManager.instance._spinnerPrefab == null)
        {
            return;
        }

        // The spinner is created once and reused until HideSpinner destroys it.
        if (_spinner == null)
        {
            _spinner = GameObject.Instantiate(UiManager.instance._spinnerPrefab);
        }

        if (_spinner != null)
        {
            Spinner spinner = _spinner.GetComponent<Spinner>();
            if (spinner != null)
            {
                spinner.SetStyle(GameSettings.instance._spinnerStyle);
            }

            // false keeps the prefab's local layout under the window rather than its world
            // position.
            _spinner.transform.SetParent(transform, false);
            _spinner.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);

            // The spinner is placed by the button the player just pressed, one unit lower on z, or
            // over that combo's price label when one exists.
            GameObject selectedGameObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            if (selectedGameObject != null)
            {
                Vector3 position = selectedGameObject.transform.position + new Vector3(0, 0, -1); // spinner to the side of the buy button, in case the price text is hidden by it
                DynamicPromoText dynamicText = selectedGameObject.GetComponentInParent<DynamicPromoText>();
                if (dynamicText != null && dynamicText._price != null)
                    position = dynamicText._price.transform.position; // set on top of price, if it's found
                _spinner.transform.position = position;
            }
        }
    }

    void HideSpinner()
    {
        if (_spinner != null)
        {
            Destroy(_spinner.gameObject);
            // Cleared so the next ShowSpinner makes a new one.
            _spinner = null;
        }
    }
}
