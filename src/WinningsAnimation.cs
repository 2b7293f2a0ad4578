/*
 * Just before credits are assigned, shows the current spin's total payout as floating text. The
 * text fades in over 0.3 seconds, rises by _moveDelta over 1.5 seconds and fades out after a
 * 2-second delay. Show can also be called directly with a prefix and suffix.
 */
using DG.Tweening;
using UnityEngine;

public class WinningsAnimation : MonoBehaviour
{
    [SerializeField] private TextBoxProxy _text;
    [SerializeField] private Transform _startPos;
    [SerializeField] private Transform _startPosTablet;
    [SerializeField] private Vector3 _startOffset;
    [SerializeField] private Vector3 _moveDelta = new Vector3(0f, 100f, 0f);

    private SlotMachine _slotMachine;

    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _slotMachine.OnBeforeCreditsAssign += OnBeforeCreditsAssign;
    }

    private void OnDestroy()
    {
        _slotMachine.OnBeforeCreditsAssign -= OnBeforeCreditsAssign;
    }

    public void ShowCurrentPayout()
    {
        double payout = _slotMachine._model._currentSpinResultSummary._totalPayout;

        // Zero or negative payouts show nothing.
        if (payout > 0)
        {
            Show(payout);
        }
    }

    public void Show(double winnings, string prefix = "", string suffix = "")
    {
        // The fraction is truncated, and N0 adds group separators for the current culture; for
        // example, 1234.9 becomes "1,234" under en-US.
        _text.text = prefix + System.Math.Truncate(winnings).ToString("N0") + suffix;

        // The offset applies only to the tablet start position, because the conditional binds
        // before the addition.
        Vector3 startPos = Brain._widescreen ? _startPos.position : _startPosTablet.position + _startOffset;

        // Only an aspect ratio of about 1.6 shifts the start 20 units to the right.
        if (Mathf.Approximately(Brain._aspectRatio, 1.6f))
            startPos = startPos + new Vector3(20, 0, 0);

        Vector3 movePos = startPos + _moveDelta;

        _text.transform.position = startPos;
        _text.transform.DOMove(movePos, 1.5f);

        DOTween.ToAlpha(() => _text.color, (Color c) => _text.color = c, 1f, 0.3f);
        // The fade-out starts two seconds after this call, so the text is fully visible for about
        // 1.7 seconds after the fade-in.
        DOTween.ToAlpha(() => _text.color, (Color c) => _text.color = c, 0f, 0.3f).SetDelay(2f);
    }


    private void OnBeforeCreditsAssign()
    {
        ShowCurrentPayout();
    }
}
