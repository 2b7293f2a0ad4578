// Stand-in for HOTween's Tweener (HOTween is not part of this project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>
    /// Moves named fields or properties of a target, found by reflection, from their values when
    /// the tween starts to the values given (or, for From, from the given values back to the
    /// values the target had). Supported value types: float, Vector2, Vector3, Color.
    /// </summary>
    public class Tweener
    {
        internal readonly object target;
        internal readonly float duration;
        internal readonly EaseType easeType;
        internal readonly bool isFrom;
        internal readonly List<TweenedProperty> properties = new List<TweenedProperty>();

        internal bool started;
        internal bool isComplete;
        internal bool destroyed;
        float _elapsed;

        internal Tweener(object target, float duration, TweenParms parms, bool isFrom, EaseType easeType)
        {
            this.target = target;
            this.duration = duration < 0f ? 0f : duration;
            this.isFrom = isFrom;
            this.easeType = easeType;
            if (target == null || parms == null)
            {
                return;
            }
            foreach (KeyValuePair<string, object> prop in parms.props)
            {
                TweenedProperty property = TweenedProperty.Create(target, prop.Key, prop.Value);
                if (property == null)
                {
                    Debug.LogWarning("HOTween: \"" + prop.Key + "\" of " + target.GetType().Name + " cannot be tweened and is skipped.");
                    continue;
                }
                properties.Add(property);
            }
        }

        /// <summary>Waits until the tween has completed (a killed tween never completes).</summary>
        public IEnumerator WaitForCompletion()
        {
            while (!isComplete)
            {
                yield return null;
            }
        }

        internal bool IsTargetDestroyed()
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            return !ReferenceEquals(unityTarget, null) && unityTarget == null;
        }

        /// <summary>Reads the start values; a From tween jumps to its given values now.</summary>
        internal void Startup()
        {
            started = true;
            foreach (TweenedProperty property in properties)
            {
                property.Startup(isFrom);
            }
            if (isFrom)
            {
                Apply(0f);
            }
        }

        internal void Advance(float deltaTime)
        {
            _elapsed += deltaTime;
            float fraction = duration <= 0f ? 1f : Math.Min(1f, _elapsed / duration);
            Apply(fraction);
            if (fraction >= 1f)
            {
                isComplete = true;
                destroyed = true;
            }
        }

        void Apply(float fraction)
        {
            float eased = Ease(easeType, fraction);
            foreach (TweenedProperty property in properties)
            {
                property.Apply(eased);
            }
        }

        static float Ease(EaseType easeType, float t)
        {
            switch (easeType)
            {
                case EaseType.EaseInOutCubic:
                {
                    float u = t * 2f;
                    if (u < 1f)
                    {
                        return 0.5f * u * u * u;
                    }
                    u -= 2f;
                    return 0.5f * (u * u * u + 2f);
                }
                case EaseType.EaseOutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2f, -10f * t);
                // Every other EaseType falls back to linear in this stub, unlike HOTween, which
                // gives each of its ease types its own curve.
                default:
                    return t;
            }
        }
    }

    /// <summary>One field or property a tween moves, with its start and end values.</summary>
    internal sealed class TweenedProperty
    {
        internal readonly string name;
        readonly object _target;
        readonly Type _type;
        readonly Func<object, object> _get;
        readonly Action<object, object> _set;
        readonly object _givenValue;
        object _start;
        object _end;

        TweenedProperty(object target, string name, Type type, Func<object, object> get, Action<object, object> set, object givenValue)
        {
            _target = target;
            this.name = name;
            _type = type;
            _get = get;
            _set = set;
            _givenValue = givenValue;
        }

        internal static TweenedProperty Create(object target, string name, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(name, flags);
                if (property != null && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    return Make(target, name, property.PropertyType, property.GetValue, property.SetValue, value);
                }
                FieldInfo field = type.GetField(name, flags);
                if (field != null && !field.IsInitOnly)
                {
                    return Make(target, name, field.FieldType, field.GetValue, field.SetValue, value);
                }
            }
            return null;
        }

        static TweenedProperty Make(object target, string name, Type type, Func<object, object> get, Action<object, object> set, object value)
        {
            object given = Convert(value, type);
            if (given == null)
            {
                return null;
            }
            return new TweenedProperty(target, name, type, get, set, given);
        }

        /// <summary>
        /// This stub accepts only float, Vector2, Vector3 and Color, so any other type is skipped
        /// with a warning. HOTween itself can also tween types such as int, Quaternion, Vector4,
        /// Rect and string.
        /// </summary>
        static object Convert(object value, Type type)
        {
            if (value == null)
            {
                return null;
            }
            if (type == typeof(float))
            {
                return value is IConvertible ? (object)System.Convert.ToSingle(value) : null;
            }
            if (type == typeof(Vector2))
            {
                if (value is Vector2)
                {
                    return value;
                }
                return value is Vector3 ? (object)new Vector2(((Vector3)value).x, ((Vector3)value).y) : null;
            }
            if (type == typeof(Vector3))
            {
                if (value is Vector3)
                {
                    return value;
                }
                return value is Vector2 ? (object)new Vector3(((Vector2)value).x, ((Vector2)value).y, 0f) : null;
            }
            if (type == typeof(Color))
            {
                return value is Color ? value : null;
            }
            return null;
        }

        internal void Startup(bool isFrom)
        {
            object current = _get(_target);
            if (isFrom)
            {
                _start = _givenValue;
                _end = current;
            }
            else
            {
                _start = current;
                _end = _givenValue;
            }
        }

        internal void Apply(float t)
        {
            _set(_target, Lerp(_start, _end, t));
        }

        object Lerp(object a, object b, float t)
        {
            if (_type == typeof(float))
            {
                float fa = (float)a;
                return fa + ((float)b - fa) * t;
            }
            if (_type == typeof(Vector2))
            {
                Vector2 va = (Vector2)a;
                Vector2 vb = (Vector2)b;
                return new Vector2(va.x + (vb.x - va.x) * t, va.y + (vb.y - va.y) * t);
            }
            if (_type == typeof(Vector3))
            {
                Vector3 va = (Vector3)a;
                Vector3 vb = (Vector3)b;
                return new Vector3(va.x + (vb.x - va.x) * t, va.y + (vb.y - va.y) * t, va.z + (vb.z - va.z) * t);
            }
            Color ca = (Color)a;
            Color cb = (Color)b;
            return new Color(ca.r + (cb.r - ca.r) * t, ca.g + (cb.g - ca.g) * t, ca.b + (cb.b - ca.b) * t, ca.a + (cb.a - ca.a) * t);
        }
    }
}
