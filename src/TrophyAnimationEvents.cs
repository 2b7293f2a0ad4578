/*
 * Forwards three argument-free calls to the assigned TrophyCardGrantWindow; _window must be set
 * before any is invoked.
 */
using UnityEngine;
using DG.Tweening;

public class TrophyAnimationEvents : MonoBehaviour
{
    public TrophyCardGrantWindow _window;

    public void ShowTrophyAnimations()
    {
        _window.ShowTrophyAnimations();
    }

    public void ShowCountUp()
    {
        _window.DoPrizeAmountCountUp();
    }

    public void AnimationFinished()
    {
        _window.TrophyAnimationOver();
    }
}
