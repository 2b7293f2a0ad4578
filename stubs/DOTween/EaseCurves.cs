// Stand-in for DOTween's easing math (DOTween is not part of this project).
using System;

namespace DG.Tweening
{
    /// <summary>The standard easing formulas: a time fraction 0..1 in, an eased fraction out.</summary>
    internal static class EaseCurves
    {
        internal const float DefaultOvershoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                {
                    float u = t - 1f;
                    return u * u * u + 1f;
                }
                case Ease.InOutCubic:
                {
                    float u = t * 2f;
                    if (u < 1f)
                    {
                        return 0.5f * u * u * u;
                    }
                    u -= 2f;
                    return 0.5f * (u * u * u + 2f);
                }
                case Ease.InQuint:
                    return t * t * t * t * t;
                case Ease.InCirc:
                    return -((float)Math.Sqrt(1f - t * t) - 1f);
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2f, -10f * t);
                case Ease.InBack:
                    return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return u * u * ((overshoot + 1f) * u + overshoot) + 1f;
                }
                // Any ease not listed above plays as Linear in this stub, while DOTween computes
                // its own curve for each of its other Ease values.
                default:
                    return t;
            }
        }
    }
}
