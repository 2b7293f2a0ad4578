// Stand-in for DOTween's TweenerCore: the value-moving tween behind every Tweener (DOTween is not part of this project).
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>
    /// Moves a value of type T through a getter and a setter. The start value is read when the
    /// tween first plays (or at From); the end value may be worked out from the start value
    /// (alpha-only, single-axis, shortest rotation, path and punch tweens do that).
    /// </summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> _getter;
        readonly DOSetter<T> _setter;
        readonly TweenValueOps<T> _ops;
        readonly T _endValue;

        /// <summary>Works out the end value from the value read at startup; null keeps _endValue.</summary>
        internal Func<T, T> resolveEnd;

        /// <summary>Custom value at (start, change, eased fraction); null is start + change * fraction.</summary>
        internal Func<T, T, float, T> evaluate;

        internal T startValue;
        internal T changeValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, TweenValueOps<T> ops)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _ops = ops;
            this.duration = duration < 0f ? 0f : duration;
        }

        internal override void Startup()
        {
            startupDone = true;
            T current = _getter();
            T end = resolveEnd != null ? resolveEnd(current) : _endValue;
            if (isFrom)
            {
                startValue = end;
                changeValue = _ops.Sub(current, end);
            }
            else
            {
                startValue = current;
                changeValue = _ops.Sub(end, current);
            }
        }

        internal override void ApplyFrom()
        {
            if (startupDone || sequenceParent != null)
            {
                return;
            }
            isFrom = true;
            Startup();
            _setter(startValue);
        }

        internal override void ApplyEased(float easedFraction, int loopIndex, bool fireNestedCallbacks)
        {
            T start = startValue;
            if (loopType == LoopType.Incremental && loopIndex > 0)
            {
                start = _ops.Add(start, _ops.Scale(changeValue, loopIndex));
            }
            T value = evaluate != null
                ? evaluate(start, changeValue, easedFraction)
                : _ops.Add(start, _ops.Scale(changeValue, easedFraction));
            _setter(value);
        }
    }
}
