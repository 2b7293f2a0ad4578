/*
 * On Awake, moves the object's local position part of the way toward _lerpTarget, by the
 * screen-aspect fraction that AspectRatioScaler.GetLerpRatio returns for the built aspect.
 */
using UnityEngine;

public class AspectRatioPositioner : MonoBehaviour
{
    [Tooltip("this is the most you want the object to scale, not actually the Math.Max(). probably something like .8")]
    public Vector3 _lerpTarget;

    [Tooltip("if the component was built for widescreen, tick this")]
    public bool _builtForWidescreen = true;

    public void Awake()
    {
        float ratio = AspectRatioScaler.GetLerpRatio(_builtForWidescreen);
        transform.localPosition = Vector3.Lerp(transform.localPosition, _lerpTarget, ratio);
    }
}
