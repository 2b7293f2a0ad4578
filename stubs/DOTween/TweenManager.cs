// Stand-in for DOTween's tween manager and its DOTweenComponent (DOTween is not part of this project).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Keeps the running tweens. The first tween creates the "[DOTween]" GameObject (kept across
    /// scene loads) whose component advances every tween each frame; destroying that component
    /// clears the list.
    /// </summary>
    internal static class TweenManager
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static DOTweenComponent _component;

        internal static void Add(Tween tween)
        {
            EnsureComponent();
            _tweens.Add(tween);
        }

        static void EnsureComponent()
        {
            if (_component != null)
            {
                return;
            }
            GameObject go = new GameObject("[DOTween]");
            _component = go.AddComponent<DOTweenComponent>();
            Object.DontDestroyOnLoad(go);
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            Tween[] tweens = _tweens.ToArray();
            foreach (Tween tween in tweens)
            {
                if (!tween.active || tween.sequenceParent != null)
                {
                    continue;
                }
                tween.DoUpdate(tween.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
            }
            _tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }

        /// <summary>The running top-level tweens whose id or target is the given object.</summary>
        internal static List<Tween> FindByTargetOrId(object targetOrId)
        {
            List<Tween> found = new List<Tween>();
            if (targetOrId == null)
            {
                return found;
            }
            foreach (Tween tween in _tweens)
            {
                if (!tween.active || tween.sequenceParent != null)
                {
                    continue;
                }
                if ((tween.id != null && tween.id.Equals(targetOrId)) || ReferenceEquals(tween.target, targetOrId))
                {
                    found.Add(tween);
                }
            }
            return found;
        }

        internal static void OnComponentDestroyed(DOTweenComponent component)
        {
            if (!ReferenceEquals(_component, component))
            {
                return;
            }
            _component = null;
            Tween[] tweens = _tweens.ToArray();
            _tweens.Clear();
            foreach (Tween tween in tweens)
            {
                tween.Discard();
            }
        }
    }

    /// <summary>The hidden component on "[DOTween]" that advances the tweens every frame.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }

        void OnDestroy()
        {
            TweenManager.OnComponentDestroyed(this);
        }
    }
}
