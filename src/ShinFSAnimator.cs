/*
 * Plays the free-spins intro with one of two panels: a normal panel whose masks slide open in Out,
 * and a retrigger panel whose object flies to the spin button. In chooses the retrigger panel when
 * more free spins were won and that panel has a root, Idle waits for the panel's idle time, and
 * Out updates the free-spins UI, runs the panel's outro and flags it for reset before the next In.
 * OnSkip sets _skipped while _animating, which cuts the frame-by-frame waits short. Awake records
 * the mask and object positions that the resets restore.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ShinFSAnimator : BigWinAnimator
{
    /// <summary>
    /// Settings for the normal panel; the delays, mask duration and idle time are in seconds.
    /// </summary>
    [System.Serializable]
    public class Normal
    {
        public GameObject _root;
        public RectTransform _leftMask;
        public RectTransform _rightMask;
        public GameObject _outroObject;
        public float _maskDelay;
        public float _maskDuration;
        public float _endDelay;
        public float _idleTime = 2f;
    }

    /// <summary>
    /// _spinButtonYOffset is added to the spin button's world y to give the end point of the
    /// flight.
    /// </summary>
    [System.Serializable]
    public class Retrigger
    {
        public GameObject _root;
        public Transform _animatedObject;
        public float _idleTime;
        public float _inTime = 1f;
        public float _outDelay = 1f;
        public float _spinButtonYOffset;
    }

    [SerializeField] private Retrigger _retriggerPanel;
    [SerializeField] private Normal _normalPanel;
    [SerializeField] private GameObject _tapToContinueText;
    [SerializeField] private bool _fadeLastWin;
    [SerializeField] private bool _showFSUI;
    [SerializeField] private bool _hideFSUI;

    private Vector2 _leftMaskPos;
    private Vector2 _rightMaskPos;
    private Vector3 _retriggerPos;
    private Vector3 _retriggerScale;
    private bool _skipped;
    private bool _animating;
    private bool _retrigger;

    /// <summary>
    /// Set at the end of each panel's outro and consumed by the next In, which restores that panel
    /// before showing it.
    /// </summary>
    private bool _normalNeedsReset;
    private bool _retriggerNeedsReset;

    /// <summary>
    /// Both mask transforms must be assigned here; the retrigger object is optional.
    /// </summary>
    void Awake()
    {
        _leftMaskPos = _normalPanel._leftMask.anchoredPosition;
        _rightMaskPos = _normalPanel._rightMask.anchoredPosition;

        if (_retriggerPanel._animatedObject != null)
        {
            _retriggerPos = _retriggerPanel._animatedObject.localPosition;
            _retriggerScale = _retriggerPanel._animatedObject.localScale;
        }
    }

    void NormalReset()
    {
        _normalPanel._leftMask.anchoredPosition = _leftMaskPos;
        _normalPanel._rightMask.anchoredPosition = _rightMaskPos;
        _normalPanel._outroObject.SetActive(false);
        _normalNeedsReset = false;
    }

    void RetriggerReset()
    {
        _retriggerPanel._animatedObject.localScale = _retriggerScale;
        _retriggerPanel._animatedObject.localPosition = _retriggerPos;
        _retriggerPanel._root.SetActive(false);
        _retriggerNeedsReset = false;
    }

    public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT) {
        _animating = true;

        if (_fadeLastWin && CreditBalance.instanceLastWin._textBox != null) {
            CreditBalance.instanceLastWin._textBox.FadeColor(0F, 0F, false);
        }

        // The retrigger panel needs a root to show; without one the normal panel plays instead.
        if (SlotMachine.instance.WonMoreFreeSpins() && _retriggerPanel._root != null) {
            _retrigger = true;
        }

        if (_retrigger) {
            if (_retriggerNeedsReset) {
                RetriggerReset();
            }

            _retriggerPanel._root.SetActive(true);
            _normalPanel._root.SetActive(false);
        } else {
            if (_normalNeedsReset) {
                NormalReset();
            }

            if (_retriggerPanel._root != null) {
                _retriggerPanel._root.SetActive(false);
            }

            _normalPanel._root.SetActive(true);

            // Flattens bigWinT's y scale to 0 for up to a second, or until a skip, then restores
            // the recorded scale.
            Vector3 scale = bigWinT.localScale;
            bigWinT.localScale = new Vector3(scale.x, 0F, scale.z);

            float waitTime = Time.time;
            while (Time.time - waitTime < 1F && !_skipped) {
                yield return null;
            }

            bigWinT.localScale = scale;

            CustomBackgroundChanger background = SlotMachine.instance.GetMechanicsView<CustomBackgroundChanger>();
            // The free-spins background is switched on only when the inherited _animateScore is
            // false.
            bool freeSpinsOn = !_animateScore;
            background.ToggleFreeSpinsBackground(freeSpinsOn);

            waitTime = Time.time;
            // A further wait of up to 1.8 seconds; In returns only after it.
            while (Time.time - waitTime < 1.8F && !_skipped) {
                yield return null;
            }
        }
    }

    public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked) {
        // With the default of 2 seconds the normal panel idles for 2 seconds unless skipped; the
        // retrigger panel's default is 0.
        float idleTime = _retrigger ? _retriggerPanel._idleTime : _normalPanel._idleTime;

        float waitTime = Time.time;
        while (Time.time - waitTime < idleTime && !_skipped) {
            yield return null;
        }
    }

    public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime) {
        if (_showFSUI) {
            SlotMachine.instance._uiManagerSlotMachine.ToggleFreeSpinsTexts(true);
            SlotMachine.instance._uiManagerSlotMachine.SetSpinButtonText(SlotMachine.instance._model._numFreeSpins);
        }

        if (_hideFSUI) {
            SlotMachine.instance._uiManagerSlotMachine.SetFreeSpinUiEnabled(false, true);
        }

        float waitTime = 0F;

        if (_retrigger) {
            Transform t = _retriggerPanel._animatedObject;
            Vector3 start = t.position;
            Vector3 end = SlotMachine.instance._uiManagerSlotMachine._spinButton.transform.position;
            end.z = start.z;
            end.y += _retriggerPanel._spinButtonYOffset;
            // The flight arcs through a point 200 units above the halfway point, at the object's
            // own z; with start y 0 and end y 400, the mid y is 400.
            Vector3 mid = (end + t.position) / 2 + new Vector3(0, 200F, 0);
            mid.z = start.z;
            Vector3[] path = new Vector3[2] { mid, end };

            // Scale and path tweens share _outDelay, so the object shrinks to 0.2 over 0.4 seconds
            // while travelling for 0.5; Out waits only for the path.
            t.DOScale(0.2f, 0.4f).SetEase(Ease.InBack).SetDelay(_retriggerPanel._outDelay);
            var tween = t.DOPath(path, 0.5f, PathType.CatmullRom, PathMode.Full3D)
                    .SetEase(Ease.OutQuad)
                    .SetDelay(_retriggerPanel._outDelay);
            _retriggerNeedsReset = true;
            yield return tween.WaitForCompletion();
            // A skip during the retrigger overlay must not end the next overlay's waits at once.
            _skipped = false;
        } else {
            waitTime = Time.time;
            while (Time.time - waitTime < 1F && !_skipped) {
                yield return null;
            }

            _normalPanel._outroObject.SetActive(true);

            yield return new WaitForSeconds(_normalPanel._maskDelay);

            // The two masks slide to mirror-image anchored positions over _maskDuration.
            _normalPanel._leftMask.DOAnchorPos(new Vector2(-306, -601), _normalPanel._maskDuration);
            _normalPanel._rightMask.DOAnchorPos(new Vector2(306, 601), _normalPanel._maskDuration);
            yield return new WaitForSeconds(_normalPanel._endDelay);

            _animating = false;
            _normalNeedsReset = true;
        }
        
        if (_fadeLastWin && CreditBalance.instanceLastWin._textBox != null) {
            CreditBalance.instanceLastWin._textBox.FadeColor(1F, 0.3F, false);
        }

        // Normal panel only: clears any earlier skip, then waits up to one more second, which a
        // new skip can shorten.
        if (!_retrigger) {
            _skipped = false;
            waitTime = Time.time;
            while (Time.time - waitTime < 1 && !_skipped) {
                yield return null;
            }
        }

        FCUtils.SafeSetStatus(_tapToContinueText, false);

        _retrigger = false;
    }
    
    /// <summary>
    /// Skips are ignored until In has set _animating.
    /// </summary>
    public override void OnSkip() {
        if (_animating) {
            _skipped = true;
        }
    }

    /// <summary>
    /// Shows the tap prompt once the count-up ends; Out hides it again.
    /// </summary>
    public override void OnCountUpFinished() {
        FCUtils.SafeSetStatus(_tapToContinueText, true);
    }
}
