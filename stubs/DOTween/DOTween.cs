// Stand-in for DOTween's DOTween static class (DOTween is not part of this project).
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Creates tweens and sequences, registering each with TweenManager so its per-frame component
    /// advances them, and finds the running top-level tweens by id or target to kill or complete
    /// them, returning how many were acted on; Kill skips inactive tweens, and Complete also skips
    /// finished and infinitely looping ones.
    /// </summary>
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Create(getter, setter, endValue, duration, TweenValueOps.Float, null);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Create(getter, setter, endValue, duration, TweenValueOps.Vector2, null);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Create(getter, setter, endValue, duration, TweenValueOps.Vector3, null);
        }

        /// <summary>Tweens only the alpha of a colour; the other channels keep what the getter gives.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            TweenerCore<Color> tweener = Create(getter, setter, default(Color), duration, TweenValueOps.Color, null);
            tweener.resolveEnd = current => new Color(current.r, current.g, current.b, endValue);
            return tweener;
        }

        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            TweenManager.Add(sequence);
            return sequence;
        }

        /// <summary>Kills the running tweens with this id or target; complete sends them to their end first.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> tweens = TweenManager.FindByTargetOrId(targetOrId);
            int killed = 0;
            foreach (Tween tween in tweens)
            {
                if (!tween.active)
                {
                    continue;
                }
                tween.DoKill(complete);
                killed++;
            }
            return killed;
        }

        /// <summary>Sends the running tweens with this id or target to their end.</summary>
        public static int Complete(object targetOrId)
        {
            List<Tween> tweens = TweenManager.FindByTargetOrId(targetOrId);
            int completed = 0;
            foreach (Tween tween in tweens)
            {
                if (!tween.active || tween.isComplete || tween.loops < 0)
                {
                    continue;
                }
                tween.DoComplete(false);
                completed++;
            }
            return completed;
        }

        internal static TweenerCore<T> Create<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, TweenValueOps<T> ops, object target)
        {
            TweenerCore<T> tweener = new TweenerCore<T>(getter, setter, endValue, duration, ops);
            tweener.target = target;
            TweenManager.Add(tweener);
            return tweener;
        }
    }
}
