/*
 * Runs the Sonic free-spin award screen: Awake fills the won-spins text and decides whether this
 * is a retrigger, then ShowCor slides the two texts together, rumbles and enlarges them, and waits
 * for that sequence or an Advance call; for a first award it also waits for a second Advance while
 * the info panel shows. Finally the texts fly along an arc to the spin button, the button text is
 * set to the running total and the screen hides itself. _phase records Hidden, Mid, Wait and Out
 * through these steps.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class StaticFreeSpinStartScreenSonic : StaticFeatureStartScreen
{
	[Header("Linked GameObjects")]
	[SerializeField] private TextBoxProxy _freeSpinsWonText;
	[SerializeField] private Transform _freeSpinsText;
	[SerializeField] private Transform _textsParent;
	[SerializeField] private CanvasGroup _infoPanel;
    [SerializeField] private RectTransform _background;
    [SerializeField] private Transform _fx;

    [SerializeField] private float _offScreenRight;
    [SerializeField] private float _offScreenLeft;

    [Header("Movement/Time config")]
    [SerializeField] private float _startDelay = 0.5f;
    [SerializeField] private float _yOffsetForArc;
    [SerializeField] private float _spinButtonYOffset;
	[SerializeField] private Vector3 _maxTextScale;
	[SerializeField] private Vector3 _smallTextScale;
    [SerializeField] private Vector3 _rumbleStrength;
    [SerializeField] private int _rumbleVibrato;

    [SerializeField] private float _slowMoDuration;
    [SerializeField] private float _textsMeetTime;
    [SerializeField] private Ease _textsMeetEase;
    [SerializeField] private float _arcTime;
    [SerializeField] private Ease _arcMoveEase;
    [SerializeField] private float _rumbleTime; 

	private int _freeSpinsTotal;
    private bool _retrigger;

    enum Phase { Hidden, Mid, Wait, Out }
    private Phase _phase;

    private bool _advanceTrigger;
    private Sequence _animationSequence;

    private SlotMachine _sm;

	private void Awake()
	{
		_sm = SlotMachine.instance;
		SpinResultSummary result = _sm._model._currentSpinResultSummary;

		_freeSpinsTotal = _sm._model._numFreeSpins;

		_freeSpinsWonText.text = result._freeSpins.ToString();
        FCUtils.SafeSetStatus(_textsParent, false);
        _infoPanel.alpha = 0f;

        // A total larger than this award means spins were already running; for example a total of
        // 15 with 5 won shows "+5". A retrigger on the final free spin is treated the same way.
        if (_freeSpinsTotal != result._freeSpins || _sm._model._retriggerOnFinalFreeSpin)
        {
            _freeSpinsWonText.text = "+" + _freeSpinsWonText.text;
            _retrigger = true;
        }
	}

    public override void Show(bool autoDestroy = false)
    {
        base.Show(autoDestroy);

        gameObject.SetActive(true);
        _shown = true;

        StartCoroutine(ShowCor());
    }

    public IEnumerator ShowCor()
    {
        _phase = Phase.Hidden;

        yield return new WaitForSeconds(_startDelay);

        _phase = Phase.Mid;

        FCUtils.SafeSetStatus(_textsParent, true);
        FCUtils.SafeSetStatus(_fx, true);

        // Retriggers use a repositioned, resized background with the texts centred vertically, and
        // never fade in the info panel.
        if (_retrigger)
        {
            _background.anchoredPosition = new Vector2(0, 20);
            _background.sizeDelta = new Vector2(1500, 321);
            _textsParent.localPosition = _textsParent.localPosition.SetY(0);
        }
        else
        {
            _infoPanel.DOFade(1f, 0.6f);
        }
        
		bool keepWaiting = true;
        // Both text moves use From, so they start off-screen at _offScreenRight and _offScreenLeft
        // and arrive at their placed positions together; the rumble and the scale-up then follow
        // in order.
        _animationSequence = DOTween.Sequence()
            .Append(
                DOTween.Sequence()
                    .Append(_freeSpinsText.DOLocalMoveX(_offScreenRight, _textsMeetTime).From().SetEase(_textsMeetEase))
                    .Join(_freeSpinsWonText.transform.DOLocalMoveX(_offScreenLeft, _textsMeetTime).From().SetEase(_textsMeetEase))
            )
            .Append(_textsParent.DOPunchPosition(_rumbleStrength,_rumbleTime,_rumbleVibrato))
            .Append(_textsParent.transform.DOScale(_maxTextScale, _slowMoDuration))
            .OnComplete(() => keepWaiting = false);

        // Cleared right before each wait so a press made earlier does not skip the next step.
        _advanceTrigger = false;
		while (keepWaiting)
        {
            if (_advanceTrigger)
            {
                // Completing with callbacks on jumps every tween to its end state and still runs
                // OnComplete.
                _animationSequence.Complete(true);
                keepWaiting = false;
            }

            yield return null;
        }

        if (!_retrigger)
        {
            _phase = Phase.Wait;
            _infoPanel.alpha = 1;

            _advanceTrigger = false;
            while (!_advanceTrigger) { yield return null; }
        }
		
		_phase = Phase.Out;

		Vector3 arcTarget = _sm._uiManagerSlotMachine._spinButton.transform.position + new Vector3(0, _spinButtonYOffset, 0);
		// The control point is the midpoint between the texts and the target, raised by
		// _yOffsetForArc, which makes the Catmull-Rom path bow upward instead of running straight.
		Vector3 arcMid = (arcTarget + _textsParent.position) / 2 + new Vector3(0, _yOffsetForArc, 0);
		Vector3[] path = new Vector3[] { arcMid,arcTarget };

        _animationSequence = DOTween.Sequence()
            .Append(_textsParent.DOPath(path, _arcTime, PathType.CatmullRom, PathMode.Full3D)
                .SetEase(_arcMoveEase)
                .OnStart(() => {
                    if (_background != null)
                    {
                        _background.DOScaleY(0, 0.1f).SetEase(Ease.InBack);
                    }
                    if (!_retrigger && _infoPanel != null)
                    {
                        _infoPanel.DOFade(0, 0.1f);
                    }
                })
            )
            .Join(_textsParent.transform.DOScale(_smallTextScale, _arcTime));

        // Duration(true) includes loops, so the coroutine resumes only once the arc and the shrink
        // have fully played.
        yield return new WaitForSeconds(_animationSequence.Duration(true));

        _sm._uiManagerSlotMachine.SetSpinButtonText(_freeSpinsTotal);

		Hide();
        _phase = Phase.Hidden;
    }

    public override void Hide()
    {
        base.Hide();
        
        FCUtils.SafeSetStatus(gameObject, false);

        _shown = false;
    }

    public void Advance()
    {
        _advanceTrigger = true;
    }
}
