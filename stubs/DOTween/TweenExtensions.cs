// Stand-in for DOTween's TweenExtensions (DOTween is not part of this project).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>complete sends the tween to its end (with its OnComplete) before killing it.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.DoKill(complete);
            }
        }

        /// <summary>Sends the tween to its end; withCallbacks also fires a sequence's inner callbacks.</summary>
        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (t != null)
            {
                t.DoComplete(withCallbacks);
            }
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying;
        }

        /// <summary>The length without the delay; with loops, infinite loops give Infinity.</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null)
            {
                return 0f;
            }
            if (!includeLoops)
            {
                return t.duration;
            }
            return t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops;
        }

        /// <summary>A yield instruction that waits until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTweenCompletion(t);
        }

        sealed class WaitForTweenCompletion : CustomYieldInstruction
        {
            readonly Tween _tween;

            internal WaitForTweenCompletion(Tween tween)
            {
                _tween = tween;
            }

            public override bool keepWaiting
            {
                get { return _tween != null && _tween.active && !_tween.isComplete; }
            }
        }
    }
}
