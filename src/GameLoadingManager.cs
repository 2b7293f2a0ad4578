/*
 * Runs startup as a chain of coroutines begun in Awake. LoadLobbyAssets sets up Brain's models,
 * then loads the footprint's bars, lobby and map prefabs one at a time, and ends by starting
 * LoadSlotMachineAssets. That coroutine loads big texts and the slot machine, then starts
 * LoadNonEssentialAssets, which waits for tuning and save data before revealing the lobby. Each
 * prefab load is an AsynchronousLoadingManager request polled once per frame until _loading
 * clears. The static flags _loaded, _tabletSlotMachine and _allLoadingDone publish progress to
 * other code.
 */
using System.Collections;
using UnityEngine;

public class GameLoadingManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake to the most recently awakened manager; CreateLobbyMap runs its coroutine
    /// on whichever component it is called on.
    /// </summary>
    public static GameLoadingManager instance = null;

    public GameObject _importantStuff;
    public GameObject _paylines;
    public ReelSpinManager _reelSpinManager;
    [HideInInspector]
    public GameObject _spewManager;
    public GameObject _uiManager;
    public GameSettings _gameSettings;
    public Transform _uiCanvas;
    public TreasurePrizeDefinitions _prizeDef;
    public TextAsset _defaultPaylineFile; // sloth line definitions
    public TextAsset _globalPaylineFile; // sloth line definitions

    /// <summary>
    /// Becomes true at the very start of LoadNonEssentialAssets, before server data arrives;
    /// _allLoadingDone is the flag set only after tuning and save data exist.
    /// </summary>
    public static bool _loaded;
    /// <summary>
    /// Chosen once in LoadSlotMachineAssets by comparing Brain._aspectRatio with a widescreen
    /// threshold.
    /// </summary>
    public static bool _tabletSlotMachine;

    public static bool _allLoadingDone;

    void Awake()
    {
        instance = this;

        StartCoroutine(LoadLobbyAssets());
    }

	IEnumerator LoadLobbyAssets()
	{
	    // Replaces whatever was assigned in the Inspector with the GameSettings singleton.
	    _gameSettings = GameSettings.instance;

        var brain = Brain.instance;
        // Brain receives its settings and constants before Init runs further down, and the tuning
        // callback is registered before Init as well.
        brain._gameSettings = _gameSettings;
        brain._gameConsts = new GameConsts();
        new ServerTimeManager();
        DataPersister.instance.Start();

        Instantiate(_importantStuff);

        _gameSettings.AddOnTuningDataLoadedCallback();
        brain.Init();

        // Yields one frame before the balance models and prizes are created.
        yield return 1;

        brain._credits = new CreditBalanceModel(CreditBalanceModel.CreditType.Coins);
        brain._gems = new CreditBalanceModel(CreditBalanceModel.CreditType.Gems);

        _prizeDef.LoadPrizes();
            
        if (_gameSettings._usePiggyBank)
        {
            brain._piggyBankModel = new PiggyBankModel();
        }

        var footprint = _gameSettings._footprint;
            
        if (footprint == null)
        {
            FC.Debug.LogError("no footprint set in game settings");
        }

        var alm = AsynchronousLoadingManager._instance;
        var topBarPrefabName = footprint.topBar;
        var bottomBarPrefabName = footprint.bottomBar;

        // Ratios below 1.6 are treated as tablets; a 4:3 screen (1.33) uses the tablet bar prefabs
        // when they are named, while 16:9 (1.78) keeps the default ones.
        if (Brain._aspectRatio < 1.6f)
        {
            // if tablet then overwrite prefabs if we have them
            if (footprint.topBarTablet.IsNotEmpty())
            {
                topBarPrefabName = footprint.topBarTablet;
            }

            if(footprint.bottomBarTablet.IsNotEmpty())
            {
                bottomBarPrefabName = footprint.bottomBarTablet;
            }
        }

        var topBarRequest = alm.RequestGameObjectLoad(topBarPrefabName);
        // The top bar must finish loading before LobbyTopBar.instance is moved under the camera
        // root on the next line.
        while (topBarRequest._loading)
            yield return 1;
        topBarRequest = null;
        LobbyTopBar.instance.transform.SetParent(CameraLocator.instance._root, true);

        var bottomBarRequest = alm.RequestGameObjectLoad(bottomBarPrefabName);
        while (bottomBarRequest._loading)
            yield return 1;
        bottomBarRequest = null;

        // Win notifications and the tournament badge load only when the footprint names them.
        if (footprint.winNotifications.IsNotEmpty())
        {
            var winNotifLoad = alm.RequestGameObjectLoad(footprint.winNotifications);
            while (winNotifLoad._loading)
                yield return 1;
            winNotifLoad = null;
        }

        if (footprint.tournamentLobbyBadge.IsNotEmpty())
        {
            var badgeLoad = alm.RequestGameObjectLoad(footprint.tournamentLobbyBadge);
            while (badgeLoad._loading)
                yield return 1;
            badgeLoad = null;
        }

        var lobby = alm.RequestGameObjectLoad(
            footprint.tiledLobby,
            true,
            (go) =>
            {
                var rt = go.GetComponent<RectTransform>();
                rt.SetParent(_uiCanvas);
                rt.anchoredPosition = Vector2.zero;
                rt.sizeDelta = Vector2.zero;
            });

        while (lobby._loading)
            yield return 1;
        lobby = null;

        // The map is awaited inline, so the UI manager is created only after it has loaded.
        yield return StartCoroutine(LoadLobbyMap());

        if (_uiManager != null)
        {
            var uiManager = Instantiate(_uiManager);
            uiManager.transform.SetParent(CameraLocator.instance._root, true);
        }
        else
        {
            FC.Debug.LogError("UIManager not set");
        }

        yield return 1;

        // Started rather than yielded, so this coroutine ends while the slot machine assets are
        // still loading.
        StartCoroutine(LoadSlotMachineAssets());
    }

    /// <summary>
    /// Public entry for loading the lobby map again; the callback receives the UILobbyMap component
    /// once the prefab is instantiated. Nothing happens if the footprint has no lobbyMap.
    /// </summary>
    public void CreateLobbyMap(System.Action<UILobbyMap> loadedCb)
    {
        StartCoroutine(LoadLobbyMap(loadedCb));
    }

    /// <summary>
    /// The startup path passes no callback, so the map is only placed and sized.
    /// </summary>
    IEnumerator LoadLobbyMap(System.Action<UILobbyMap> loadedCb = null)
    {
        var footprint = _gameSettings._footprint;

        if (!string.IsNullOrEmpty(footprint.lobbyMap))
        {
            var mapLoadingRq = AsynchronousLoadingManager._instance.RequestGameObjectLoad(
                footprint.lobbyMap,
                true,
                (go) =>
                {
                    var rt = go.GetComponent<RectTransform>();
                    rt.SetParent(_uiCanvas);
                    rt.anchoredPosition = Vector2.zero;
                    rt.sizeDelta = Vector2.zero;

                    if (loadedCb != null)
                    {
                        loadedCb(go.GetComponent<UILobbyMap>());
                    }
                });

            while (mapLoadingRq._loading)
                yield return 1;
            mapLoadingRq = null;
        }
    }

    /// <summary>
    /// Last stage: it marks loading as started, waits for Brain to be fully loaded, then blocks
    /// until tuning and a save with a guid exist before revealing the lobby.
    /// </summary>
    IEnumerator LoadNonEssentialAssets()
    {
        var tracking = new Tracking(Brain.instance);

        _loaded = true;

        if(AudioPlayer.instance != null)
        {
            AudioPlayer.instance.SetGlobalAudio(GameSettings.instance.GetGlobalAudio());
            UiManager.instance.PlayFirstMusic();
        }

        UILobby.instance._extraTimeToLoadTilesStart = Time.time;

        yield return StartCoroutine(Brain.instance.CheckFullyLoaded());

        //now, ensure we actually have some server data before starting up taps & any modals that should come up

        var startTime = Time.time;
        
        var tuning = TuningDataManager._data;

        // The loading background switches to its waiting state when tuning or save data is
        // missing, when the save has no guid, or when the age gate screen has not been seen.
        if (tuning == null || DataPersister.instance._data == null || DataPersister.instance._data.guid.IsEmpty())
        {
            if (LoadingBackgroundController._instance != null)
            {
                LoadingBackgroundController._instance.SetWaitingOnFirstSave(true);
            }
        }
        else if(tuning != null && !DataPersister.instance._log.seenAgeGateScreen)
        {
            if (LoadingBackgroundController._instance != null)
            {
                LoadingBackgroundController._instance.SetWaitingOnFirstSave(true);
            }
        }

        // Waits for tuning with no limit. After 60 seconds the no-internet dialog appears, and
        // startTime becomes float.MaxValue so the difference turns negative and the dialog is not
        // raised again. For example, a wait begun at 5 s shows the dialog just after 65 s.
        while (TuningDataManager._data == null)
        {
            yield return 1;

            if (Time.time - startTime > 60f)
            {
                startTime = float.MaxValue;
                Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.NoInternet, "waiting on first save");
            }
        }

        // Once tuning has arrived, any no-internet dialog raised by the loop above is dismissed.
        var dialogInst = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.NoInternet);
        if (dialogInst != null)
        {
            dialogInst.HideImmediately();
        }

        // Then waits, with no timeout, for save data carrying a guid.
        while (DataPersister.instance._data == null || DataPersister.instance._data.guid.IsEmpty())
        {
            yield return 1;
        }

        if (LoadingBackgroundController._instance != null)
        {
            LoadingBackgroundController._instance.SetWaitingOnFirstSave(false);
        }

        Brain._fullyLoadedTime = Time.time;

        // Reports startup time and fully loaded time with cnt 1.
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.client_perf)
        {
            sub1 = TrackingEventSub1.startup_time,
            val = Brain._startupTime,
            val2 = Brain._fullyLoadedTime,
            cnt = 1, // report total, not average since aggregator will do that for us,
            AdjustDeviceId = AdjustExtension.AdvertisingId,
            AndroidId = AdjustExtension.AndroidId
        });

        // The lobby reveal steps run only when a loading background exists; the flags and the age
        // check below run either way.
        if (LoadingBackgroundController._instance != null)
        {
            UiManager.instance._enteringLobbyAnimationsPlaying = true;
            DataPersister.instance._log.llt = Time.time;
            LoadingBackgroundController._instance.LoadingComplete();
            if (!GameSettings.instance._useInfiniteLobby && !GameSettings.instance._lobby._noSlideInOnLoad)
            {
                UILobby.instance.GetVisibleTilesForSlideIn();
            }

            LobbyTopBar.instance.Hide(true);
        }

        _allLoadingDone = true;

        // A first start asks the player's age when the tuning asks for it.
        if (TuningDataManager._data.GetFlag(AgeGateScreen.AGE_GATE_KEY) && !DataPersister.instance._log.seenAgeGateScreen)
        {
            LobbyTopBar.instance.ShowAgeScreen(false);
        }
    }

	/// <summary>
	/// Instantiates the spew manager, loads big texts and then the slot machine prefab, and fixes
	/// the tablet layout flag between these two loads.
	/// </summary>
	IEnumerator LoadSlotMachineAssets()
	{
        Instantiate(_spewManager);

        var footprint = _gameSettings._footprint;

        var bigWinRequest = AsynchronousLoadingManager._instance.RequestGameObjectLoad(footprint.bigTexts);
        while (bigWinRequest._loading)
            yield return 1;

        //got big texts
        yield return 1;

        // Classic machines with lights use their own widescreen threshold; every other machine
        // uses ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE.
        if(_gameSettings._isClassic)
        {
            if(_gameSettings._isLights)
            {
                _tabletSlotMachine = Brain._aspectRatio < Brain.ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE_LIGHTS;
            }
            else
            {
                _tabletSlotMachine = Brain._aspectRatio < Brain.ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE;
            }
        }
        else
        {
            _tabletSlotMachine = Brain._aspectRatio < Brain.ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE;
        }

        var slotMachineRequest = AsynchronousLoadingManager._instance.RequestGameObjectLoad(footprint.slotMachine);
        while (slotMachineRequest._loading)
            yield return 1;
        slotMachineRequest = null;
        // Assumes the loaded slot machine prefab has registered itself on Brain, because its
        // transform is reparented right after the load.
        Brain.instance._slotMachine._t.SetParent(CameraLocator.instance._root, true);
        // The machine's model now exists, so the server spins can follow its theme loads.
        ServerSpinsManager.Init();

        // The reels config loads only when the footprint names one, and it is awaited before the
        // final stage begins.
        if (GameSettings.instance._footprint.reelsConfigData.IsNotEmpty())
        {
            var reelsConfigReq = AsynchronousLoadingManager._instance.RequestGameObjectLoad(GameSettings.instance._footprint.reelsConfigData, true, null, null, false);
            while (reelsConfigReq._loading)
                yield return 1;
        }

        StartCoroutine(LoadNonEssentialAssets());
    }
}
