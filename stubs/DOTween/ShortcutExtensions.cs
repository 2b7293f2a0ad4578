// Stand-in for DOTween's shortcut extension methods on Unity types (DOTween is not part of this project).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// The DOxxx shortcuts: each makes a tween whose target is the component or material it is
    /// called on, so DOTween.Kill(target) finds it and it dies with its target.
    /// </summary>
    public static class ShortcutExtensions
    {
        // ---- Transform: position ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Create(() => target.position, v => target.position = v, endValue, duration, TweenValueOps.Vector3, target);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Create(() => target.position.x, v =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(v, p.y, p.z);
            }, endValue, duration, TweenValueOps.Float, target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Create(() => target.position.y, v =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(p.x, v, p.z);
            }, endValue, duration, TweenValueOps.Float, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Create(() => target.localPosition, v => target.localPosition = v, endValue, duration, TweenValueOps.Vector3, target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Create(() => target.localPosition.x, v =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(v, p.y, p.z);
            }, endValue, duration, TweenValueOps.Float, target);
        }

        /// <summary>
        /// Moves the local position by byValue, adding only its own change each frame so that it
        /// blends with other tweens moving the same transform.
        /// </summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            Vector3 applied = new Vector3(0f, 0f, 0f);
            return DOTween.Create(() => applied, v =>
            {
                Vector3 p = target.localPosition;
                Vector3 moved = new Vector3(p.x + v.x - applied.x, p.y + v.y - applied.y, p.z + v.z - applied.z);
                if (snapping)
                {
                    moved = new Vector3((float)Math.Round(moved.x), (float)Math.Round(moved.y), (float)Math.Round(moved.z));
                }
                applied = v;
                target.localPosition = moved;
            }, byValue, duration, TweenValueOps.Vector3, target);
        }

        /// <summary>Moves to endValue in numJumps hops, each jumpPower high, as a Sequence.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            int jumps = numJumps < 1 ? 1 : numJumps;
            TweenerCore<Vector3> move = DOTween.Create(() => target.position, v => target.position = v, endValue, duration, TweenValueOps.Vector3, target);
            move.easeType = Ease.Linear;
            move.evaluate = (start, change, fraction) =>
            {
                float hop = fraction * jumps;
                float inHop = hop - (float)Math.Floor(hop);
                if (fraction >= 1f)
                {
                    inHop = 0f;
                }
                float height = jumpPower * 4f * inHop * (1f - inHop);
                return new Vector3(start.x + change.x * fraction, start.y + change.y * fraction + height, start.z + change.z * fraction);
            };

            Sequence sequence = DOTween.Sequence();
            sequence.target = target;
            sequence.DoInsert(0f, move);
            return sequence;
        }

        /// <summary>
        /// Moves along a Catmull-Rom curve from the current position through the waypoints, at an
        /// even speed along the curve.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode)
        {
            // This stub ignores pathType and pathMode and always builds a Catmull-Rom curve,
            // whereas DOTween moves in straight segments between the waypoints when given
            // PathType.Linear.
            Vector3[] waypoints = path == null ? new Vector3[0] : (Vector3[])path.Clone();
            CatmullRomPath curve = new CatmullRomPath();
            Vector3 last = waypoints.Length > 0 ? waypoints[waypoints.Length - 1] : target.position;
            TweenerCore<Vector3> tweener = DOTween.Create(() => target.position, v => target.position = v, last, duration, TweenValueOps.Vector3, target);
            tweener.resolveEnd = current =>
            {
                curve.Build(current, waypoints);
                return waypoints.Length > 0 ? waypoints[waypoints.Length - 1] : current;
            };
            tweener.evaluate = (start, change, fraction) => curve.Evaluate(fraction);
            return tweener;
        }

        // ---- Transform: rotation ----

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            TweenerCore<Vector3> tweener = DOTween.Create(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, TweenValueOps.Vector3, target);
            tweener.resolveEnd = current => RotationEnd(current, endValue, mode);
            return tweener;
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            TweenerCore<Vector3> tweener = DOTween.Create(() => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, TweenValueOps.Vector3, target);
            tweener.resolveEnd = current => RotationEnd(current, endValue, mode);
            return tweener;
        }

        /// <summary>Fast turns each axis the short way; FastBeyond360 turns by the plain difference.</summary>
        static Vector3 RotationEnd(Vector3 current, Vector3 endValue, RotateMode mode)
        {
            if (mode == RotateMode.FastBeyond360)
            {
                return endValue;
            }
            return new Vector3(
                current.x + ShortestAngle(endValue.x - current.x),
                current.y + ShortestAngle(endValue.y - current.y),
                current.z + ShortestAngle(endValue.z - current.z));
        }

        static float ShortestAngle(float difference)
        {
            float d = difference % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d < -180f)
            {
                d += 360f;
            }
            return d;
        }

        // ---- Transform: scale ----

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Create(() => target.localScale, v => target.localScale = v, endValue, duration, TweenValueOps.Vector3, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.Create(() => target.localScale.x, v =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(v, s.y, s.z);
            }, endValue, duration, TweenValueOps.Float, target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Create(() => target.localScale.y, v =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x, v, s.z);
            }, endValue, duration, TweenValueOps.Float, target);
        }

        // ---- Transform: punch ----

        /// <summary>Shakes the local position by punch and back, ending where it started.</summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(target, () => target.localPosition, v => target.localPosition = v, punch, duration, vibrato, elasticity);
        }

        /// <summary>Shakes the local scale by punch and back, ending where it started.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
        }

        /// <summary>
        /// A damped oscillation: the time is cut into half-swings (vibrato per second, at least
        /// one); even half-swings go towards punch, odd ones the other way scaled by elasticity
        /// (0..1), each smaller than the last, and the last one ends back at the start value.
        /// </summary>
        static Tweener Punch(Transform target, DG.Tweening.Core.DOGetter<Vector3> getter, DG.Tweening.Core.DOSetter<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            float bounce = elasticity < 0f ? 0f : (elasticity > 1f ? 1f : elasticity);
            int halfSwings = (int)Math.Round(vibrato * duration);
            if (halfSwings < 1)
            {
                halfSwings = 1;
            }
            TweenerCore<Vector3> tweener = DOTween.Create(getter, setter, punch, duration, TweenValueOps.Vector3, target);
            tweener.resolveEnd = current => new Vector3(current.x + punch.x, current.y + punch.y, current.z + punch.z);
            tweener.evaluate = (start, change, fraction) =>
            {
                float swing = fraction * halfSwings;
                int index = (int)Math.Floor(swing);
                if (index >= halfSwings)
                {
                    index = halfSwings - 1;
                }
                float inSwing = swing - index;
                float amplitude = (float)(halfSwings - index) / halfSwings;
                float sign = (index & 1) == 0 ? 1f : -bounce;
                float k = sign * amplitude * (float)Math.Sin(Math.PI * inSwing);
                if (fraction >= 1f)
                {
                    k = 0f;
                }
                return new Vector3(start.x + change.x * k, start.y + change.y * k, start.z + change.z * k);
            };
            return tweener;
        }

        // ---- RectTransform ----

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Create(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, TweenValueOps.Vector2, target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Create(() => target.anchoredPosition.x, v =>
            {
                Vector2 p = target.anchoredPosition;
                target.anchoredPosition = new Vector2(v, p.y);
            }, endValue, duration, TweenValueOps.Float, target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Create(() => target.anchoredPosition.y, v =>
            {
                Vector2 p = target.anchoredPosition;
                target.anchoredPosition = new Vector2(p.x, v);
            }, endValue, duration, TweenValueOps.Float, target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Create(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, TweenValueOps.Vector2, target);
        }

        // ---- Fades and material values ----

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Create(() => target.alpha, v => target.alpha = v, endValue, duration, TweenValueOps.Float, target);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            // In this stub the whole Color is tweened and written each frame, with red, green and
            // blue held at the end value worked out when the tween resolves its end, so a colour
            // change made to the Image during the fade is overwritten. DOTween's DOFade changes
            // only the alpha.
            TweenerCore<Color> tweener = DOTween.Create(() => target.color, v => target.color = v, default(Color), duration, TweenValueOps.Color, target);
            tweener.resolveEnd = current => new Color(current.r, current.g, current.b, endValue);
            return tweener;
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            // As with the Image fade, this stub writes the whole Color each frame, while DOTween's
            // DOFade changes only the alpha.
            TweenerCore<Color> tweener = DOTween.Create(() => target.color, v => target.color = v, default(Color), duration, TweenValueOps.Color, target);
            tweener.resolveEnd = current => new Color(current.r, current.g, current.b, endValue);
            return tweener;
        }

        /// <summary>Tweens the material's float property with the given name.</summary>
        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return DOTween.Create(() => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, TweenValueOps.Float, target);
        }
    }
}
