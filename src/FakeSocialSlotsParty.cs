/*
 * Runs a simulated party of six players shown beside the slot, with the local player always in
 * slot 0. Awake builds the model and view, cross-links them and publishes _instance for other
 * code. A bonus trigger from a member queues a banner and fires projectiles into the bonus bar,
 * and the last hit can start the bonus game while idle. Before starting, the game waits for blocks
 * or other windows to clear and rechecks readiness across a frame. It then disables the UI until
 * the minigame is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FakeSocialSlotsParty : MonoBehaviour {
    /// <summary>
    /// Includes the local player; InitModel adds that player plus five others.
    /// </summary>
    public const int PLAYERS_COUNT = 6;

    [SerializeField] FakeSocialSlotsPartyView _viewPrefab;
    [SerializeField] RectTransform _viewRoot;
    [SerializeField] RectTransform _slotRootBanner;
    [SerializeField] SMBBanner _profilePicBannerSlideRight;
    [SerializeField] SMBBanner _profilePicBannerSlideLeft;
    [SerializeField] Canvas _upperCanvas;
    [SerializeField] Projectiles _spewBonus;
    [SerializeField] FCSoundClip _spewBonusSound;
    /// <summary>
    /// These messages use %PLAYER%, which OnBonusTrigger replaces with the slot name.
    /// </summary>
    [Multiline] [SerializeField] string _messageFruitProgress;
    [Multiline] [SerializeField] string _messageBonusProgress;
    [Multiline]
    [SerializeField] string _messageBonusComplete;
    [SerializeField] float _spewAnimTime;
    public FakeSocialSlotsPartyModel _model { get; private set; }
    public FakeSocialSlotsPartyView _view { get; private set; }
    int _bannerQueueCount;
    Queue<BannerQueueEntry> _bannerQueue = new Queue<BannerQueueEntry>();
    /// <summary>
    /// These two flags record which window callback is attached, so OnDestroy removes only that
    /// one.
    /// </summary>
    bool _windowBlockCallbackAdded;
    bool _windowCloseCallbackAdded;
    /// <summary>
    /// Non-null while an idle-started bonus game is alive; IsReadyForBonusGame then refuses a
    /// second start.
    /// </summary>
    MiniGameBase _bonusGameInstance;
    public static FakeSocialSlotsParty _instance;

    public event Action OnStartBonusGameWhileIdle;

    void Awake() {
        // Set before the model exists; other code polls for both _instance and _model.
        _instance = this;
        _model = new FakeSocialSlotsPartyModel();
        InitModel();
        CreateView();
        _view.Fill(_model._players);
        _view._model = _model;
        _model._view = _view;
        _model._manager = this;
        _profilePicBannerSlideRight.gameObject.SetActive(false);
        _profilePicBannerSlideLeft.gameObject.SetActive(false);
        SocialNetworkFacebook._onFbConnected += OnFbConnected;
    }

    void OnDestroy() {
        SocialNetworkFacebook._onFbConnected -= OnFbConnected;
        _model = null;
        if(_windowBlockCallbackAdded) WindowManager.instance.RemoveWindowBlockChangedCallback(OnWindowBlockRemoved);
        if(_windowCloseCallbackAdded) WindowManager.instance._onWindowClose -= OnWindowClose;
    }

    void CreateView() {
        _view = Instantiate(_viewPrefab);
        _view.transform.SetParent(_viewRoot, false);
        _view.transform.SetAsFirstSibling();
        _view.SetSlotRootBanner(_slotRootBanner);
    }

    public void HideLeftRightBanners(bool active = false) {
        if (_upperCanvas != null) _upperCanvas.gameObject.SetActive(active);
    }

    public void OnBonusTrigger(SuperMonkeyBonusTriggerView view, int playerId, bool bonusGameTriggered, int spewAmount, TextBoxProxy boardText, bool fromIdle) {
        var playerName = _view.GetSlotName(playerId);
        var bannerMsg = bonusGameTriggered ? _messageBonusComplete : _messageBonusProgress;
        bannerMsg = bannerMsg.Replace("%PLAYER%", playerName);
        var boardMsg = boardText.text.IsNotEmpty() ? boardText.text : "BONUS\nPROGRESS";
        var slotPos = _view.GetSlotPosition(playerId);
        if (!SlotMachine.instance._simulatorSkipLogs)
            ZENLANIX.Debug.Log($"FakeSocialSlotsParty: triggered via player id = {playerId}, {playerName}, pos.x={slotPos.x:N2}, launchGame={bonusGameTriggered}");

        // Newlines are stripped because the banner shows a single line.
        AnnouncePlayerWin(playerId, playerName, bannerMsg.Replace("\n", string.Empty));
        for (int i = 0; i < spewAmount; i++) {
            var targetPos = view._bonusProgressBar.GetNextObjectToFill(i).transform.position;
            // Projectile i is delayed 0.5 * i seconds, so an amount of 3 fires at 0, 0.5 and 1.0.
            // Every hit fills one bar slot, and only the final hit can start the idle bonus game.
            var finalSpew = i == spewAmount - 1;
            
            _spewBonus.Emit(slotPos, targetPos, new Projectiles.EmitParams().SetDelay(0.5f * i).OnStart(() => {
                    AudioPlayer.instance.PlaySoundEffect(_spewBonusSound, 0f);
                }).OnHit(() => {
                    view._bonusProgressBar.UpdateViewInstant(1);
                    if(fromIdle && finalSpew && bonusGameTriggered) {
                        StartBonusGameWhileIdle(view);
                    }
                })
            );
        }
    }
    
    void OnWindowBlockRemoved(bool activeBlock) {
        if(!activeBlock) {
            // The callback removes itself once the block clears, so it fires only once.
            WindowManager.instance.RemoveWindowBlockChangedCallback(OnWindowBlockRemoved);
            _windowBlockCallbackAdded = false;
            Brain.instance.StartCoroutine(StartBonusGameWhileIdleCor());
        }
    }

    void OnWindowClose(WindowV2 window) {
        WindowManager.instance._onWindowClose -= OnWindowClose;
        _windowCloseCallbackAdded = false;
        Brain.instance.StartCoroutine(StartBonusGameWhileIdleCor());
    }

    public void StartBonusGameWhileIdle(SuperMonkeyBonusTriggerView view) {
        view.ShowBonusReadyToolTip();
        // After 0.5 seconds, and only in Idle, it waits for a block to clear or for an open
        // non-tooltip window to close. Otherwise it starts at once.
        HelperMethods.CallAfterDelay(() => {
            if(SlotMachine.instance._state == SlotMachine.State.Idle) {
                if(WindowManager.instance.IsBlocked()) {
                    WindowManager.instance.AddWindowBlockChangedCallback(OnWindowBlockRemoved);
                    _windowBlockCallbackAdded = true;
                } else if(WindowManager.instance.IsShowingWindow() && WindowManager.instance.GetCurrentWindow()._request._resourceName != "smb-bonus-ready-tooltip") {
                    WindowManager.instance._onWindowClose += OnWindowClose;
                    _windowCloseCallbackAdded = true;
                } else {
                    Brain.instance.StartCoroutine(StartBonusGameWhileIdleCor());
                }
            }
        }, 0.5f);
    }

    /// <summary>
    /// UI must be on the slot machine, reels idle, windows unblocked and no idle bonus game
    /// running.
    /// </summary>
    bool IsReadyForBonusGame() {
        return UiManager.instance._parentState == UiState.SlotMachine 
        && SlotMachine.instance._state == SlotMachine.State.Idle 
        && !WindowManager.instance.IsBlocked()
        && _bonusGameInstance == null;
    }

    public void StartBonusGameWhileIdleImmediately() {
        if(IsReadyForBonusGame()) Brain.instance.StartCoroutine(StartBonusGameWhileIdleCor());
    }

    IEnumerator StartBonusGameWhileIdleCor() {
        if(!SlotMachine.instance._simulatorSkipLogs) ZENLANIX.Debug.Log("FakeSocialSlotsParty.StartBonusGameWhileIdleCor: checking. ready=" + IsReadyForBonusGame());
        if(!IsReadyForBonusGame()) yield break; //little sanity check to add another additional frame before startin the mini game; no flickering happens when it doesn't exist
        yield return null;
        // Readiness is checked again after the extra frame, since state may have changed.
        if(!IsReadyForBonusGame()) yield break;
        if(!SlotMachine.instance._simulatorSkipLogs) ZENLANIX.Debug.Log("FakeSocialSlotsParty.StartBonusGameWhileIdleCor: starting. ready=" + IsReadyForBonusGame());
        if(OnStartBonusGameWhileIdle != null) OnStartBonusGameWhileIdle();
        UiManager.instance.SetUiButtonStatus(false);
        UiManager.instance.SetSlotMachineButtonStatus(false, true);
        UiManager.instance.SetSlotMachineButtonStatusForSpin(false);
        var gameGO = SlotMachine.instance._themeConfig.InstantiateBonusGame();
        _bonusGameInstance = gameGO.GetComponent<MiniGameBase>();
        // Waits until the minigame object is destroyed, which Unity's null comparison reports.
        while(_bonusGameInstance != null)
            yield return null;
        // One more frame passes before the buttons return to their normal state.
        yield return null;
        if(!SlotMachine.instance._simulatorSkipLogs) ZENLANIX.Debug.Log("FakeSocialSlotsParty.StartBonusGameWhileIdleCor: end");
        UiManager.instance.SetUiButtonsToProperStatus();
    }

    void AnnouncePlayerWin(int playerId, string playerName, string msg) {
        _bannerQueue.Enqueue(new BannerQueueEntry {
            playerId = playerId,
            playerName = playerName,
            message = msg,
            tag = "win"
        });
        _bannerQueueCount++;
    }

    public void AnnounceNewPlayer(int playerId, string playerName) {
        _bannerQueue.Enqueue(new BannerQueueEntry {
            playerId = playerId,
            playerName = playerName,
            message = $"{playerName} joined your team.",
            tag = "join"
        });
        _bannerQueueCount++;
    }

    public void ProcessBannerQueue() {
        if(_bannerQueueCount > 0) {
            // Shows one banner at a time; the entry stays queued until both banners are hidden.
            if(AnyBannerShown()) return;
            var entry = _bannerQueue.Dequeue();
            _bannerQueueCount--;
            var slotPos = _view.GetSlotPosition(entry.playerId);
            // Slots at x 650 or more get the slide-left banner, so x 700 slides left and x 300
            // slides right.
            var banner = slotPos.x >= 650 ? _profilePicBannerSlideLeft : _profilePicBannerSlideRight;
            banner.gameObject.SetActive(true);
            banner.Fill(entry.message);
            banner.transform.position = slotPos;
            banner.Show();
            if(entry.tag == "win") {
                _view.AnimateWin(entry.playerId);
            }
        }
    }

    bool AnyBannerShown() {
        if(SMBBanner.IsBannerShown(_profilePicBannerSlideLeft)) return true;
        if(SMBBanner.IsBannerShown(_profilePicBannerSlideRight)) return true;
        return false;
    }

    void InitModel() {
        _model.AddPlayer(new FakeSocialSlotsPartyModel.Player(new SocialSlotsPlayer {
            name = "You",
            fbId = DataPersister.instance._FacebookUserId
        }, true));
        // The integer Random.Range excludes its upper bound, so 1 to 5 other players start active.
        var initPlayers = UnityEngine.Random.Range(1, 6);
        ZENLANIX.Debug.Log("FakeSocialSlotsParty: initial players = you + " + initPlayers);
        // The first initPlayers of the five others are active. For example, 2 makes the next two
        // active and the last three inactive.
        for (int i = 0, n = PLAYERS_COUNT - 1; i < n; i++) {
            _model.AddPlayer(CreateRandomPlayer(i < initPlayers));
        }
    }

    public FakeSocialSlotsPartyModel.Player CreateRandomPlayer(bool active) {
        // Keeps drawing tuning entries until it finds one whose name the model doesn't report as
        // active.
        while (true) {
            var sp = TuningDataManager._data.fssp[UnityEngine.Random.Range(0, TuningDataManager._data.fssp.Length)];
            if (_model.IsPlayerNameActive(sp.name)) continue;
            return new FakeSocialSlotsPartyModel.Player(sp, active);
        }
    }

    void OnFbConnected() {
        // Slot 0 is always the local player added first in InitModel.
        _model._players[0]._player.fbId = DataPersister.instance._FacebookUserId;
        _view.FillSlot(0, _model._players[0]);
    }

    class BannerQueueEntry {
        public int playerId;
        public string playerName;
        public string message;
        public string tag;
    }
}
