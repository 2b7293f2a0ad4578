using System.Collections;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// The title of a big win banner ("BIG WIN", "MEGA WIN", ...): a Spine animation that comes in with
/// the banner and plays its hide animation as it goes.
/// </summary>
public class BigWinTextTitle : MonoBehaviour
{
    [SerializeField] private SkeletonAnimation _animation;

    public string _hideAnimName = "out";

    public SkeletonAnimation GetSpineAnimation()
    {
        return _animation;
    }

    /// <summary>
    /// Shows the title playing the animation once.
    /// </summary>
    public void Show(string animName)
    {
        StopAllCoroutines();
        gameObject.SetActive(true);
        _animation.state.SetAnimation(0, animName, false);
    }

    /// <summary>
    /// Plays the hide animation and turns the title off after time seconds; a negative time waits
    /// for the hide animation to end.
    /// </summary>
    public void Hide(float time = -1f)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        Spine.TrackEntry entry = _animation.state.SetAnimation(0, _hideAnimName, false);
        StartCoroutine(HideCor(time < 0f ? entry.animation.Duration : time));
    }

    IEnumerator HideCor(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(false);
    }
}
