// Stand-in for DOTween's TweenSettingsExtensions (DOTween is not part of this project).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.easeType = ease;
                // This stub always resets the overshoot to the fixed EaseCurves.DefaultOvershoot,
                // while DOTween resets it to its global default ease overshoot setting, which can
                // be changed.
                t.easeOvershoot = EaseCurves.DefaultOvershoot;
            }
            return t;
        }

        /// <summary>overshoot sets how far the Back eases go past their ends.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t != null)
            {
                t.easeType = ease;
                t.easeOvershoot = overshoot;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.sequenceParent == null && !t.delayComplete)
            {
                t.delay = delay < 0f ? 0f : delay;
            }
            return t;
        }

        /// <summary>loops -1 plays for ever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.sequenceParent == null)
            {
                t.loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.sequenceParent == null)
            {
                t.loops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null)
            {
                t.id = id;
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onStart = action;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onKill = action;
            }
            return t;
        }

        /// <summary>Plays from the given end value to the current one; the target jumps there at once.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            if (t != null)
            {
                t.ApplyFrom();
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null)
            {
                s.DoInsert(s.duration, t);
            }
            return s;
        }

        /// <summary>Starts the tween together with the one added last.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null)
            {
                s.DoInsert(s.LastInsertPosition, t);
            }
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null)
            {
                s.DoInsert(atPosition, t);
            }
            return s;
        }

        /// <summary>Adds a callback at the current end of the sequence.</summary>
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null)
            {
                s.DoInsertCallback(s.duration, callback);
            }
            return s;
        }

        /// <summary>Adds an empty stretch of time at the end of the sequence.</summary>
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && interval > 0f)
            {
                s.duration += interval;
            }
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (s != null)
            {
                s.DoInsertCallback(atPosition, callback);
            }
            return s;
        }
    }
}
