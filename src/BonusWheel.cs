/*
 * Runs a prize wheel that turns by setting a Rigidbody2D angular velocity, with one or more spins
 * landing on slices chosen in advance. Init builds one slice per prize, and Show slides the camera
 * down to the wheel. SetWinningSlice must load the target list before Spin starts SpinCor. SpinCor
 * has Update drive the spin-up curve, holds at full speed, waits for the target to line up and
 * then hands the stop to SlowDownCor. Prize multiplying runs on its own coroutine, which
 * SkipPrizeMultiplierTweens or SkipToSpin can cut short, and results go out through the spin
 * events.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class BonusWheel : MonoBehaviour, iWheel
{
    /// <summary>
    /// Awake sets this and OnDestroy clears it; a second wheel logs an error and then takes over
    /// the field.
    /// </summary>
    public static BonusWheel instance;

    public BonusWheelSlice _slicePrefab;

    public Color _goldSliceColor;
    public Color[] _sliceColors;

    public UnityEngine.Rigidbody2D _spinRoot;
    public Transform _cameraTransform;
    public RectTransform _spinButton;
    public RectTransform _stopButton;

    public float _showTime;
    public float _spinButtonY;
    float _spinButtonStartY;
    public float _offscreenY;
    float _startY;
    public float _spinSpeed;
    public float _spinHoldTime;
    float _spinHoldTimeCurr;

    /// <summary>
    /// These two are used as slice index bounds in MultiplyPrizesCor. Slices from the
    /// counter-clockwise bound down to 0, and from the last slice down to the clockwise bound,
    /// animate. The slices between them change value at once.
    /// </summary>
    public int _lastVisibleSliceClockwise = 17;
    public int _lastVisibleSliceCounterClockwise = 5;
    /// <summary>
    /// Both bounds are inclusive. The value rolled in Init is the number of slices the wheel still
    /// turns after the target is detected.
    /// </summary>
    public int _stopOffsetMin;
    public int _stopOffsetMax;
    int _stopOffset;

    public AnimationCurve _spinUp;
    /// <summary>
    /// Each spin picks one of these curves at random. It is evaluated against the fraction of
    /// distance covered, not against time.
    /// </summary>
    public AnimationCurve[] _spinDown;
    [HideInInspector]
    public int _lastHit;
    [HideInInspector]
    public int _lastPass;

    [HideInInspector]
    public bool _spinning;
    /// <summary>
    /// Holds one slice index per spin, and _currentSpin picks the current one.
    /// </summary>
    public int[] _targetSlice;
    public int _currentSpin;
    public int _numSpins;

    [HideInInspector]
    public bool _multipliersSet;
    public float _spinButtonShowTime = 0.35f;
    public bool _shown;
    public bool _spinButtonShown;

    public GameObject _preSpinVFX;
    public GameObject _duringSpinVFX;
    public GameObject _postSpinVFX;
    public GameObject _underSpinButtonVFX;

    public FCSoundClip _wheelInWoosh;
    public FCSoundClip _wheelOutWoosh;

    public FCSoundClip _preSpinLoop;
    public FCSoundClip _spinButtonPress;
    public FCSoundClip _spinMusic;
    public FCSoundClip _pegSound;
    public FCSoundClip _winSound;
    public FCSoundClip _startSound;


    AudioSource _preSpinLoopSource;
    AudioSource _spinLoopSource;
    AudioSource _prizeCountSource;

    public event Action OnShowComplete;
    public event Action<double> OnAllSpinsComplete;
    public event Action<double> OnSingleSpinComplete;
    public event Action OnSpinStart;

    bool _skippingToSpin;

    public int[] _goldSlices;

    public bool _willAnimatePrizeAmounts;

    #region private variables
    List<BonusWheelSlice> _slices;
    double[] _prizeValues;

    int _numSlices;
    float _sliceDistance;

    Tween _showTween;
    Tween _showSpinButtonTween;
    public bool _showSpinButtonImmediately = true;
    /// <summary>
    /// MultiplyPrizesCor multiplies onto this value and SkipPrizeMultiplierTweens replaces it. It
    /// scales only the per-spin event amounts.
    /// </summary>
    double _multiplier = 1d;

    Coroutine _multiplyPrizesCor;
    #endregion

    void Awake()
    {
        if (instance != null)
        {
            FC.Debug.LogError("Whoops, more than one Bonus Wheel");
        }

        instance = this;
        // The on-screen heights are recorded before the camera is moved away, so Show and
        // HideSpinButton have positions to tween back to.
        _startY = _cameraTransform.position.y;
        _spinButtonStartY = _spinButton.localPosition.y;

        _cameraTransform.position = new Vector3(_cameraTransform.position.x, _offscreenY, _cameraTransform.position.z);
        _spinButtonShown = false;

        _preSpinVFX.gameObject.SetActive(true);
        _duringSpinVFX.gameObject.SetActive(false);
        _postSpinVFX.gameObject.SetActive(false);

        // The wheel needs physics for its Rigidbody2D. OnDestroy clears the same flag and applies
        // the settings again.
        UiManager._needsPhysics = true;
        UiManager.instance.SetPhysicsSettings();
    }

    void OnDestroy()
    {
        instance = null;
        UiManager._needsPhysics = false;
        UiManager.instance.SetPhysicsSettings();
    }

    public bool WillAnimatePrizeAmounts()
    {
        return _willAnimatePrizeAmounts;
    }

    public void Init(double[] prizes, bool show = true)
    {
        _numSlices = prizes.Length;
        _prizeValues = prizes;
        // Gives the degrees per slice, for example 360 / 20 prizes = 18.
        _sliceDistance = 360f / _numSlices;

        _slices = new List<BonusWheelSlice>();

        // The integer Random.Range excludes its upper bound, so the +1 makes _stopOffsetMax a
        // possible result.
        _stopOffset = UnityEngine.Random.Range(_stopOffsetMin, _stopOffsetMax + 1);

        int colorIndex = 0;
        bool isJackpotMode = TournamentDataManager.instance != null && TournamentDataManager.instance.CanWinProgressive();
        for (int i = 0; i < _numSlices; i++)
        {
            BonusWheelSlice slice = Instantiate(_slicePrefab.gameObject).GetComponent<BonusWheelSlice>();

            slice.transform.SetParent(_spinRoot.transform, false);
            slice.transform.localPosition = Vector3.zero;
            //Bad fix for wrong initial rotation
            slice.transform.localRotation = Quaternion.Euler(0f, 0f, _sliceDistance * i);

            // Slice 0 stays white unless it is gold, and only non-gold slices other than 0 use up
            // a palette entry. With gold {5} and three colors, slices 1 to 4 get c0, c1, c2, c0,
            // slice 5 is gold and slice 6 gets c1.
            Color sliceColor = Color.white;
            if (_goldSlices.Contains(i))
            {
                sliceColor = _goldSliceColor;
            }
            else if (i != 0)
            {
                sliceColor = _sliceColors[colorIndex++];
            }
            slice.SetData(i, sliceColor, prizes[i], _goldSlices.Contains(i));

            if (i == 0 && isJackpotMode)
            {
                slice.SetAsJackpotSlice();
            }

            // The wrap runs after the increment, so the next slice never reads past the end of the
            // palette.
            if (colorIndex >= _sliceColors.Length)
            {
                colorIndex = 0;
            }

            _slices.Add(slice);
        }

        if (show)
        {
            Show();
        }
    }

    public void SetWinningSlice(int[] index)
    {
        // This also resets the spin counter, so it must be called before the first Spin of a
        // round.
        _targetSlice = index;
        _currentSpin = 0;
        _numSpins = _targetSlice.Length;
    }

    public void Spin(Button button)
    {
        // This flag is only set once the button tween finishes, so presses made while the button
        // is sliding in are ignored.
        if (!_spinButtonShown)
        {
            return;
        }

        AudioPlayer.instance.PlaySoundEffect(_spinButtonPress, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
        if (_preSpinLoopSource != null && _preSpinLoopSource.clip != null)
        {
            // The pre-spin loop source only exists if music was enabled when Show completed, hence
            // the null checks.
            AudioPlayer.instance.FadeAudioSource(_preSpinLoopSource, 0.1f, 0f, 0f, false, true, true);
        }
        if (AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music))
        {
            AudioPlayer.instance.PlaySoundEffect(_spinMusic, 0.3f, 1f, (source) => { _spinLoopSource = source; }, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
        }
        if (_startSound._audioClip != null)
        {
            AudioPlayer.instance.PlaySoundEffect(_startSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
        }
        _preSpinVFX.gameObject.SetActive(false);
        _duringSpinVFX.gameObject.SetActive(true);

        StartCoroutine(SpinCor(button));
    }

    public void Show()
    {
        // A show already in progress is not restarted; the field is cleared in the completion
        // callback.
        if (_showTween != null)
        {
            return;
        }

        AudioPlayer.instance.PlaySoundEffect(_wheelInWoosh, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);

        _showTween = DOTween.To(
            () => _cameraTransform.position,
            pos => _cameraTransform.position = pos,
            new Vector3(_cameraTransform.position.x, _startY, _cameraTransform.position.z),
            _showTime
        )
        .OnComplete(() =>
        {
            // Clearing the tween lets Show run again later.
            _showTween = null;

            _shown = true;

            if (AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music))
            {
                AudioPlayer.instance.PlaySoundEffect(_preSpinLoop, 0f, 1f, (source) => { _preSpinLoopSource = source; }, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
            }

            if (_showSpinButtonImmediately)
            {
                ShowSpinButton();
            }

            if (OnShowComplete != null)
            {
                OnShowComplete();
            }
        });
    }

    public void Hide()
    {
        // Clearing the flag first makes any Spin pressed during the exit tween return at once.
        _spinButtonShown = false;
        AudioPlayer.instance.PlaySoundEffect(_wheelOutWoosh, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);

        _cameraTransform.DOMoveY(_offscreenY, _showTime)
            .OnComplete(() =>
            {
                // Destroying the object triggers OnDestroy, which releases the singleton and the
                // physics flag.
                Destroy(gameObject);
            });
    }

    public void ShowSpinButton()
    {
        // Only Y is tweened, and X is forced to 0 on every step.
        _showSpinButtonTween = DOTween.To(
            () => _spinButton.localPosition.y,
            (y) => _spinButton.localPosition = new Vector2(0f, y),
            _spinButtonY,
            _spinButtonShowTime
        ).OnComplete(() =>
        {
            _spinButtonShown = true;

            _showSpinButtonTween = null;
        });

        if (_underSpinButtonVFX != null)
        {
            _underSpinButtonVFX.SetActive(true);
        }
    }

    void HideSpinButton()
    {
        DOTween.To(
            () => _spinButton.localPosition.y,
            (y) => _spinButton.localPosition = new Vector2(0f, y),
            _spinButtonStartY,
            0.35f
        );

        if (_underSpinButtonVFX != null)
        {
            _underSpinButtonVFX.SetActive(false);
        }
    }

    void Update()
    {
        if (_rotating)
        {
            _rotationTime += Time.deltaTime;
            // The negative sign turns the wheel clockwise, and the speed follows the spin-up curve
            // over elapsed time.
            _spinRoot.angularVelocity = _spinUp.Evaluate(_rotationTime) * -_spinSpeed;

            // Once the curve's duration has passed, Update stops writing the velocity and the
            // wheel keeps its last value until SpinCor takes over.
            if (_rotationTime >= _spinUpRotationTime)
            {
                _rotating = false;
            }
        }
    }

    float _rotationTime;
    float _spinUpRotationTime;
    bool _rotating;

    IEnumerator SpinCor(Button button)
    {
        _spinning = true;
        // Each spin of a round holds at full speed again, and a stop tapped on an earlier spin is over.
        _spinHoldTimeCurr = 0f;
        _didForceStop = false;
        button.interactable = false;

        if (OnSpinStart != null)
        {
            OnSpinStart();
        }
        HideSpinButton();

        //  SPEED UP
        _rotating = true;
        // The spin-up length is the time of the curve's last key. The coroutine waits exactly that
        // long, matching the span that Update drives.
        _spinUpRotationTime = _spinUp.keys[_spinUp.length-1].time;
        if (_stopButton != null)
        {
            _stopButton.gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(_spinUpRotationTime);

        //  SPIN AT FULL SPEED
        while (!_didForceStop && _spinHoldTimeCurr < _spinHoldTime)
        {
            _spinHoldTimeCurr += Time.deltaTime;
            yield return 0;
        }

        //  Detect when we want to stop at certain section
        while ((_lastPass + _stopOffset) % _numSlices != _targetSlice[_currentSpin])
        {
            // The loop waits one frame at a time until _lastPass plus _stopOffset, wrapped, equals
            // the target. With 20 slices, an offset of 3 and target 1, it moves on when _lastPass
            // is 18, since (18+3)%20 = 1.
            yield return 1;
        }

        // SLOW DOWN
        int randomIndexForSpinDown = UnityEngine.Random.Range(0, _spinDown.Length);
        AnimationCurve randomSpinDown = _spinDown[randomIndexForSpinDown];
        // This stores the duration of the chosen curve in the spin-up field; it is only logged.
        _spinUpRotationTime = randomSpinDown.keys[randomSpinDown.length - 1].time;
        FC.Debug.Log("BonusWheel.SpinCor: targetSlice: " + _targetSlice[_currentSpin] + ", randomSpinDown: " + randomIndexForSpinDown + ", stopOffset: " + _stopOffset);

        if (_stopButton != null)
        {
            _stopButton.gameObject.SetActive(false);
        }

        yield return StartCoroutine(SlowDownCor(_stopOffset, randomSpinDown));

        // The wheel is stopped outright, whether SlowDownCor reached its distance or left early on
        // an overshoot.
        _spinRoot.angularVelocity = 0f;
        _duringSpinVFX.gameObject.SetActive(false);
        _postSpinVFX.gameObject.SetActive(true);

        AudioPlayer.instance.PlaySoundEffect(_winSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
        // The break makes the exclamation play at most once even if the gold list repeats an
        // index.
        for (int i = 0; i < _goldSlices.Length; i++)
        {
            if (_targetSlice[_currentSpin] == _goldSlices[i])
            {
                AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalVo.GetRandomExclamation(), 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
                break;
            }
        }

        BonusWheelSlice targetSlice = _slices[_targetSlice[_currentSpin]];
        if (targetSlice._isJackpotSlice)
        {
            targetSlice.PlayJackpotVFX();
        }
        for (int i = 0; i < _slices.Count; i++)
        {
            _slices[i].PlayNormalLandVFX();
        }

        if (_spinLoopSource != null && _spinLoopSource.clip != null)
        {
            AudioPlayer.instance.FadeAudioSource(_spinLoopSource, 0.5f, 0f, 0f, false, true, true);
        }

        // When spins remain, the button comes back and the event reports the multiplied prize.
        // _currentSpin only advances here, so the last spin keeps its index.
        if (_currentSpin + 1 < _numSpins)
        {
            _spinning = false;
            button.interactable = true;
            ShowSpinButton();
            if (OnSingleSpinComplete != null)
            {
                OnSingleSpinComplete(_prizeValues[_targetSlice[_currentSpin]] * _multiplier);
            }
            _currentSpin++;
        }
        else
        {
            // On the last spin, OnSingleSpinComplete only fires if OnAllSpinsComplete has a
            // subscriber.
            if (OnAllSpinsComplete != null)
            {
                if (OnSingleSpinComplete != null)
                {
                    OnSingleSpinComplete(_prizeValues[_targetSlice[_currentSpin]] * _multiplier);
                }

                // The total adds the raw _prizeValues of every target, without _multiplier.
                double total = 0;
                for (int i = 0, n = _targetSlice.Length; i < n; i++)
                {
                    total += _prizeValues[_targetSlice[i]];
                }
                OnAllSpinsComplete(total);
            }

            _spinning = false;
        }
    }

    IEnumerator SlowDownCor(int slicesUntilFinal, AnimationCurve slowDownCurve)
    {
        // The base distance is whole slices, for example 3 × 18 = 54 degrees.
        float totalDegreesToTravel = slicesUntilFinal * _sliceDistance;
        
        float slowDownStartRotation = _spinRoot.rotation;
        //Rotation is currently offset by half of a slice, shifting 0 to the middle of the slice.
        float halfSliceWidth = _sliceDistance / 2f;
        // The cast truncates toward zero. With rotation -100 and 18-degree slices, (-100 - 9) / 18
        // = -6.06 becomes -6.
        int sliceSinceStart = (int)((slowDownStartRotation - halfSliceWidth) / _sliceDistance);
        float currentPosOnSlice = Math.Abs(slowDownStartRotation) - (((Math.Abs(sliceSinceStart) - 1) * _sliceDistance) + halfSliceWidth);
        // Continuing the example, currentPosOnSlice = 100 - (5 × 18 + 9) = 1, so extra falls in
        // Random.Range(0, 16) and the total becomes 54 to 70 degrees. The 1-degree margins keep
        // the stop away from slice edges.
        float extraDistance = UnityEngine.Random.Range(-currentPosOnSlice+1f, _sliceDistance - currentPosOnSlice-1f);
        totalDegreesToTravel += extraDistance;

        FC.Debug.Log("BonusWheel.SlowDownCor: current rotation: " + slowDownStartRotation + ", totalDegreesToTravel: " + totalDegreesToTravel + " extraDistance: " + extraDistance);

        float percentToStopping = 0f;
        do
        {
            //  Check for overshoot if we are close to the target slice
            if (percentToStopping > 0.9f && (_targetSlice[_currentSpin] + 1) % _numSlices == _lastHit)
            {
                // If past 90% of the way the slice after the target has been hit, the wheel has
                // gone too far, so it stops here before sliding further.
                FC.Debug.Log("BonusWheel: Overshot our target!" + 
                    "Position on slow down start slice was: " + currentPosOnSlice + 
                    ", extraDistance: " + extraDistance + ", percentToStopping: " + percentToStopping);
                yield break;
            }
            // Absolute values are used because clockwise rotation makes the Rigidbody2D angle
            // decrease.
            float degreesTraveled = Math.Abs(_spinRoot.rotation - slowDownStartRotation);
            percentToStopping = degreesTraveled / totalDegreesToTravel;
            // The velocity never drops below 0.4 degrees per second clockwise, so the wheel still
            // reaches 100% when the curve ends at zero.
            _spinRoot.angularVelocity = Math.Min(-0.4f, -(slowDownCurve.Evaluate(percentToStopping) * _spinSpeed));
            yield return 1;
        }
        while (percentToStopping < 1f);
    }

    public void MultiplyPrizes(double multiplier, float delay, float animTime, Action OnComplete = null)
    {
        _multiplyPrizesCor = StartCoroutine(MultiplyPrizesCor(multiplier, delay, animTime, OnComplete));
    }

    public IEnumerator MultiplyPrizesCor(double multiplier, float delay, float animTime, Action OnComplete)
    {
        if (_skippingToSpin)
        {
            yield break;
        }

        // Multipliers compound, so calls of 2 and then 3 give 6.
        _multiplier *= multiplier;

        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._dailyBonusCounter, 0f, 1f, (source) => { _prizeCountSource = source; }, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);

        // Each animated slice takes the next step in the chain. With bounds 5 and 17 on 20 slices,
        // slices 5 to 0 and then 19 to 17 get delays of 1 to 9 times delay, and each VFX starts
        // one step before its slice.
        float delayChain = 1;
        for (int i = _lastVisibleSliceCounterClockwise; i >= 0; i--)
        {
            _slices[i]._vfx.gameObject.SetActive(true);
            _slices[i]._vfx.startDelay = delay * delayChain - delay;
            _slices[i].IncreaseValueAnimation(multiplier, animTime, delay * delayChain++);
        }

        for (int i = _slices.Count - 1; i >= _lastVisibleSliceClockwise; i--)
        {
            _slices[i]._vfx.gameObject.SetActive(true);
            _slices[i]._vfx.startDelay = delay * delayChain - delay;
            _slices[i].IncreaseValueAnimation(multiplier, animTime, delay * delayChain++);
        }

        // The slices between the two bounds take the new value immediately.
        for (int i = _lastVisibleSliceCounterClockwise + 1; i < _lastVisibleSliceClockwise; i++)
        {
            _slices[i].IncreaseValueNoAnimation(multiplier);
        }

        // After the loops delayChain is one past the last step, for example 10, so the wait covers
        // the final slice's delay plus its animation.
        yield return new WaitForSeconds(animTime + delay * delayChain);

        _multipliersSet = true;
        if (OnComplete != null)
        {
            OnComplete();
        }

        if (_prizeCountSource != null)
        {
            AudioPlayer.instance.FadeAudioSource(_prizeCountSource, 0.1f, 0f, 0f, true, true, true);
            _prizeCountSource = null;
        }

        _multiplyPrizesCor = null;
    }

    public void SkipPrizeMultiplierTweens(double multiplier)
    {
        // This replaces the multiplier rather than compounding it, and recomputes every slice from
        // its base prize.
        _multiplier = multiplier;
        for (int i = 0, n = _slices.Count; i < n; i++)
        {
            _slices[i].SetValue(_prizeValues[i] * multiplier);
            _slices[i].KillTweens(true);
        }

        if (_multiplyPrizesCor != null)
        {
            // The stopped coroutine never reaches its own cleanup, which is why the counter sound
            // and _multipliersSet are handled here.
            StopCoroutine(_multiplyPrizesCor);
        }

        if (_prizeCountSource != null)
        {
            AudioPlayer.instance.FadeAudioSource(_prizeCountSource, 0f, 0f, 0f, true, true, true);
            _prizeCountSource = null;
        }

        _multipliersSet = true;
    }

    public void SkipToSpin(float multiplier)
    {
        // The flag is set first so any MultiplyPrizesCor started later exits without changing
        // values.
        _skippingToSpin = true;
        SkipPrizeMultiplierTweens(multiplier);
        ShowSpinButton();
    }

    bool _didForceStop;
    public void ForceStopOnClick()
    {
        // This ends the full-speed hold early. Detection of the target and the slow-down still run
        // as usual.
        _didForceStop = true;
    }
}
