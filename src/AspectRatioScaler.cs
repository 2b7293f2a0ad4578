using System;
using UnityEngine;

public class AspectRatioScaler : MonoBehaviour
{
    public const float WIDE_AR = 1.7778f;
    public const float TABLET_AR = 1.3333f;

    [Tooltip("this is the most you want the object to scale, not actually the Math.Max(). probably something like .8")]
    public float _maxScale;

    [Tooltip("if the component was built for widescreen, tick this")]
    public bool _builtForWidescreen = true;

    [Tooltip("if you want it to scale the Y, keep this ticked")]
    public bool _scaleY = true;

    /// <summary>
    /// Returns how far the screen aspect is from the built aspect toward the other reference,
    /// measured as a fraction of the widescreen-to-tablet gap. For example, a 1.5 screen built for
    /// widescreen gives 0.2778 / 0.4445, about 0.625. Screens past the other reference give values
    /// above 1, so the Lerp callers clamp the result to their target; screens past the built one
    /// (wider than widescreen, or narrower than tablet) give 0.
    /// </summary>
    public static float GetLerpRatio(bool builtForWidescreen)
    {
        float builtForAR = builtForWidescreen ? WIDE_AR : TABLET_AR;
        float curAR = (float)Screen.width / Screen.height;
        float currentOffBase = builtForWidescreen ? builtForAR - curAR : curAR - builtForAR;
        // Differences under 0.01 count as an exact match, which avoids tiny adjustments from
        // rounding; a screen past the built aspect keeps the built layout.
        if(currentOffBase < 0.01)
        {
            return 0;
        }
        // wide - tablet = .4445
        float basedOffBase = WIDE_AR - TABLET_AR;
        float ratio = currentOffBase / basedOffBase;
        return ratio;
    }

    public void Awake()
    {
        float ratio = GetLerpRatio(_builtForWidescreen);
        float scaleVal = Mathf.Lerp(transform.localScale.x, _maxScale, ratio);
        // When _scaleY is off, only x changes and y keeps its value from the prefab.
        transform.localScale = new Vector3(scaleVal, _scaleY ? scaleVal : transform.localScale.y, transform.localScale.z);
    }
}
