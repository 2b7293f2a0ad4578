/*
 * On Awake, resizes the object's RectTransform sizeDelta part of the way toward _lerpTarget, by
 * the aspect fraction from AspectRatioScaler.GetLerpRatio; objects without a RectTransform are
 * left unchanged.
 */
using System;
using UnityEngine;

public class AspectRatioSizeDeltaFitter : MonoBehaviour
{
    [Tooltip("this is the most you want the object to change size, not actually the Math.Max().")]
    public Vector2 _lerpTarget;

    [Tooltip("if the component was built for widescreen, tick this")]
    public bool _builtForWidescreen = true;

    public void Awake()
    {
        float ratio = AspectRatioScaler.GetLerpRatio(_builtForWidescreen);
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        if (rectTransform != null)
        {
            rectTransform.sizeDelta = Vector2.Lerp(rectTransform.sizeDelta, _lerpTarget, ratio);
        }
    }
}
