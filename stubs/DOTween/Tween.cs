// Stand-in for DOTween's Tween base class (DOTween is not part of this project).
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween or a sequence. It waits its delay, then plays its loops over the game loop's time
    /// (advanced by TweenManager every frame), calling OnStart once when it first plays,
    /// OnComplete when the last loop ends and OnKill when it is removed. A tween whose target is a
    /// destroyed UnityEngine.Object is killed.
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal float easeOvershoot = EaseCurves.DefaultOvershoot;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playedOnce;
        internal bool delayComplete;
        internal float elapsedDelay;
        /// <summary>Time played after the delay, all loops together.</summary>
        internal float elapsed;
        internal Sequence sequenceParent;

        /// <summary>Reads the start values (the first time the tween plays, or at From).</summary>
        internal abstract void Startup();

        /// <summary>Applies the eased fraction 0..1 of the loop with the given index.</summary>
        internal abstract void ApplyEased(float easedFraction, int loopIndex, bool fireNestedCallbacks);

        /// <summary>The played time of all loops; an infinite tween counts one loop.</summary>
        internal float FullDuration
        {
            get { return loops < 0 ? duration : duration * loops; }
        }

        internal bool IsTargetDestroyed()
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            return !ReferenceEquals(unityTarget, null) && unityTarget == null;
        }

        /// <summary>One frame of a top-level tween.</summary>
        internal void DoUpdate(float deltaTime)
        {
            if (!active || !isPlaying || isComplete)
            {
                return;
            }
            if (IsTargetDestroyed())
            {
                KillInternal();
                return;
            }

            if (!delayComplete)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return;
                }
                deltaTime = elapsedDelay - delay;
                delayComplete = true;
            }

            if (!SafeStartup())
            {
                return;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                Fire(onStart);
                if (!active || isComplete)
                {
                    return;
                }
            }

            float total = duration * loops;
            bool completes = loops >= 0 && elapsed + deltaTime >= total;
            elapsed = completes ? total : elapsed + deltaTime;
            if (!SafeApply(elapsed, true))
            {
                return;
            }
            if (completes)
            {
                FinishComplete();
            }
        }

        /// <summary>Sends the tween to its end (Complete). Nothing happens to infinite loops.</summary>
        internal void DoComplete(bool fireNestedCallbacks)
        {
            if (!active || isComplete || sequenceParent != null || loops < 0)
            {
                return;
            }
            delayComplete = true;
            if (!SafeStartup())
            {
                return;
            }
            elapsed = duration * loops;
            if (!SafeApply(elapsed, fireNestedCallbacks))
            {
                return;
            }
            FinishComplete();
        }

        void FinishComplete()
        {
            isComplete = true;
            isPlaying = false;
            Fire(onComplete);
            if (autoKill && active)
            {
                KillInternal();
            }
        }

        /// <summary>Kill as the game asks for it: nested tweens are run by their sequence only.</summary>
        internal void DoKill(bool complete)
        {
            if (!active || sequenceParent != null)
            {
                return;
            }
            if (complete)
            {
                DoComplete(false);
                if (!active)
                {
                    return;
                }
            }
            KillInternal();
        }

        internal void KillInternal()
        {
            if (!active)
            {
                return;
            }
            active = false;
            isPlaying = false;
            OnKilled();
            Fire(onKill);
        }

        /// <summary>Removes the tween without any callback (the tween list was cleared).</summary>
        internal void Discard()
        {
            active = false;
            isPlaying = false;
            OnKilled();
        }

        internal virtual void OnKilled()
        {
        }

        /// <summary>Moves a tween nested in a sequence to the given time of its own timeline.</summary>
        internal void GotoNested(float localTime, bool fireCallbacks)
        {
            if (!active)
            {
                return;
            }
            if (!startupDone)
            {
                Startup();
            }
            if (!playedOnce)
            {
                playedOnce = true;
                if (fireCallbacks)
                {
                    Fire(onStart);
                }
            }

            float full = FullDuration;
            if (localTime >= full)
            {
                if (isComplete)
                {
                    return;
                }
                elapsed = full;
                ApplyElapsed(full, fireCallbacks);
                isComplete = true;
                if (fireCallbacks)
                {
                    Fire(onComplete);
                }
            }
            else
            {
                isComplete = false;
                elapsed = localTime;
                ApplyElapsed(localTime, fireCallbacks);
            }
        }

        /// <summary>Applies the value at the given played time: loop, yoyo direction and ease.</summary>
        internal void ApplyElapsed(float time, bool fireNestedCallbacks)
        {
            int loopCount = loops < 0 ? int.MaxValue : Math.Max(1, loops);
            int loopIndex;
            float fraction;
            if (duration <= 0f)
            {
                loopIndex = loops < 0 ? 0 : loopCount - 1;
                fraction = 1f;
            }
            else
            {
                double loopPosition = Math.Floor(time / duration);
                if (loopPosition >= loopCount)
                {
                    loopIndex = loopCount - 1;
                    fraction = 1f;
                }
                else
                {
                    loopIndex = (int)loopPosition;
                    fraction = (time - loopIndex * duration) / duration;
                    if (fraction > 1f)
                    {
                        fraction = 1f;
                    }
                }
                // Landing exactly on the end of a loop shows that loop's end rather than the next start.
                if (fraction <= 0f && loopIndex > 0 && time > 0f)
                {
                    loopIndex--;
                    fraction = 1f;
                }
            }

            if (loopType == LoopType.Yoyo && (loopIndex & 1) == 1)
            {
                fraction = 1f - fraction;
            }
            float eased = EaseCurves.Evaluate(easeType, fraction, easeOvershoot);
            ApplyEased(eased, loopIndex, fireNestedCallbacks);
        }

        bool SafeStartup()
        {
            if (startupDone)
            {
                return true;
            }
            try
            {
                Startup();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween could not read its start value and was killed: " + e);
                KillInternal();
                return false;
            }
        }

        bool SafeApply(float time, bool fireNestedCallbacks)
        {
            try
            {
                ApplyElapsed(time, fireNestedCallbacks);
                return active;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween could not set its value and was killed: " + e);
                KillInternal();
                return false;
            }
        }

        /// <summary>Runs a callback; an exception inside it is logged, as DOTween's safe mode does.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e);
            }
        }
    }
}
