/*
 * Drives the startup loading screen. It records startup metrics, then loads game settings, an
 * optional progress bar prefab and the audio player. Next it creates the DataPersister and loads
 * scene 1 asynchronously, keeping itself alive across the scene change. Once persisted data
 * arrives, a coroutine fills the bar toward 90% over an expected loading time stored in the
 * persisted log. FadeBackground completes the bar, fades the canvas group, destroys this object
 * and starts the UI's game-loaded animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Spine.Unity;
using FC;
using Debug = FC.Debug;

public class LoadingBackgroundController : MonoBehaviour
{
    public static LoadingBackgroundController _instance;
    /// <summary>
    /// Build index of the scene loaded behind this screen.
    /// </summary>
    const int _levelToLoad = 1;

    public GameObject _dontDestroyOnLoad;
    public GameObject _black;
    public CanvasGroup _fadeCanvasGroup;
    public Image _logoImage;
    public RectTransform _sliderRoot;
    Slider _progressBar;
    public GameObject _logo;
    public TextBoxProxy _loadingMessage;
    AsyncOperation _asyncOp;

    public float _calculatedTotalLoadingTime = 0.0f;

    //Values for modifying menu logo sizes
    public float _logoHeightPhone = 831f;
    public float _logoHeightTablet = 512f;
    public float _spineLogoScaleTablet = 0.7f;
    public float _fadeTime = 0.5f;

    Coroutine _mainLoadingBarCor;

    #region Progress Related
    /// <summary>
    /// Calls are compiled only when MANUAL_PROGRESS_BAR is defined. Once a loading time is stored
    /// in the log, the timed bar coroutine owns progress and manual values are ignored.
    /// </summary>
    [System.Diagnostics.Conditional("MANUAL_PROGRESS_BAR")]
    public static void SetProgress(float progress)
    {
        if (_instance._progressBar != null && DataPersister.instance != null && DataPersister.instance._log != null) {
            if (DataPersister.instance._log.llt > 0 ) {
                return;
            }
            _instance._progressBar.value = progress;
        }
    }
    #endregion

    #region External Calls To This Class
    public void LoadingComplete() {
        FadeBackground();
    }

    public void FadeBackground() {
        StartCoroutine(FadeBackgroundCoroutine());
    }

    #endregion

    #region Unity Methods

    void Awake()
    {
        _instance = this;
        Brain._startupTime = Time.realtimeSinceStartup;

        Brain._origScreenWidth = Screen.width;
        Brain._origScreenHeight = Screen.height;

        AsynchronousLoadingManager.ManageSingleton();

        StartCoroutine(AwakeCor());
    }

    IEnumerator AwakeCor() {
        // Wait a frame; If UiManager.Awake() calls this.SetProgress() before this.Awake() then we have problems
        yield return null;
        Brain.SetDevicePerfState(false, false);

        yield return null;
        yield return null;

        FCUtils.SafeSetStatus(_black, false);

        // These requests complete synchronously, so each polling loop below exits on its first
        // check.
        GameObjectLoadingRequest gameSettingsLoadingRequest =
        AsynchronousLoadingManager._instance.RequestGameObjectLoad("game-settings", true, null, null, true);

        while (gameSettingsLoadingRequest._loading)
            yield return null;

        gameSettingsLoadingRequest = null;

        GameSettings gameSettings = GameSettings.instance;
        if (gameSettings._footprint.progressLoadingBar.IsNotEmpty()) {
            GameObjectLoadingRequest loadingBarRequest =
                AsynchronousLoadingManager._instance.RequestGameObjectLoad(gameSettings._footprint.progressLoadingBar, true,
                loadingBarGo => {
                     _progressBar = loadingBarGo.GetComponent<Slider>();
                }, null, true);

            while (loadingBarRequest._loading)
                yield return null;

            loadingBarRequest = null;

            if (_progressBar != null)
                _progressBar.transform.SetParent(_sliderRoot, false);        
        }

        //Preloading the AudioPlayer happens in the Loading scene so its available for the home page via the Brain load
        GameObjectLoadingRequest audioPlayerRequest =
            AsynchronousLoadingManager._instance.RequestGameObjectLoad("AudioPlayer", true, null, null, true);

        while (audioPlayerRequest._loading)
            yield return null;

        audioPlayerRequest = null;

        CalculateAndSetTotalLoadingTime();

        new DataPersister();
        DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
        
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        bool wideScreen = false;
        if (aspectRatio >= Brain.ASPECT_RATIO_FOR_WIDESCREEN) {
            wideScreen = true;
        }

        // Keeps the controller and the marked object alive through the level load so the fade can
        // run afterwards.
        DontDestroyOnLoad(this);
        DontDestroyOnLoad(_dontDestroyOnLoad);

        yield return new WaitForEndOfFrame();
        _asyncOp = Application.LoadLevelAsync(_levelToLoad);
        yield return _asyncOp;
    }

    /// <summary>
    /// First stops the timed fill and lerps the bar from its current value to max over 0.25 s. Then
    /// it lowers alpha by deltaTime/_fadeTime each frame, so a _fadeTime of 0.5 fades in about half
    /// a second.
    /// </summary>
    IEnumerator FadeBackgroundCoroutine() {
        if (_progressBar != null) {
            StopCoroutine(_mainLoadingBarCor);
            float currentDuration = 0.0f;
            float endDuration = 0.25f; // 0.25 seconds
            float lerpMin = _progressBar.value;
            float lerpMax = _progressBar.maxValue;
            while (currentDuration <= endDuration) {
                _progressBar.value = Mathf.Lerp(lerpMin, lerpMax, currentDuration / endDuration);
                currentDuration += Time.deltaTime;
                yield return null;
            }
            // Snaps to max, since the lerp loop can end with a fraction just below 1.
            _progressBar.value = lerpMax;
        }

        if (_fadeCanvasGroup != null) {
            float currentValue = 1.0f;

            while (_fadeCanvasGroup.alpha > 0.0f) {
                currentValue -= (1.0f / _fadeTime) * Time.deltaTime;
                _fadeCanvasGroup.alpha = currentValue;
                yield return null;
            }
        }

        _logoImage = null;
        // Destroy takes effect at the end of the frame, so the next line still runs.
        Destroy(gameObject);
        UiManager.instance.PlayGameLoadedAnimations();
    }

    /// <summary>
    /// Unsubscribes so DataPersister does not call back into a destroyed controller.
    /// </summary>
    void OnDestroy() {
        if (DataPersister.instance != null) {
            DataPersister.instance.RemoveOnDataLoadedCallback(OnDataLoaded);
        }
    }
    #endregion

    #region Functionality
    void CalculateAndSetTotalLoadingTime() {
        // For example, 2 s since startup gives an estimate of about 6.85 s.
        _calculatedTotalLoadingTime = Time.realtimeSinceStartup * 3.4271f;
    }

    void OnDataLoaded(PersistedData data) {
        _mainLoadingBarCor = StartCoroutine(MainLoadingBarCor());
    }

    IEnumerator MainLoadingBarCor() {
        if (_progressBar != null) {
            PersistedDataLog log = DataPersister.instance._log;

            // Only the first run stores the estimate, and later runs reuse the stored loading
            // time.
            if (log.llt == 0) {
                log.llt = _calculatedTotalLoadingTime;
            }

            Debug.Log ("CalculatedLoadingTime: " + log.llt.ToString ("N2"));
            while (true)
            {
                if (log.llt > 0)
                {
                    // Caps at 90% of max and leaves the rest for the fade coroutine. For example,
                    // llt 10, Time.time 5 and maxValue 1 give 0.45.
                    _progressBar.value = Mathf.Min(1f, (Time.time / log.llt)) * (_progressBar.maxValue * 0.9f);
                }
                yield return null;
            }
        } 
    }

    Coroutine textCor = null;

    internal void SetWaitingOnFirstSave(bool status)
    {
        if (status)
        {
            FCUtils.SafeSetStatus(_loadingMessage, true);

            textCor = StartCoroutine(SetWaitingOnFirstSaveCor());
        }
        else
        {
            FCUtils.SafeSetStatus(_loadingMessage, false);
            if (textCor != null)
                StopCoroutine(textCor);
        }
    }

    IEnumerator SetWaitingOnFirstSaveCor()
    {
        string newMessage = "Downloading Data";
        string[] messages = new[] { newMessage, newMessage + ".", newMessage + "..", newMessage + "..." };

        while (true)
        {
            // Cycles through four strings every half second, so one full cycle takes 2 s.
            for (int i = 0; i <= 3; i++)
            {
                _loadingMessage.text = messages[i];
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
    #endregion
}
