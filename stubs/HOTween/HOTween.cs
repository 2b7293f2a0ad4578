// Stand-in for HOTween's HOTween static class and its engine (HOTween is not part of this project).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>
    /// Creates and runs HOTween tweens. They are advanced every frame by a hidden component on a
    /// "HOTween" GameObject (kept across scene loads); unless Init asked for a permanent instance,
    /// that GameObject is destroyed when no tween is left and made again for the next one.
    /// </summary>
    public static class HOTween
    {
        public static EaseType defEaseType = EaseType.EaseOutExpo;
        /// <summary>
        /// This stub stores defUpdateType but never reads it: every tween advances in Update with
        /// Time.deltaTime, whereas HOTween can also run tweens in LateUpdate, FixedUpdate or a
        /// time-scale-independent update.
        /// </summary>
        public static UpdateType defUpdateType = UpdateType.Update;

        static readonly List<Tweener> _tweens = new List<Tweener>();
        static HOTweenComponent _component;
        static bool _initialized;
        static bool _permanentInstance;
        static bool _renameInstanceToCountTweens = true;
        static bool _allowOverwriteManagerLogs;
        static bool _overwriteManagerEnabled;
        static bool _overwriteLogWarnings;

        public static void Init(bool p_permanentInstance, bool p_renameInstanceToCountTweens, bool p_allowOverwriteManagerLogs)
        {
            if (_initialized)
            {
                return;
            }
            _initialized = true;
            _permanentInstance = p_permanentInstance;
            _renameInstanceToCountTweens = p_renameInstanceToCountTweens;
            _allowOverwriteManagerLogs = p_allowOverwriteManagerLogs;
            if (_permanentInstance)
            {
                EnsureComponent();
            }
        }

        /// <summary>
        /// From now on a tween that starts takes over the properties other tweens move on the same
        /// target; a tween left with no property is killed.
        /// </summary>
        public static void EnableOverwriteManager(bool logWarnings)
        {
            _overwriteManagerEnabled = true;
            _overwriteLogWarnings = logWarnings;
        }

        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            Tweener tweener = new Tweener(p_target, p_duration, p_parms, false, defEaseType);
            Add(tweener);
            return tweener;
        }

        /// <summary>The target jumps to the given values now and tweens back to the values it had.</summary>
        public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
        {
            Tweener tweener = new Tweener(p_target, p_duration, p_parms, true, defEaseType);
            Add(tweener);
            StartTween(tweener);
            return tweener;
        }

        static void Add(Tweener tweener)
        {
            if (!_initialized)
            {
                Init(false, true, false);
            }
            EnsureComponent();
            _tweens.Add(tweener);
            RenameInstance();
        }

        static void EnsureComponent()
        {
            if (_component != null)
            {
                return;
            }
            GameObject go = new GameObject("HOTween");
            _component = go.AddComponent<HOTweenComponent>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }

        static void StartTween(Tweener tweener)
        {
            try
            {
                tweener.Startup();
            }
            catch (Exception e)
            {
                Debug.LogWarning("HOTween: a tween could not start and was killed: " + e);
                tweener.destroyed = true;
                return;
            }
            if (_overwriteManagerEnabled)
            {
                Overwrite(tweener);
            }
        }

        static void Overwrite(Tweener newTweener)
        {
            foreach (Tweener other in _tweens)
            {
                if (other == newTweener || other.destroyed || !ReferenceEquals(other.target, newTweener.target))
                {
                    continue;
                }
                foreach (TweenedProperty property in newTweener.properties)
                {
                    int removed = other.properties.RemoveAll(p => p.name == property.name);
                    if (removed > 0 && _overwriteLogWarnings && _allowOverwriteManagerLogs)
                    {
                        Debug.LogWarning("HOTween: OverwriteManager - \"" + property.name + "\" of " + other.target + " taken over by a newer tween.");
                    }
                }
                if (other.properties.Count == 0)
                {
                    other.destroyed = true;
                }
            }
        }

        internal static void Update(float deltaTime)
        {
            Tweener[] tweens = _tweens.ToArray();
            foreach (Tweener tweener in tweens)
            {
                if (tweener.destroyed)
                {
                    continue;
                }
                if (tweener.IsTargetDestroyed())
                {
                    tweener.destroyed = true;
                    continue;
                }
                if (!tweener.started)
                {
                    StartTween(tweener);
                    if (tweener.destroyed)
                    {
                        continue;
                    }
                }
                try
                {
                    tweener.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("HOTween: a tween could not set its value and was killed: " + e);
                    tweener.destroyed = true;
                }
            }
            _tweens.RemoveAll(t => t.destroyed);
            RenameInstance();

            if (_tweens.Count == 0 && !_permanentInstance && _component != null)
            {
                UnityEngine.Object.Destroy(_component.gameObject);
                _component = null;
            }
        }

        static void RenameInstance()
        {
            if (_renameInstanceToCountTweens && _component != null)
            {
                _component.gameObject.name = "HOTween : " + _tweens.Count;
            }
        }

        internal static void OnComponentDestroyed(HOTweenComponent component)
        {
            if (!ReferenceEquals(_component, component))
            {
                return;
            }
            _component = null;
            foreach (Tweener tweener in _tweens)
            {
                tweener.destroyed = true;
            }
            _tweens.Clear();
        }
    }

    /// <summary>The hidden component that advances HOTween's tweens every frame.</summary>
    internal sealed class HOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            HOTween.Update(Time.deltaTime);
        }

        void OnDestroy()
        {
            HOTween.OnComponentDestroyed(this);
        }
    }
}
