/*
 * Runs the coin and gem store window. It builds one row per purchasable package from the current
 * store promos and sends every tapped row through a single purchase path. When the store reports a
 * completed purchase, it grants coins, gems, cards, VIP points and loyalty stars, then shows the
 * post-purchase window and closes. Store callbacks are registered in Start and removed in
 * OnDestroy, and the button block added before a purchase is released only by PurchaseError or at
 * the end of LoyalityCor. A nested panel shows the loyalty stars, flies newly earned ones into
 * place and pays the loyalty reward once the star count reaches the tuned threshold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using FC;
using TMPro;
using UnityEngine.UI;


public class IAPScreenV2 : WindowV2
{
  /// <summary>
  /// Holds the most recently awakened store window; Awake sets it and nothing here clears it.
  /// </summary>
  public static IAPScreenV2 instance = null;
  
  [SerializeField] private LoyaltyPanel _loyaltyPanel;
  
  [Header("VIP")]
  public Transform _vipRoot;
  public TextBoxProxy _vipLevelText;
  public TextBoxProxy _vipBonusText;
  public TextBoxProxy _vipPointsText;
  public RectTransform _vipProgressBar;
  
  [Header("Watch2Earn")]
  public GameObject _watchToEarnRoot;
  public TextBoxProxy _watchToEarnButtonText;
  
  public static bool _showGems = false;
  /// <summary>
  /// When set, the black layer order is restored either after the post-purchase window closes or in
  /// OnDestroy, and the flag is cleared in both places.
  /// </summary>
  public static bool _fromPinataWindow = false;
  /// <summary>
  /// Suppresses the piggy bank follow-up in OnBeforeHide, which clears it after checking.
  /// </summary>
  public static bool _fromOoc = false;
  /// <summary>
  /// Copied into every tracking event sent from this window.
  /// </summary>
  public static string _refer;
  
  /// <summary>
  /// Also read for the view tracking event; if no coin packages were built it stays null and that
  /// event falls back to default fields.
  /// </summary>
  private PromoInfo _promoInfoCoins;
  private PromoInfo _promoInfoGems;
  
  public IAPPackage _packagePrefabCoins;
  public IAPPackage _packagePrefabGems;
  public RectTransform _coinPackagesRoot;
  public RectTransform _gemPackagesRoot;
  
  public TextMeshProUGUI _appStoreText;
  public GameObject _spinner;
  
  /// <summary>
  /// World position the spinner is moved to whenever it is shown or hidden; it comes from the
  /// tapped row's anchor and otherwise stays at the zero vector.
  /// </summary>
  private Vector3 _spinnerPosition;
  /// <summary>
  /// The package DoPurchase sends to the store and PurchaseComplete matches the returned sku
  /// against; null until something is selected.
  /// </summary>
  private IAPPackageData _selectedPackage;
  /// <summary>
  /// Every row made by CreatePackages for both stores, in creation order; used to find owed skus,
  /// refresh rows and locate the row for the loyalty animation.
  /// </summary>
  private List<IAPPackage> _packages;
  
  /// <summary>
  /// Full bar width as laid out in the scene, so progress can be expressed as a fraction of it.
  /// </summary>
  private float _vipBarWidthMax;
  
  /// <summary>
  /// Set once a purchase completes; OnBeforeHide uses it to drop queued promos instead of offering
  /// the piggy bank.
  /// </summary>
  private bool _didPurchase = false;
  private static int _pendingLoyaltyStars;
  
  public void Awake()
  {
    instance = this;
    if (_appStoreText != null)
    {
      _appStoreText.text = "Secure Transactions through the Google Play Store";
    }

    _packages = new List<IAPPackage>();

    if (_loyaltyPanel != null)
    {
      PersistedData pd = DataPersister.instance._data;
      _pendingLoyaltyStars = 0;
      // The panel fills its stars from the persisted count and asks this window, through
      // HasLoyaltyReward, whether the threshold is met.
      _loyaltyPanel.Setup(this, pd.loyaltyStars);
      _pendingLoyaltyStars = 0;
    }
    // Must be read before SetUpVipArea, which overwrites sizeDelta.x.
    _vipBarWidthMax = _vipProgressBar.sizeDelta.x;
    SetUpVipArea(false);
    SetWatchToEarnStatus();
  }

  /// <summary>
  /// The reward amount is formatted with N0, so 1500 shows as 1,500 in an English culture.
  /// </summary>
  public void SetWatchToEarnStatus()
  {
    if (_watchToEarnRoot == null)
    {
      return;
    }

    if (IronSourceIncentVideo.IsVideoAllowed())
    {
      _watchToEarnRoot.SetActive(true);
      _watchToEarnButtonText.text = IronSourceIncentVideo.GetRewardAmount().ToString("N0");
    }
    else
    {
      _watchToEarnRoot.SetActive(false);
    }
  }

  /// <summary>
  /// Sizes the bar to currentPoints/neededPoints of the full width; when animated is true it also
  /// plays pulses and tweens the bar instead of setting it directly.
  /// </summary>
  private void SetUpVipArea(bool animated)
  {
    VipManagerModel vipManager = Brain.instance._vipManagerModel;
    string vipLevelName = vipManager.GetCurrentVipLevelName();

    float currentMultiplier = vipManager.GetCurrentCoinPackageMultiplier();

    _vipLevelText.text = vipLevelName;

    // A multiplier of 0.25 is shown as 25% Bonus.
    _vipBonusText.text = (currentMultiplier * 100f).ToString("N0") + "% Bonus";

    int currentPoints = vipManager.GetCurrentPointsForLevel();
    int neededPoints = vipManager.GetPointsForNextLevel();

    float pointsProgress = ((float) currentPoints / (float) neededPoints);

    // Clamped to the bar: 150 of 100 points gives 1.5, drawn at full width, and a negative ratio
    // draws at zero.
    Vector2 newSize = new Vector2(Mathf.Clamp(pointsProgress * _vipBarWidthMax, 0, _vipBarWidthMax), _vipProgressBar.sizeDelta.y);
    _vipPointsText.text = currentPoints + "/" + neededPoints;

    if (animated)
    {
      // Two Yoyo loops scale up and back to the original, after a one-second delay.
      _vipRoot.DOScale(1.5f, 0.2f).SetLoops(2, LoopType.Yoyo).SetDelay(1f);
      _vipLevelText.transform.DOScale(1.2f, 0.2f).SetLoops(2, LoopType.Yoyo);

      // A narrower target means the points went down, which the animation shows as passing a
      // level: fill to full, snap to zero, then grow to the new width.
      if (_vipProgressBar.sizeDelta.x > newSize.x)
      {
        _vipProgressBar.DOSizeDelta(new Vector2(_vipBarWidthMax, _vipProgressBar.sizeDelta.y), 0.7f).OnComplete(() =>
        {
          _vipProgressBar.sizeDelta = new Vector2(0, _vipProgressBar.sizeDelta.y);
          _vipProgressBar.DOSizeDelta(newSize, 0.7f);
        });
      }
      else
      {
        _vipProgressBar.DOSizeDelta(newSize, 0.7f);
      }
    }
    else
    {
      _vipProgressBar.sizeDelta = newSize;
    }
  }

  public void CreateCoinPackages()
  {
    // Builds nothing and leaves _promoInfoCoins unchanged when no promo is found.
    PromoInfo coinPromo = PromoManager.GetCoinStorePromo ();
    if (coinPromo == null)
    {
      FC.Debug.LogError("IAPScreenV2: couldn't find coin store promo");
      return;
    }

    _promoInfoCoins = coinPromo;
    CreatePackages(_coinPackagesRoot, _packagePrefabCoins, _promoInfoCoins);
  }

  public void CreateGemPackages()
  {
    PromoInfo gemPromo = PromoManager.GetGemStorePromo ();
    if (gemPromo == null)
    {
        FC.Debug.LogError("IAPScreenV2: couldn't find gem store promo");
        return;
    }

    _promoInfoGems = gemPromo;
    CreatePackages(_gemPackagesRoot, _packagePrefabGems, _promoInfoGems);
  }

  /// <summary>
  /// Creates one row per combo entry in the promo, adds it under the parent and initialises its
  /// buttons.
  /// </summary>
  private void CreatePackages(Transform parent, IAPPackage prefab, PromoInfo promoInfo)
  {
    // Ordered by the promo's dollarPrice, most expensive first, so that package gets image index 0
    // and is added first; the loop then replaces each price with the store's USD price without
    // re-sorting.
    IAPPackageData[] packages = promoInfo._comboInfo
      .Select((ci, i) => promoInfo.GetIAPPackageData(i, true))
      .OrderByDescending(p => p.dollarPrice)
      .ToArray();

    FC.Debug.Log("IAPScreenV2: creating packages from promo id: " + promoInfo._id);

    for (int i = 0; i < packages.Length; i++)
    {
      // Each package gets the store USD price, noMultiplier cleared and baseSku set to its sku,
      // which the tracking events report.
      IAPPackageData package = packages[i];

      package.dollarPrice = IAPManager.instance.GetUsdPriceForSku(package.sku);
      package.noMultiplier = false;
      package.baseSku = package.sku;

      IAPPackage packageRow = Instantiate(prefab);
      packageRow.Init(this, promoInfo);

      packageRow.SetPackageData(package, 0);
      packageRow.SetImage(i);

      packageRow.ShowStars(package.loyaltyStars);

      // With worldPositionStays false the row keeps the prefab's local layout under the root.
      packageRow.transform.SetParent(parent, false);

      if (package.hotTag)
      {
        packageRow.ToggleHotTag(true);
      }

      if (package.bestValueTag)
      {
        packageRow.ToggleBestBuyTag(true);
      }

      // Get all the buttons in the child and call init on them
      WindowButton[] windowButtons = packageRow.GetComponentsInChildren<WindowButton>(true);
      // The true argument includes inactive buttons, so hidden ones also route clicks to this
      // window.
      foreach (WindowButton button in windowButtons)
      {
        button.Init(this);
      }

      _packages.Add(packageRow);
    }
  }

  /// <summary>
  /// Removes the callbacks added in Start so a destroyed window gets no more purchase results.
  /// </summary>
  private void OnDestroy()
  {
    IAPManager.instance.RemoveCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);

    if (_fromPinataWindow)
    {
      UiManager.instance.RestoreBlackLayerOrder();
      _fromPinataWindow = false;
    }
  }
  
  /// <summary>
  /// Ignored while IsBlocked is true, so a tap during a purchase cannot replace the package the
  /// store callback is matched against.
  /// </summary>
  public void SelectPackage(IAPPackage package)
  {
    if (IsBlocked()) return;

    // Without a spinner anchor the spinner keeps its previous position.
    if (package._spinnerPosition != null)
    {
      _spinnerPosition = package._spinnerPosition.position;
    }

    _selectedPackage = package._data;
  }

  public void SelectPackage(IAPPackageData package)
  {
    if (IsBlocked()) return;
    _selectedPackage = package;
  }

  /// <summary>
  /// If the selection was refused because the window is blocked, DoPurchase returns for the same
  /// reason and nothing is bought.
  /// </summary>
  public void SelectPackageAndPurchase(IAPPackage package)
  {
    SelectPackage(package);
    DoPurchase();
  }

  public void SelectPackageAndPurchase(IAPPackageData package)
  {
    SelectPackage(package);
    DoPurchase();
  }
  
  private void BuyButtonOnClick()
  {
    DoPurchase();
  }

  private void WatchVideosOnClick()
  {
  }

  private void CompleteOffersOnClick()
  {
  }

  /// <summary>
  /// Runs after Awake; OnDestroy undoes this registration.
  /// </summary>
  private void Start()
  {
    IAPManager.instance.AddCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
  }

  protected override void OnAfterShow()
  {
    base.OnAfterShow();

    Tracking.CompleteObjective(TrackingObjective.SawScreenCoins, 0d);
    
    // More than 1 minute has passed since startup
    if (Time.realtimeSinceStartup >= 60)
    {
      // Check for existing owed or unconsumed purchases.
      IAPManager.instance.RefreshPurchaseData();
    }
    else
    {
      // We check for owed/unconsumes purchases after refreshing.
      RefreshPurchaseDataCallback();
    }

    // Only the coin promo is reported here, even when gem packages are shown.
    TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.coin_store)
    {
      promo = _promoInfoCoins == null ? string.Empty : _promoInfoCoins._id,
      store = _promoInfoCoins == null ? "default" : _promoInfoCoins._coinStoreName,
      segment = _promoInfoCoins == null ? string.Empty : _promoInfoCoins._segmentName,
      interaction = "view",
      val = 1,
      refer = _refer
    });
  }

  protected override void OnBeforeHide()
  {
    base.OnBeforeHide();

    if (_didPurchase)
    {
      // A small eye contact coin promo got us here. Let's not show it again.
      WindowManager.instance.RemovePromosFromQueue();
    }
    else if (!_fromOoc && PiggyBankWindow.ShouldHighlightPiggyBank(false))
    {
      // Without the piggy-bank theme nothing is queued; this return also leaves _fromOoc
      // unchanged.
      if (!DownloadManager.instance.IsThemeDownloaded("piggy-bank"))
      {
        return;
      }

      // Runs after this window finishes hiding, so the piggy bank window opens in its place.
      AddOnHideCallback(delegate (WindowV2 v2) {
        UiManager.instance.ShowPiggyBankWindow();
      });
    }

    _fromOoc = false;
  }

  /// <summary>
  /// Also called directly from OnAfterShow early in a session. For the first row whose sku is owed
  /// or unconsumed and is not an active promo sku, it replays the purchase; the break limits
  /// recovery to one package per call.
  /// </summary>
  private void RefreshPurchaseDataCallback()
  {
    foreach (IAPPackage package in _packages)
    {
      string sku = package._data.sku;
      if (IAPManager.instance.HasOwedSku(sku) || IAPManager.instance.HasUnconsumedSku(sku))
      {
        if (!PromoManager.IsActivePromoSku(sku)) // Ignore client if purchase was from active promo
        {
          StartCoroutine(PurchaseAfterShow(package));
          break;
        }
      }
    }
  }

  private void RefreshPackages()
  {
    foreach (IAPPackage package in _packages)
    {
      package.RefreshData();
    }
  }

  /// <summary>
  /// Waits until the window is unblocked, then tells the player and runs the normal
  /// select-and-purchase path for the owed package.
  /// </summary>
  private IEnumerator PurchaseAfterShow(IAPPackage package)
  {
    // Wait until we arent blocked
    while (IsBlocked())
    {
      // A plain value like 1 makes Unity resume the coroutine on the next frame.
      yield return 1;
    }

    FC.Debug.Log("IAPScreenV2: found owed or unconsumed sku: " + package._data.sku);
    // If a purchase fails while this waits, PurchaseError stops it through StopAllCoroutines.
    Brain.instance.ShowGenericInfoMessage("There was an error with your last purchase. We've given you your coins.", null, "OK", "DORBETOR Slots", false);
    SelectPackageAndPurchase(package);
  }

  /// <summary>
  /// Linear search returning the data of the first row with an exactly matching sku, or null, which
  /// PurchaseComplete treats as an error.
  /// </summary>
  public IAPPackageData GetPackageForSku(string sku)
  {
    for(int i = 0; i < _packages.Count; i++)
    {
      if (_packages[i]._data.sku == sku)
      {
        return _packages[i]._data;
      }
    }

    return null;
  }
  
  /// <summary>
  /// The block and spinner are released by PurchaseError, or by LoyalityCor after a success.
  /// </summary>
  private void SetUiToPurchasingState()
  {
    AddButtonBlock("Doing Purchase");
    ShowSpinner(true);
  }

  /// <summary>
  /// Blocks the UI, logs a click with time since the window opened, and passes the selected package
  /// plus a prebuilt purchase event to the IAP manager; the result arrives later through
  /// PurchaseComplete or PurchaseError.
  /// </summary>
  private void DoPurchase()
  {
    if (IsBlocked())
    {
      return;
    }

    SetUiToPurchasingState();

    PromoInfo promoInfo = _selectedPackage._promoInfo;
    
    // Log the click on the coins
    TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.coin_store)
    {
      interaction = "click", 
      promo = promoInfo._id,
      store = promoInfo._promoType.ToString(),
      segment = promoInfo._segmentName,
      val = 1,
      sku = _selectedPackage.baseSku,
      discount = _selectedPackage.percentDiscount,
      refer = _refer,
      secs = Time.time - _windowOpenTime
    });

    // Do the purchase
    IAPManager.instance.Purchase(_selectedPackage, GetTrackingEvent(promoInfo));
  }

  /// <summary>
  /// Carries the same promo fields as the click event plus the USD price and the final VIP points
  /// as vip_exp_source.
  /// </summary>
  private TrackingEvent GetTrackingEvent(PromoInfo promoInfo)
  {
    TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.coin_store);
    trackingEvent.store = promoInfo._promoType.ToString();
    trackingEvent.promo = promoInfo._id;
    trackingEvent.segment = promoInfo._segmentName;
    trackingEvent.interaction = "purchase";
    trackingEvent.sku = _selectedPackage.baseSku;
    trackingEvent.usd = _selectedPackage.dollarPrice;
    trackingEvent.discount = _selectedPackage.percentDiscount;
    trackingEvent.vip_exp_source = (ulong)_selectedPackage.GetFinalVIPPointsAmount();
    trackingEvent.secs = Time.time - _windowOpenTime;
    trackingEvent.refer = _refer;
    trackingEvent.mmpName = "IAP";
    return trackingEvent;
  }

  /// <summary>
  /// Stops coroutines, including a pending PurchaseAfterShow, hides the spinner and clears the
  /// button block so the store can be used again.
  /// </summary>
  private void PurchaseError(string msg)
  {
    if (this.gameObject == null)
      return;

    if (ConsoleLog.instance != null) 
    {
      FC.Debug.Log("PurchaseError");
      FC.Debug.Log(msg);
    }

    StopAllCoroutines ();
    ShowSpinner(false);
    ResetButtonBlock("Purchase Failed");
  }

  /// <summary>
  /// After the sku check, order matters: the sku is recorded as unverified before credits are
  /// given, the VIP area and rows are refreshed with the new totals, and only then does LoyalityCor
  /// run the stars and close the window.
  /// </summary>
  private void PurchaseComplete(IAPManager.GenericStoreProduct product)
  {
    // NOTE: This could be a fake purchase as a result of RefreshedPurchaseData(), we should not give rewards.
    // NOTE: We do want to reset the UI tho, bc we need to unlock the buttons...
    string sku = product.productId;
    if (_selectedPackage == null || sku != _selectedPackage.sku)
    {
      return;
    }
    
    StopAllCoroutines();
    ShowSpinner(false);

    // This can still fail when the selected data did not come from a row, for example a package
    // chosen through the IAPPackageData overload whose sku no row has.
    IAPPackageData purchasedPackage = GetPackageForSku(sku);
    if (purchasedPackage == null)
    {
      string message = "IAPScreenV2: purchase complete but we cant find a package for this sku. " + sku;
      FC.Debug.Log(message);
      // Reuses the error path so the button block is released.
      PurchaseError(message);
      return;
    }

    FC.Debug.Log("IAPScreenV2.PurchaseComplete: Adding unverified sku and giving credits: " + sku);
    IAPManager.instance.AddPurchasedSkuUnverified(product);
    
    PurchaseResult purchaseResult = GiveCreditsForPurchase(purchasedPackage);
    SetUpVipArea(true);
    RefreshPackages();
    _didPurchase = true;

    _pendingLoyaltyStars = purchaseResult._package.loyaltyStars;

    StartCoroutine(LoyalityCor(purchasedPackage, purchaseResult));
  }

  /// <summary>
  /// With no stars it waits half a second. Otherwise it adds the stars to persisted data and, if
  /// the panel exists, waits for the star animation. In both cases it then unblocks, shows the
  /// post-purchase window and closes this one.
  /// </summary>
  private IEnumerator LoyalityCor(IAPPackageData package, PurchaseResult purchaseResult)
  {
    if(purchaseResult._package.loyaltyStars <= 0)
    {
      yield return new WaitForSeconds(0.5f);
    }
    else
    {
      GiveLoyaltyStarsForPurchase(package);

      if (_loyaltyPanel != null)
      {
        // Matched by reference, since the package is the row data object returned by
        // GetPackageForSku.
        IAPPackage packageRow = _packages.Find(a => a._data == package);
        _loyaltyPanel.Animate(packageRow);

        while (_loyaltyPanel._animating)
        {
          yield return null;
        }
      }
    }

    yield return null;

    ResetButtonBlock("Purchase Complete");
        
    // Copied to a local because the static flag is cleared right after, before the post-purchase
    // callback runs.
    bool fromPinata = _fromPinataWindow;
    UiManager.instance.ShowIAPPostPurchase(purchaseResult, true, delegate (WindowV2 v2)
    {
      if (fromPinata)
      {
        UiManager.instance.RestoreBlackLayerOrder();
      }
    });

    _fromPinataWindow = false;
    
    // Close after showing
    CloseButton();
  }

  /// <summary>
  /// Coins come from FinalCoinAmount with the VIP model, so VIP multipliers are applied. Gems and
  /// cards are granted as listed, and VIP points are added without a further multiplier, stamped
  /// with server time. The result bundles coins, points and package for the post-purchase window.
  /// </summary>
  private PurchaseResult GiveCreditsForPurchase(IAPPackageData package)
  {
    PurchaseResult result = new PurchaseResult();

    // Add in the package multipliers
    double coinAmount = package.FinalCoinAmount(Brain.instance._vipManagerModel, false);

    Brain.instance._credits.AddCredits(coinAmount, false, CreditBalanceModel.Giver.Other);
    Brain.instance._gems.AddCredits(package.gemAmount, false, CreditBalanceModel.Giver.Other);
    // Loops the coin sound for 19 times one coin sound's length.
    SpewManager.instance.LoopCoinAudio(AudioPlayer.CLASSIC_COIN_SOUND_LENGTH * 19);

    // Give the player cardbacks
    package.GrantCards();
    
    VipManagerModel.AddPointsResult addedVipPoints = Brain.instance._vipManagerModel.AddPointsNoMult(package.GetFinalVIPPointsAmount(), TrackingEventSub2.purchase, ServerTimeManager.instance.GetServerTimeUtcNow(), true);
    
    result._vipPoints = addedVipPoints;
    result._coinsAmount = coinAmount;
    result._package = package;
    
    return result;
  }

  /// <summary>
  /// Adds to the persisted obscured counter and returns whether the total now meets the reward
  /// threshold.
  /// </summary>
  private bool GiveLoyaltyStarsForPurchase(IAPPackageData package)
  {
    PersistedData pd = DataPersister.instance._data;
    pd.loyaltyStars += (ObscuredInt)package.loyaltyStars;

    return HasLoyaltyReward();
  }

  /// <summary>
  /// With _ls at 10, nine stars gives false and 10 or 12 gives true.
  /// </summary>
  public bool HasLoyaltyReward()
  {
    PersistedData pd = DataPersister.instance._data;
    TuningData tuning = TuningDataManager._data;

    return pd.loyaltyStars >= tuning._ls;
  }

  /// <summary>
  /// Deducts one threshold's worth and keeps any surplus, so 12 stars with _ls at 10 leaves 2;
  /// saving is left to the caller.
  /// </summary>
  public bool LoyaltyRewardCollected()
  {
    if (!HasLoyaltyReward())
    {
      return false;
    }

    PersistedData pd = DataPersister.instance._data;
    TuningData tuning = TuningDataManager._data;

    pd.loyaltyStars -= tuning._ls;

    return true;
  }

  public void WatchToEarnClicked() {
    IronSourceIncentVideo.ShowIncentVideo ();
  }

  /// <summary>
  /// Moves the spinner to the stored position on every call, including when hiding it.
  /// </summary>
  private void ShowSpinner(bool status)
  {
    if (_spinner != null)
    {
      Spinner wheelSpinner = _spinner.GetComponent<Spinner> (); 
      if (wheelSpinner != null)
      {
        wheelSpinner.SetStyle (GameSettings.instance._spinnerStyle);
      }
      
      _spinner.transform.position = _spinnerPosition;
      _spinner.gameObject.SetActive (status);
    }
  }
}

/// <summary>
/// A row of stars showing progress towards the loyalty reward, plus a collect button; it reads the
/// reward state back through the store window passed to Setup.
/// </summary>
public class LoyaltyPanel : MonoBehaviour
{
  [System.Serializable]
  public class Star
  {
    public Image _empty;
    public Image _fill;
  }

  [SerializeField] private TextBoxProxy _loyalRewardAmountText;
  [SerializeField] private Button _collectButton;
  [SerializeField] private List<Star> _stars = new List<Star>();

  private IAPScreenV2 _iap;

  /// <summary>
  /// True while AnimateCor runs; LoyalityCor polls it to wait for the animation.
  /// </summary>
  public bool _animating { get; private set; }

  private void Awake()
  {
    _collectButton.onClick.AddListener(CollectButtonOnClick);
  }

  /// <summary>
  /// Fills the first starsCount stars, or all of them once the threshold is met, and shows the
  /// collect button only then; with 3 stars, indices 0 to 2 are filled. Called again after
  /// collecting to redraw with the leftover count.
  /// </summary>
  public void Setup(IAPScreenV2 iap, int starsCount)
  {
    _iap = iap;

    for (int i = 0; i < _stars.Count; i++)
    {
      if(_iap.HasLoyaltyReward())
      {
        _stars[i]._fill.gameObject.SetActive(true);
      }
      else if(i < starsCount)
      {
        _stars[i]._fill.gameObject.SetActive(true);
      }
      else
      {
        _stars[i]._fill.gameObject.SetActive(false);
      }
    }

    if(_iap.HasLoyaltyReward())
    {
      ShowCollectButton();
    }
    else
    {
      HideCollectButton();
    }

    TuningData tuning = TuningDataManager._data;
    double starRewardAmount = tuning.GetLoyaltyStarsAmount();
    // <sprite=0> is a TextMeshPro inline sprite tag for the first sprite in the text's sprite
    // asset.
    _loyalRewardAmountText.text = "<sprite=0>" + starRewardAmount.ToString("N0") + " Reward!";
  }

  public void Animate(IAPPackage package)
  {
    StartCoroutine(AnimateCor(package));
  }

  /// <summary>
  /// Runs after the stars were already added to persisted data. It clones the row's star group onto
  /// a Popup-layer canvas so it draws above the window, hides the original, and flies each cloned
  /// star in turn to its panel slot, filling the slot when it lands.
  /// </summary>
  private IEnumerator AnimateCor(IAPPackage package)
  {
    _animating = true;
    PersistedData pd = DataPersister.instance._data;
    TuningData tuning = TuningDataManager._data;
    IAPPackage.LoyaltyStar stars = package.GetStar(package._data.loyaltyStars);

    if(stars != null)
    {
      GameObject starsClone = Instantiate(stars._root);
      starsClone.transform.SetParent(stars._root.transform.parent, false);

      Canvas cnv = starsClone.AddComponent<Canvas>();
      cnv.overrideSorting = true;
      cnv.sortingLayerName = "Popup";

      starsClone.transform.localPosition = stars._root.transform.localPosition;
      stars._root.SetActive(false);
      
      for(int i = 0; i < package._data.loyaltyStars; i++)
      {
        Transform child = starsClone.transform.GetChild(i);
        // The persisted count already includes the new stars, so subtracting them gives the first
        // empty slot, and the modulo wraps past the threshold; with _ls at 10 and a count of 11
        // after buying 3, the slots are 8, 9 and 0.
        int index = (pd.loyaltyStars - package._data.loyaltyStars + i) % tuning._ls;
        Star targetStar = _stars[index];
     
        Tweener tw = child.DOMove(targetStar._fill.transform.position, 0.4f).OnComplete(() =>
        {
          targetStar._fill.gameObject.SetActive(true);
          child.gameObject.SetActive(false);
          
          // From() tweens from scale 1 to the slot's current scale.
          targetStar._fill.transform.DOScale(1f, 0.3f).From().SetEase(Ease.OutBack);
        });

        // Waits for each star to land so they arrive one at a time.
        yield return tw.WaitForCompletion();
      }
      
      Destroy(starsClone);
      stars._root.SetActive(true);
    }
    
    if(_iap.HasLoyaltyReward())
    {
      ShowCollectButton();
    }
    else
    {
      HideCollectButton();
    }

    _animating = false;
  }

  /// <summary>
  /// Rechecks the threshold before paying; if it is not met, the button only hides itself.
  /// </summary>
  private void CollectButtonOnClick()
  {
    if(!_iap.HasLoyaltyReward())
    {
      HideCollectButton();
      return;
    }

    StartCoroutine(CollectRewardCor());
  }

  /// <summary>
  /// Grants the tuned coin reward, deducts the threshold, saves, tracks the collection, waits for
  /// the reward dialog and then redraws the stars from the leftover count.
  /// </summary>
  private IEnumerator CollectRewardCor()
  {
    TuningData tuning = TuningDataManager._data;
    double loyaltyStarsAward = tuning.GetLoyaltyStarsAmount();

    Brain.instance._credits.AddCredits(loyaltyStarsAward, true, CreditBalanceModel.Giver.Other);
    _iap.LoyaltyRewardCollected();
    DataPersister.instance.SaveData();

    TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.coin_store)
    {
      sub1 = TrackingEventSub1.loyalty_stamps,
      coin_source = (ulong)loyaltyStarsAward,
      cnt = 1,
      success = true
    });
    
    yield return UiManager.instance.ShowRewardDialog("Loyalty Reward", loyaltyStarsAward);
    
    PersistedData pd = DataPersister.instance._data;
    Setup(_iap, pd.loyaltyStars);
  }

  private void ShowCollectButton()
  {
    _collectButton.SafeSetStatus(true);
    // Resets scale before pulsing so an interrupted earlier pulse does not leave the button
    // enlarged.
    _collectButton.transform.localScale = Vector3.one;
    _collectButton.transform.DOScale(1.1f, 0.2f).SetLoops(2, LoopType.Yoyo);
  }

  private void HideCollectButton()
  {
    _collectButton.SafeSetStatus(false);
  }
}
