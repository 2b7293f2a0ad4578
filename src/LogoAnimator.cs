/*
 * Switches and fades the logo's Spine skeleton. PlayStatic ignores its parameters and shows only
 * the static object. PlayAnimIn and PlayAnimOut tween the static skeleton's alpha up to 1 or down
 * to 0 over half a second. When the fade-out completes, it hides _animOut and starts the loading
 * screen's background fade.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;
using Spine;

public class LogoAnimator : MonoBehaviour
{
    public GameObject _staticAnim;
    public GameObject _animIn;
    public GameObject _animOut;

    public void PlayStatic(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        _animIn.gameObject.SetActive(false);
        _animOut.gameObject.SetActive(false);
        _staticAnim.gameObject.SetActive(true);
    }

    public void PlayAnimIn()
    {
        Skeleton fireAnimation = _staticAnim.GetComponentInChildren<SkeletonAnimation>().skeleton;

        // Starts from fully transparent so the fade-in is visible.
        fireAnimation.A = 0.0f;
        DOTween.To(() => { return fireAnimation.A;}, x => fireAnimation.A = x, 1.0f, 0.5f);
    }

    public void PlayAnimOut()
    {
        Skeleton fireAnimation = _staticAnim.GetComponentInChildren<SkeletonAnimation>().skeleton;

        DOTween.To(() => { return fireAnimation.A; }, x => fireAnimation.A = x, 0.0f, 0.5f)
            .OnComplete(() =>
            {
                _animOut.gameObject.SetActive(false);
                // Requires the loading controller's instance to still exist when the tween
                // finishes.
                LoadingBackgroundController._instance.FadeBackground();
            });
    }
}
