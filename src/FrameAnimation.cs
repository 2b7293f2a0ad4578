using UnityEngine;

/// <summary>
/// The animated frame drawn around a winning symbol: restarted, it shows and plays from its start;
/// stopped, it hides.
/// </summary>
public class FrameAnimation : MonoBehaviour
{
    public void Restart()
    {
        gameObject.SetActive(true);
        FCUtils.RewindSkeletonAnimations(gameObject);
    }

    public void Stop()
    {
        gameObject.SetActive(false);
    }
}
