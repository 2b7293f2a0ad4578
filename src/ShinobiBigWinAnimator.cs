/*
 * Gives a big win a short, fixed-time show. In restores the animated object's size, hides the
 * outro object and the last-win text, and waits 0.8 seconds; Idle waits 0.5. Out shows the outro,
 * shrinks the animated object to zero, and after 0.7 seconds fades the last-win text back.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

public class ShinobiBigWinAnimator : BigWinAnimator
{

    [SerializeField]private GameObject _outroObject;
    [SerializeField]private Transform _animatedT;
    private Vector3 _animatedScale;

    void Awake()
    {
        _animatedScale = _animatedT.localScale;
    }

    public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT)
    {
        // Out shrank it; each win shows it at its size again.
        _animatedT.localScale = _animatedScale;
        FCUtils.SafeSetStatus(_outroObject, false);
        if (CreditBalance.instanceLastWin._textBox != null)
        {
            CreditBalance.instanceLastWin._textBox.FadeColor(0F, 0F, false);
        }
        yield return new WaitForSeconds(0.8f);
    }
    public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked)
    {
        yield return new WaitForSeconds(0.5f);
    }
    public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime)
    {
        FCUtils.SafeSetStatus(_outroObject, true);
        // The 0.3 second shrink finishes well inside Out's 0.7 second wait.
        _animatedT.DOScale(0f, 0.3f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.7f);
        if (CreditBalance.instanceLastWin._textBox != null)
        {
            CreditBalance.instanceLastWin._textBox.FadeColor(1F, 0.3F, false);
        }        
    }
}
