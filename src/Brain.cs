/*
 * Central game controller. Awake registers the shared instance, seeds the random generator and
 * sets frame timing. Init builds the managers, and Start measures the screen and sets _loaded. The
 * FullyLoaded property is polled until every required singleton exists; its first true result runs
 * the one-time post-load work, including the tuning-data callback that installs the secure
 * generator. Update then handles the back and space keys and the periodic save that SaveSoon can
 * pull forward, while other methods route memory warnings, dialogs and IAP timeouts.
 */
using System;
using System.Collections;
using UnityEngine;

public class Brain : MonoBehaviour
{
	/// <summary>
	/// Raised by CreatedSlotMachineModel after the dynamic tuning manager has been rebuilt for the
	/// new model.
	/// </summary>
	public event Action<SlotMachineModel> OnCreatedSlotMachineModel;

	/// <summary>
	/// The disabled and enabled pairs are the frame-timing values for two physics states; Awake
	/// applies the disabled pair.
	/// </summary>
	public const float PHYSICS_TIMESTEP_DISABLED = 0.0333f;
	public const float PHYSICS_TIMESTEP_ENABLED = 0.0333f;
	
	public const float PHYSICS_MAXDELTA_DISABLED = 0.3333333f;
	public const float PHYSICS_MAXDELTA_ENABLED = 1f;

	/// <summary>
	/// Long side divided by short side; GetScreenSize compares against the widescreen threshold to
	/// choose layout values.
	/// </summary>
	public const float	ASPECT_RATIO_FOR_WIDESCREEN					= 1.5f;
	public const float	ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE		= 1.6f;
	public const float	ASPECT_RATIO_FOR_IPHONE5					= 1.775f;
	public const float	ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE_LIGHTS = 1.7377778f;
		 
    public Transform _offscreenCoinSpewLoc;
    public BrainPrefab _brainPrefab;
	public int _scaleFactor;
	public float _normalizeFactor;
    public UnityRandom _rnd;
    private UnityRandom m_secureRnd;
    /// <summary>
    /// Guarded access to the secure generator: _debugSecureRnd logs every get and set, and
    /// _lockSecureRndUsage makes both throw. GotTuningData sets it after loading, so locking before
    /// tuning data arrives makes that callback throw.
    /// </summary>
    public UnityRandom _secureRnd
    {
        get
        {
            if (_debugSecureRnd)
            {
                FC.Debug.Log("_secureRnd: someone gets me");
            }
            if (_lockSecureRndUsage)
            {
                throw new Exception("_secureRnd is locked, but someone tries to get it!");
            }
            return m_secureRnd;
        }
        set
        {
            if (_debugSecureRnd)
            {
                FC.Debug.Log("_secureRnd: someone sets me");
            }
            if (_lockSecureRndUsage)
            {
                throw new Exception("_secureRnd is locked, but someone tries to set it!");
            }
            m_secureRnd = value;
        }
    }
    public bool _debugSecureRnd;
    public bool _lockSecureRndUsage;
    public SlotMachineModel _slotMachineModel;
    public SlotMachineSpinResolverModel _slotMachineSpinResolverModel;
    public PersistedData _pd;
    public ExpManagerModel _xp;
    public TuningData _tuningData;
    public CreditBalanceModel _credits;
    public CreditBalanceModel _gems;
    public BonusModel _bonusModel;
    public VipManagerModel _vipManagerModel;
    public TournamentDataManager _tdm;
    public ReelSpinManager _rsm;
    public DynamicTuningManager _dtm;
    public QuestManager _qm;
    public GameSettings _gameSettings;
    public GameConsts _gameConsts;
    public KeyManager _keyManager;
    public PiggyBankModel _piggyBankModel;
    public LevelUpModel _levelUpModel;

    public SlotMachine _slotMachine;

    public static float _startupTime;
    public static bool _slowDevice;
    public static int _origScreenWidth;
    public static int _origScreenHeight;
    public static bool _lowMemoryDevice;
    public static bool _halfRenderDevice;
    public static bool _widescreen;
    public static float _aspectRatio;
    public static float _screenWidth;
    public static float _aspectRatioMultiplierToWidescreen;
    public static float _realScreenHeight;
    public static float _realScreenWidth;
    public static Vector2 _normalizePixelFactor;
    public static float _slotMachineMiddle; // Center Container
    public static bool _loaded;
    private bool _awake;
    public bool _fakeBrain;
    public static bool _trackEverySpin;
    public static Shader _blendShader;
    public static Shader _premulShader;
    private static Shader _premulHueShiftShader;
    private static Shader _blendHueShiftShader;
    /// <summary>
    /// Applied to Application.targetFrameRate in Awake.
    /// </summary>
    public static int CURRENT_TARGET_FPS = 30;

    /// <summary>
    /// Memory snapshot arrays; ReceivedMemoryWarning reports the difference of their second
    /// entries.
    /// </summary>
    private float[] _startMemory = new float[3];
    private float[] _currentMemory = new float[3];
    public static Brain instance;
    public Action<string> _alertButtonClicked;
    public Action _alertCancelled;

    public static bool _fullyLoaded;
    public static float _fullyLoadedTime;
    private bool _memoryReset;
    /// <summary>
    /// Earliest Time.time at which ReceivedMemoryWarning may log and track again.
    /// </summary>
    private float _nextMemoryWarning;
    /// <summary>
    /// Time.time after which the warning counter is cleared, pushed 30 s ahead by each new warning.
    /// </summary>
    private float _resetMemoryWarningTime;
    private Coroutine _iapStoreWaiter;
    private Coroutine _iapQueryInvWaiter;
    private Coroutine _iapFailWaiter;

    private float _nextSaveTime;
    /// <summary>
    /// Floor between periodic saves in Update, measured with Time.realtimeSinceStartup.
    /// </summary>
    private const float MIN_SAVE_SECONDS = 2 * 60;  // save at most 2 minutes
    const float FAST_SAVE_DELAY = 0.25f;

    /// <summary>
    /// Rebuilds _dtm for the new model before notifying listeners, so handlers already see the
    /// matching tuning manager.
    /// </summary>
    public void CreatedSlotMachineModel(SlotMachineModel model)
    {
        _dtm = new DynamicTuningManager(model);
        if (OnCreatedSlotMachineModel != null)
            OnCreatedSlotMachineModel(model);
    }

    public static Shader _PremulHueShiftShader
    {
        get { return _premulHueShiftShader; }
    }

    public static Shader _BlendHueShiftShader
    {
        get { return _blendHueShiftShader; }
    }

    /// <summary>
    /// Looks the four tk2d shaders up by name once; the static fields are shared by all users of
    /// the class.
    /// </summary>
    private static void FindShaders()
    {
        // To get VertexColor (basic non-textured vertex color) support, these shader names are needed:
        // 		tk2d/BlendVertexColor
        // 		tk2d/PremulVertexColor
        // 		tk2d/PremulVertexColorHueShift
        // 		tk2d/BlendVertexColorHueShift
        _blendShader = Shader.Find("tk2d/BlendVertexColor");
        _premulShader = Shader.Find("tk2d/PremulVertexColor");
        _premulHueShiftShader = Shader.Find("tk2d/PremulVertexColorHueShift");
        _blendHueShiftShader = Shader.Find("tk2d/BlendVertexColorHueShift");
    }

    /// <summary>
    /// Static coroutine, so the caller must run it with StartCoroutine. If the debug server is not
    /// running, it makes up to 10 attempts, each adding a server component to go and waiting one
    /// second. After a failed attempt it picks a random port in 55000–55999, since Random.Range
    /// with ints excludes the maximum. The address is logged whether or not startup succeeded.
    /// </summary>
    public static IEnumerator SetupCudlr(float delay, GameObject go)
    {
        if (!CUDLR.Server.Enabled)
        {
            if (delay > 0)
                yield return new WaitForSeconds(delay);

            int retries = 0;
            while (retries < 10 && !CUDLR.Server.Enabled)
            {
                retries++;
                yield return 1;

                go.AddComponent<CUDLR.Server>();
                yield return new WaitForSeconds(1);

                if (CUDLR.Server.Enabled)
                    break;

                FC.Debug.LogWarning(string.Format("Error: CUDLR couldn't start on port {0}, so trying a new random port.", CUDLR.Server.Port));
                CUDLR.Server.Port = UnityEngine.Random.Range(55000, 56000);
            }

            if (CUDLR.Server.Enabled)
                FC.Debug.Log("CUDLR: Started!");
            else
                FC.Debug.LogWarning("Error: CUDLR couldn't start!");
        }

        FC.Debug.Log(string.Format("CUDLR IP: {0}:{1}", Network.player.ipAddress, CUDLR.Server.Port));

        yield return 1;
    }

    /// <summary>
    /// Registers the singleton before anything else so other objects' Start or Init can reach
    /// Brain.instance.
    /// </summary>
    private void Awake()
    {
        instance = this;

        // The seed combines a hash of the device id with the low 32 bits of the current UTC tick
        // count, so devices and launches get different sequences.
        int x1 = HelperMethods.DeviceId.GetHashCode(); // want to have "unique" seed per device
        int x2 = (int)System.DateTime.UtcNow.Ticks; // want to have "unique" seed based on time
        _rnd = new UnityRandom(x1 + x2 + 1 + 1 + 120 + 1);
        // The anti-cheat types get their keys from the freshly seeded generator, so the keys
        // change on every launch.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble.SetNewCryptoKey((long)_rnd._rand.NextDouble());
        CodeStage.AntiCheat.ObscuredTypes.ObscuredLong.SetNewCryptoKey((long)_rnd._rand.NextDouble());
        CodeStage.AntiCheat.ObscuredTypes.ObscuredULong.SetNewCryptoKey((ulong)_rnd._rand.NextDouble());
        CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat.SetNewCryptoKey(_rnd._rand.Next());
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt.SetNewCryptoKey(_rnd._rand.Next());
        CodeStage.AntiCheat.ObscuredTypes.ObscuredString.SetNewCryptoKey(_rnd.Value().ToString());

        // Frame pacing: 30 fps target, and the disabled physics timestep and maximum delta.
        FCSymbolMask.CacheShaderProperties();
        Application.targetFrameRate = CURRENT_TARGET_FPS;
        Time.maximumDeltaTime = PHYSICS_MAXDELTA_DISABLED;
        Time.fixedDeltaTime = PHYSICS_TIMESTEP_DISABLED;

        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
    }

    /// <summary>
    /// Everything up to the guard below runs on every call, creating new managers each time. Only
    /// the tween engine setup is once-only, and it is skipped when Start has already set _loaded.
    /// </summary>
    public void Init()
    {
        FindShaders();

        CollectMemoryStats(true);

        // One-shot cleanup of stored purchase tracking events, started here and finished 5.5
        // minutes later.
        StartCoroutine(PendingIapTrackingEventsTick());

        new IAPManager();
        IronSourceIncentVideo.Init();
        new VipManagerModel(this);
        new LevelUpModel(this);

        GameObject go = new GameObject("Tournament Manager");
        _tdm = go.AddComponent<TournamentDataManager>();

        _rsm = Instantiate(GameLoadingManager.instance._reelSpinManager);

        _rsm.gameObject.AddComponent<ReelManagerView>();

        _qm = new GameObject("Quest Manager").AddComponent<QuestManager>();

        // Ratio of a 1024x768 reference to the real screen, e.g. a 2048-pixel-wide screen gives an
        // x factor of 0.5.
        _normalizePixelFactor = new Vector2(1024f / Screen.width, 768f / Screen.height);
        _scaleFactor = 2;
        _normalizeFactor = 1;

        // Selects the tk2d asset platform string, "2x" for a scale factor of 2.
        tk2dSystem.CurrentPlatform = _scaleFactor + "x";

        if (_awake || _loaded)
            return;

        _awake = true;

        Holoville.HOTween.HOTween.Init(false, false, true);
        Holoville.HOTween.HOTween.defEaseType = Holoville.HOTween.EaseType.EaseInOutCubic;
        Holoville.HOTween.HOTween.defUpdateType = Holoville.HOTween.UpdateType.Update;
        Holoville.HOTween.HOTween.EnableOverwriteManager(true);
    }
	
	/// <summary>
	/// A fake brain skips screen measurement and native alert hooks, but _loaded is still set so
	/// FullyLoaded and Update can proceed.
	/// </summary>
	private void Start()
	{
		if (!_fakeBrain)
		{
			GetScreenSize();

	        EtceteraAndroidManager.askForReviewWillOpenMarketEvent += AskForReviewYes;
	        EtceteraAndroidManager.alertButtonClickedEvent += AlertButtonClickedEvent;
	        EtceteraAndroidManager.alertCancelledEvent += AlertCancelledEvent;			
		}

        _loaded = true;
	}

    /// <summary>
    /// Returns true at the first matching rule. It reads _origScreenWidth, _origScreenHeight and
    /// _startupTime, so those must be filled in before SetDevicePerfState runs.
    /// </summary>
    private static bool IsHalfRenderSizeDevice()
    {
        // There are several factors that suggest we should render at half scale:
        // 1. screen-width >= 2500 and screen-height >= 1400 and screen-dpi >= 240 (Surface Pro, Nexus 10)
        if (_origScreenWidth >= 2500 && _origScreenHeight >= 1400 && Screen.dpi >= 240)
            return true;

        // 2. screen-width >= 1900 and screen-height >= 1000 and screen-dpi >= 350 (iPhone 5, GS4)
        if (_origScreenWidth >= 1900 && _origScreenHeight >= 1000 && Screen.dpi >= 350)
            return true;

        // 3. anything really slow and beefy [unreliable (doesn't work so good), but seems like a good "catch all" mechanism]
        if (_startupTime >= 1.25f && Screen.dpi >= 240)
            return true;

        // 4. Nexus 7 [1024x600 dpi(168)]
        if (_origScreenWidth == 1024 && _origScreenHeight == 600 && Screen.dpi == 168)
            return true;

        // 5. Nexus 7.2 [1280x800 dpi(213)]
        if (_origScreenWidth == 1280 && _origScreenHeight == 800 && Screen.dpi == 213)
            return true;

		// 6. 400 and above
		if (Screen.dpi >= 400)
			return true;

        return false;
    }

    /// <summary>
    /// Shares the 1.25 s startup-time threshold with rule 3 of the half-render check.
    /// </summary>
    private static bool IsSlowDevice()
    {
        // heuristic to determine if the device is slow
        return _startupTime >= 1.25f;
    }

    /// <summary>
    /// SystemInfo reports megabytes, so a 512 MB device counts as low memory and a 1 GB one does
    /// not.
    /// </summary>
    private static bool IsLowMemoryDevice()
    {
        int memory = SystemInfo.systemMemorySize; // megabytes
        bool isLowMemory = memory <= 550;

        return isLowMemory;
    }

    /// <summary>
    /// With forceHalfRender the isHalfRender argument overrides the heuristic and sets the
    /// resolution either way. Otherwise the resolution is halved for a half-render or low-memory
    /// device, e.g. 2560x1600 becomes 1280x800. A low-memory device that fails the half-render test
    /// is halved but keeps _halfRenderDevice false. Slow or low-memory devices also drop to quality
    /// level 3.
    /// </summary>
    public static void SetDevicePerfState(bool forceHalfRender = false, bool isHalfRender = false)
    {
        _halfRenderDevice = IsHalfRenderSizeDevice();
        _lowMemoryDevice = IsLowMemoryDevice();
        _slowDevice = IsSlowDevice();

        if (forceHalfRender)
        {
            if (isHalfRender)
            {
                _halfRenderDevice = true;
                Screen.SetResolution(_origScreenWidth / 2, _origScreenHeight / 2, true);
            }
            else
            {
                _halfRenderDevice = false;
                Screen.SetResolution(_origScreenWidth, _origScreenHeight, true);
            }
        }
        else if (_halfRenderDevice || _lowMemoryDevice)
        {
            Screen.SetResolution(_origScreenWidth / 2, _origScreenHeight / 2, true);
        }

        if (_slowDevice || _lowMemoryDevice)
        {
            QualitySettings.SetQualityLevel(3, true);
        }

        FC.Debug.Log("DeviceStartup: halfRender=" + _halfRenderDevice + ", lowMem=" + _lowMemoryDevice + ", slowDevice=" + _slowDevice 
           + ", screen=" + _origScreenWidth + "x" + _origScreenHeight + ", dpi=" + Screen.dpi + ", startupTime=" + _startupTime.ToString("N4") + ", ram=" + SystemInfo.systemMemorySize + ", qualityLevel=" + QualitySettings.GetQualityLevel());
    }
	
	/// <summary>
	/// Works in screen extents of the tk2d UI camera and measures along the long side, so portrait
	/// and landscape give the same ratio. For example, 1136x640 gives 1.775, which counts as
	/// widescreen with a multiplier of 1. A 1024x768 screen gives 1.333, which is below 1.5, so
	/// _slotMachineMiddle becomes 512 and the multiplier is 1.333 / 1.5 ≈ 0.889.
	/// </summary>
	public void GetScreenSize()
	{
        Rect sre = CameraLocator.instance._uiTk2d.ScreenExtents;

        // Determine if screen is 9:16 or 16:9 aspect ratio
        // Set _screenWidth to the longest dimension (Screen.height on a 9:16, Screen.width on a 16:9)
		if (sre.width > sre.height)
		{
			_aspectRatio = sre.width / sre.height;
			_screenWidth = sre.width;
			_realScreenHeight = (float) Screen.height;
			_realScreenWidth = (float) Screen.width;
		}
		else
		{
			_aspectRatio = sre.height / sre.width;
			_screenWidth = sre.height;
			// In portrait the real width and height are swapped so "width" stays the long side.
			_realScreenHeight = (float)Screen.width;
			_realScreenWidth = (float)Screen.height;
		}

		// Determine if device supports widescreen
		if (_aspectRatio >= ASPECT_RATIO_FOR_WIDESCREEN)
		{
			_widescreen = true;
			_slotMachineMiddle = 420f;			// Center Impact field
			_aspectRatioMultiplierToWidescreen = 1f;
		}
		else
		{
			_widescreen = false;
			_slotMachineMiddle = 512f;		// Center container
			_aspectRatioMultiplierToWidescreen = _aspectRatio / ASPECT_RATIO_FOR_WIDESCREEN;
		}
	}

	/// <summary>
	/// Forwards native alert results to whichever handler is currently assigned to the public
	/// delegate.
	/// </summary>
	private void AlertButtonClickedEvent( string buttonText )
	{
		FC.Debug.Log("Alert button clicked: " + buttonText);
        if (_alertButtonClicked != null)
            _alertButtonClicked(buttonText);
	}

	private void AlertCancelledEvent()
	{
		FC.Debug.Log("Alert button cancelled");
        if (_alertCancelled != null)
            _alertCancelled();
	}

    /// <summary>
    /// Polls FullyLoaded once per frame. Evaluating it is also what triggers the post-load work, so
    /// custom game objects are created only after that work has run.
    /// </summary>
    public IEnumerator CheckFullyLoaded()
    {
        while (!FullyLoaded)
            yield return 1;

        if (GameSettings.instance._customGameObjects != null)
        {
            foreach (GameObject go in GameSettings.instance._customGameObjects)
            {
                Instantiate(go);
            }
        }

        FC.Debug.Log(string.Format("FULLY LOADED: time({0:N2}) realTime({1:N2}) frame({2:N0})", Time.time, Time.realtimeSinceStartup, Time.frameCount));
    }

    /// <summary>
    /// Uses scaled Time.time, so it stops advancing while the game's time scale is zero.
    /// </summary>
    public static float TimeSinceFullyLoaded
    {
        get
        {
            return Time.time - _fullyLoadedTime;
        }
    }

    /// <summary>
    /// Getter with side effects. Any missing singleton or unloaded subsystem returns false so
    /// callers keep polling. The first success sets _fullyLoaded and runs the post-load calls
    /// exactly once, in order: tuning callback registration, pause handler and IAP hooks,
    /// background theme download, credit refresh, camera update and an immediate save. Later reads
    /// return true at once.
    /// </summary>
    public static bool FullyLoaded
    {
        get
        {
            if (_fullyLoaded)
                return true;

            if (instance == null)
                return false;
                
		    if (UiManager.instance == null || !UiManager.instance._loaded)
			    return false;

            if (LobbyTopBar.instance == null)
			    return false;
			    
            if (!GameLoadingManager._loaded)
                return false;

            if (ConsoleLog.instance == null)
                return false;

            if (DataPersister.instance == null || !DataPersister.instance._loadedData || DataPersister.instance._data == null)
                return false;

            if (AudioPlayer.instance == null)
                return false;

            if (IAPManager.instance == null)
                return false;

            if (SpewManager.instance == null)
                return false;

            if (FreeGiftManager.instance == null)
                return false;

            if (CreditBalance.instanceTotalCredits == null)
            {
                return false;
            }

            if (CreditBalance.instanceGems == null)
            {
                return false;
            }

            if (WindowManager.instance == null)
                return false;

            if (instance._xp == null)
                return false;

            if (!_loaded)
                return false;

            _fullyLoaded = true;
            TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);

            BrainForPausing.instance.AfterLoaded();
            IAPManager.instance.AfterLoaded();
            BackgroundThemeDownloader.Start();
            CreditBalance.OnFullyLoaded();
            FlexibleUICamera.ForceUpdateAll();

            DataPersister.instance.SaveData();

            // Start basic fps tracker for lobby
            BrainForPausing.instance.StartFpsTracking(UiState.Lobby.ToString(), BrainForPausing.MachineFeature.None, 0.5f);

            return true;
        }
    }

	/// <summary>
	/// Installs the secure generator from the server-tuned seed through the locked property, then
	/// starts tracking and daily challenges, which therefore run only after tuning data arrives.
	/// </summary>
	private static void GotTuningData(TuningData tuningData)
	{
		instance._secureRnd = new UnityRandom(tuningData.rng);
		
		TrackingEventManager.OnFullyLoaded();
        DailyChallengeManager.Init();
	}

    /// <summary>
    /// Counts any recorded purchased SKU; missing persisted data or purchase list means not a
    /// payer.
    /// </summary>
    public bool IsPayer()
    {
        if (_pd == null || _pd.purchasedSkus == null)
            return false;
        return _pd.purchasedSkus.Count > 0;
    }

    /// <summary>
    /// Creates the collection lazily inside persisted data, so later callers share and save the
    /// same instance; returns null only when no persisted data exists.
    /// </summary>
    public GenericKeyValueCollection GetGenericKeyValueCollection()
    {
        //this way we can avoid NREs
        if (_pd == null)
            return null;

        if (_pd.genericKeyValueCollection == null)
            _pd.genericKeyValueCollection = new GenericKeyValueCollection();

        return _pd.genericKeyValueCollection;
    }

    /// <summary>
    /// A quarter of 2048x1536, giving (512, 384, 0).
    /// </summary>
    public static Vector3 GetMiddleScreenPosition()
    {
        return new Vector3(2048 / 4, 1536 / 4, 0);
    }

    private void LateUpdate()
    {
    }

    /// <summary>
    /// Does nothing until both load flags are set.
    /// </summary>
    private void Update()
    {
        if (!_loaded || !_fullyLoaded)
            return;

        // Escape is checked in priority order: show the debug HUD first, then ignore it during UI
        // transitions or loading windows, otherwise navigate back.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!DebugButtonsHandler._visibleHud)
            {
                DebugButtonsHandler.SetHudVisible(true);
            }
            else if (UiManager.instance != null && UiManager.instance._inStateTransition)
            {
                FC.Debug.Log("Brain.Update.BackButton: UiManager._inStateTransition");
            }
            else if(WindowManager.instance.IsLoadingState())
            {
                FC.Debug.Log("Brain.Update.BackButton: WindowManager.instance.IsLoadingState()");
            }
            else if (UiManager.instance != null)
            {
                FC.Debug.Log("Brain.Update.BackButton: UiManager.GoBack");
                UiManager.instance.GoBack(false, true);
            }
            else
            {
                FC.Debug.Log("Brain.Update.BackButton: UiManager is null");
            }
        }

        // Space spins only while the slot machine state is active and its object is live in the
        // hierarchy.
        if (Input.GetKeyUp(KeyCode.Space) && UiManager.instance != null && UiManager.instance._state == UiState.SlotMachine && SlotMachine.instance != null && SlotMachine.instance.gameObject != null && SlotMachine.instance.gameObject.activeInHierarchy)
        {
            UiManager.instance.SpinReels();
        }

        // _nextSaveTime starts at zero, so the first fully loaded frame saves. After that, saves
        // come every MIN_SAVE_SECONDS unless SaveSoon moves the time earlier. Saving pauses while
        // a debug stats run is active.
        if (!DebugGameplayTracker.StatsRun(true) && Time.realtimeSinceStartup >= _nextSaveTime)
        {
            _nextSaveTime = Time.realtimeSinceStartup + MIN_SAVE_SECONDS;
            DataPersister.instance.SaveData();
        }
    }

    /// <summary>
    /// The startup flag does not change the output; every call logs the same message.
    /// </summary>
    public void CollectMemoryStats(bool startup = false)
    {
        FC.Debug.Log("Memory startup stats: " + GetMemoryDebugMessage());
    }

    public string GetMemoryDebugMessage()
    {
        return string.Format("warnings={0:N0}, secondsSinceGameStart={1:N0}, systemMemorySize={2:N0}", 
                                        DataPersister.instance != null ? DataPersister.instance._log.memoryWarnings : 0,
                                        Time.realtimeSinceStartup,
                                        SystemInfo.systemMemorySize);
    }

    /// <summary>
    /// Only one instance runs, guarded by _memoryReset. It keeps waiting while newer warnings push
    /// _resetMemoryWarningTime forward, and clears the counter only after 30 s pass with no further
    /// warning.
    /// </summary>
    private IEnumerator ResetMemoryWarning()
    {
        _memoryReset = true;

        while (_resetMemoryWarningTime > 0 && _resetMemoryWarningTime > Time.time)
            yield return new WaitForSeconds(_resetMemoryWarningTime - Time.time);

        if (Time.time >= _resetMemoryWarningTime)
        {
            FC.Debug.Log("ResetMemoryWarning: reset.");
            DataPersister.instance._log.memoryWarnings = 0;
        }

        _memoryReset = false;
    }

    /// <summary>
    /// Ignored before full load. Each warning counts and unloads assets, but logging, tracking
    /// upload and console clearing happen at most once per 30 s. A warning at t=10 reports; one at
    /// t=25 only counts and unloads; one at t=41 reports again.
    /// </summary>
    public void ReceivedMemoryWarning(string message)
    {
        if (!FullyLoaded)
            return;

        DataPersister.instance._log.memoryWarnings++;

        // Start a while the first time we receive a memory warning
        _resetMemoryWarningTime = Time.time + 30;
        if (!_memoryReset)
            StartCoroutine(ResetMemoryWarning());

        UiManager.instance.UnloadAssets(0, false);

        if (Time.time < _nextMemoryWarning)
        {
            FC.Debug.Log("ReceivedMemoryWarning: need to wait");
            return;
        }

        _nextMemoryWarning = Time.time + 30;

        CollectMemoryStats();

        string debugInfo = GetMemoryDebugMessage();
        FC.Debug.LogWarning("ReceivedMemoryWarning !!!!!!!!!!!!!!!: " + debugInfo);

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.client_perf)
        {
            sub1 = TrackingEventSub1.memory_warning,
            cnt = DataPersister.instance._log.memoryWarnings,
            txt_val = debugInfo,
            val = _currentMemory[1] - _startMemory[1]
        }, true);

        ConsoleLog.instance.Clear();
    }

    private void AskForReviewYes()
    {
    }

    public void ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState dialogState, string internalError,
            Action onOneButtonCb = null, string oneButtonText = null, string genericError = null, 
            string customTitle = null, bool stillShowTopBar = false, bool closeFromBlack = false)
    {
        FC.Debug.Log("ShowDownloadingAndErrorDialog: " + dialogState + ", " + internalError);

        // The dialog is dropped only while a full-screen window is open and either the coin spew
        // is showing or the reels are spinning or ending a spin.
        if (UiManager.instance != null && UiManager.instance._currentFullScreenWindow != null)
        {
            //this also covers the case of UpdatePromo: if the SpewDisplay is active, then we remove it when we get the response
            if (SpewManager.instance != null && SpewManager.instance.Shown())
                return;

            if (SlotMachine.instance != null && SlotMachine.instance.IsSpinningOrEndOfSpin)
                return;
        }

        DownloadingAndErrorDialog.ShowDialog(dialogState, internalError, onOneButtonCb, oneButtonText, genericError, customTitle, stillShowTopBar, closeFromBlack);
    }

    /// <summary>
    /// The message serves as both the internal and generic error text.
    /// </summary>
    public void ShowGenericErrorMessage(string txt, Action cb = null, string buttonText = "Retry")
    {
        ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.GenericError, txt, cb, buttonText, txt);
    }

    /// <summary>
    /// Info dialogs pass closeFromBlack as true so they can be dismissed by tapping outside.
    /// </summary>
    public void ShowGenericInfoMessage(string txt, Action cb = null, string buttonText = "OK", 
            string customTitle = "Lucky Reels", bool stillShowTopBar = false)
    {
        ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.Info, txt, cb, buttonText, txt, customTitle, stillShowTopBar, closeFromBlack : true);
    }

    /// <summary>
    /// Stopping the coroutine leaves the field holding the old handle, which a later stop call
    /// tolerates.
    /// </summary>
    public void CancelIapFailWaiter()
    {
        if (_iapFailWaiter != null)
            StopCoroutine(_iapFailWaiter);
    }

    /// <summary>
    /// Restarting cancels any pending wait, so only the latest error reaches IAPManager, 2 s after
    /// the last call.
    /// </summary>
    public void RunIapFailWaiter(string error)
    {
        CancelIapFailWaiter();
        _iapFailWaiter = StartCoroutine(IapFailWaiter(error));
    }

    private IEnumerator IapFailWaiter(string error)
    {
        yield return new WaitForSeconds(2f);
        IAPManager.instance.AfterFailWait(error);
    }

    public void CancelIapQueryInventoryWaiter()
    {
        if (_iapQueryInvWaiter != null)
            StopCoroutine(_iapQueryInvWaiter);
    }

    /// <summary>
    /// Each call restarts a 30 s timeout that reports a query-inventory failure unless cancelled
    /// first.
    /// </summary>
    public void RunIapQueryInventoryWaiter()
    {
        CancelIapQueryInventoryWaiter();
        _iapQueryInvWaiter = StartCoroutine(IapQueryInventoryWaiter());
    }

    private IEnumerator IapQueryInventoryWaiter()
    {
        yield return new WaitForSeconds(30f);
        IAPManager.instance.QueryInventoryFailedEvent("Query Inventory timeout.");
    }

    public void CancelIapStoreWaiter()
    {
    }

    public void RunIapStoreWaiter()
    {
    }

    private IEnumerator PendingIapTrackingEventsTick()
    {
        yield return new WaitForSeconds(5.5f * 60f);
        PurchaseTrackingEventStorageManager.PurchaseTracking_ClearOld();
    }

    /// <summary>
    /// Started by name so StopCoroutine with the same name can cancel a pending run; the method
    /// name string must match exactly.
    /// </summary>
    public void RunSetPromoWaitForBilling(PromoResponse promo)
    {
        StopCoroutine("SetPromoWaitForBilling");
        StartCoroutine("SetPromoWaitForBilling", promo);
    }

    /// <summary>
    /// Waits one frame before handing the promos on.
    /// </summary>
    IEnumerator SetPromoWaitForBilling(PromoResponse promo)
    {
        yield return 0;
        PromoManager.GotPromos(promo.promos);
    }

    /// <summary>
    /// Static helper, so the caller must start it on some MonoBehaviour; a null function just
    /// completes after the delay.
    /// </summary>
    public static IEnumerator CallWithDelay(Action function, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (function != null)
            function();
    }

    /// <summary>
    /// Moves the next periodic save in Update to just after the next allowed server save. For
    /// example, with 10 s remaining, the save happens 10.25 s from now; with 0.1 s remaining, it
    /// happens after 0.25 s. It can also push a due save later.
    /// </summary>
    internal void SaveSoon()
    {
        float secondsUntilNextServerSave = DataPersister.instance.SecondsUntilNextServerSave();
        if (secondsUntilNextServerSave <= FAST_SAVE_DELAY)
        {
            _nextSaveTime = Time.realtimeSinceStartup + FAST_SAVE_DELAY;
        }
        else
        {
            _nextSaveTime = Time.realtimeSinceStartup + secondsUntilNextServerSave + FAST_SAVE_DELAY;
        }
    }
}
