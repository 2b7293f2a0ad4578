/*
 * Controls the lobby's bottom bar: it slides the bar between its recorded position and that
 * position plus _hideOffset, and raises static events when either slide finishes. Show and Hide do
 * nothing until Initialize has run. Initialize runs once the uGUICanvasAutoScaler is ready, so
 * without that component the bar never moves. Once tuning data arrives, the gold-pass entry is
 * refreshed and the gift badge follows FreeGiftManager's list. The remaining methods forward
 * button presses to UiManager and other managers.
 */
using UnityEngine;
using DG.Tweening;
using FC;


public class LobbyBottomBar : MonoBehaviour
{
    public static LobbyBottomBar instance = null;
    public static event System.Action _onShowComplete;
    public static event System.Action _onHideComplete;

    /// <summary>
    /// _isHidden starts false, so the Hide call made by Initialize is not skipped.
    /// </summary>
    protected bool _isHidden;
    protected Vector2 _initialPos = Vector2.zero;
    protected bool _initialized;

    public Vector2 _hideOffset = Vector2.zero;
    public float _hideDuration = 0.25f;
	public tk2dFcButtonWrapper[] _buttons;
	public Transform[] _uiSlots;
    public tk2dFcButtonWrapper _vipButton;
    public tk2dFcButtonWrapper _buyButton;
    [SerializeField]
    private NotificationBadge _giftsBadge;
    public GameObject _goldPassRoot;

    protected RectTransform _rect;
    protected uGUICanvasAutoScaler _scaler;

    public bool IsHidden { get { return _isHidden; } }
    public bool IsInitialized { get { return _initialized; } }

    private bool _prevLoggedIn;
    private bool _prevUnderAge;

    private Tweener _hideTweener;

    private void Awake() {
        instance = this;
        _rect = GetComponent<RectTransform>();
        _scaler = GetComponent<uGUICanvasAutoScaler>();
        // The scaler may already be initialized when this runs, so Initialize is called directly,
        // otherwise deferred to its event.
        if ( null != _scaler) {
            if(_scaler.IsInitialized) {
                Initialize();
            } else {
                _scaler._onInitialized += Initialize;
            }
        }

        TuningDataManager.instance.AddOnGotTuningDataCallback(this.OnGotTuningDataCallback);

        CardManagerModel.Init();
    }

    /// <summary>
    /// The gift events are subscribed here rather than in Awake, so badge updates only start once
    /// tuning data has arrived.
    /// </summary>
    private void OnGotTuningDataCallback(TuningData data) {
        this.RefreshGoldPass(data);
        FreeGiftManager.instance._onFreeGiftsListUpdated += this.OnGiftListUpdated;
        FreeGiftManager.instance._onFreeGiftRemoved += this.OnFreeGiftRemoved;
    }

    /// <summary>
    /// The gold-pass root is shown only when the player has no gold pass and
    /// GoldPassDialog._goldPassOn is set; the data argument is not read.
    /// </summary>
    public void RefreshGoldPass(TuningData data) {
        _goldPassRoot.SetActive(!DataPersister.instance._data.HasGoldPass() && GoldPassDialog._goldPassOn);
    }

    protected void Initialize() {
        // The local position is stored here, as the tweens below move in local space against it.
        _initialPos = new Vector2(_rect.localPosition.x, _rect.localPosition.y);
        _initialized = true;
        // Unsubscribing keeps the position from being recorded again on a later scaler event.
        _scaler._onInitialized -= Initialize;
        Hide();
    }

    /// <summary>
    /// _isHidden flips at once, before the slide finishes, so repeated calls during an animation
    /// are ignored.
    /// </summary>
    public void Show() {
        if(!IsInitialized) { return; }

        if(!IsHidden) { return; }

        _isHidden = false;
        
        // Kill previous tweener if any so it doesn't turn it hidden or call the callback
        if ( null != _hideTweener ) {
            _hideTweener.Kill();
            _hideTweener = null;
        }

        _rect.DOLocalMove(_initialPos, _hideDuration).OnComplete(delegate() {
            if(null != _onShowComplete) { _onShowComplete(); }
        });
    }
    public void Hide() {
        if(!IsInitialized) { return; }

        if(IsHidden) { return; }

        _isHidden = true;

        if ( null != _hideTweener ) {
            _hideTweener.Kill();
            _hideTweener = null;
        }

        // The hide tween is kept so a following Show can kill it before its completion raises
        // _onHideComplete.
        _hideTweener = _rect.DOLocalMove(_initialPos + _hideOffset, _hideDuration).OnComplete(delegate() {
            if(null != _onHideComplete) { _onHideComplete(); }
        });

    }

    /// <summary>
    /// The login is started and the tracking event is sent straight away, without waiting for the
    /// login result; descr is passed on as sub4.
    /// </summary>
    public void ConnectToFB(string descr) {
        SocialNetworkFacebook.FacebookLogin(OnFacebookConnected, OnFacebookError, false);
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel) { sub1 = TrackingEventSub1.fb_connect, sub2 = TrackingEventSub2.button, sub4 = descr, sub6 = "click", cnt = 1 });
    }

    public void OnFacebookError(string error) {
    }

    public void OnFacebookConnected(string firstName, string id) {
    }

    public void ShowWIPDialogPressed() {
        UiManager.instance.ShowWIPDialog();
    }

    public void ShowGiftBoxPressed() {
        UiManager.instance.ShowGiftBoxWindow();
    }

    public void ShowCollectableCardWindow() {
        UiManager.instance.ShowCollectableCardWindow();
    }
    
    public void AddCreditsButton(Transform btn) {
        UiManager.instance.AddCreditsButton(btn);
    }

    public void ShowGoldPassDialogPressed()
    {
        // The gold-pass window opens only once Brain is fully loaded and IAPManager has its tuning
        // data; otherwise the press is ignored.
        if ( Brain.FullyLoaded && IAPManager.instance._gotTuningData ) {
            UiManager.instance.ShowGoldPass();
        }
    }

    public void ShowSlotMachineSelection() {
        if(UILobby.instance == null) { return; }

        // Reset level to -1 just in case
        QuestManager.instance.SetLevelIndex(-1);

        // Get the container and show it
        UILobbyContainer container = UILobby.instance.gameObject.GetComponent<UILobbyContainer>();
        if(container != null) {
            container.Show();
        }
    }

    public void ShowDailyChallenges() {
        DailyChallengeWindow.TryShowWindow();
    }

    private void OnFreeGiftRemoved(string giftGuid) {
        if ( null != _giftsBadge ) {
            // The badge shows the number of gifts left in the manager's list after the removal.
            _giftsBadge.SetBadgeNumber((long)FreeGiftManager.instance._freeGifts.Count);
        }
    }

    private void OnGiftListUpdated() {
        if (null != _giftsBadge) {
            _giftsBadge.SetBadgeNumber((long)FreeGiftManager.instance._freeGifts.Count);
        }
    }
}
