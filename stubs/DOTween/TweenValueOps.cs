// Stand-in for the value arithmetic of DOTween's tween plugins (DOTween is not part of this project).
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Adds, subtracts and scales the value types the tweens move.</summary>
    internal sealed class TweenValueOps<T>
    {
        internal readonly Func<T, T, T> Add;
        internal readonly Func<T, T, T> Sub;
        internal readonly Func<T, float, T> Scale;

        internal TweenValueOps(Func<T, T, T> add, Func<T, T, T> sub, Func<T, float, T> scale)
        {
            Add = add;
            Sub = sub;
            Scale = scale;
        }
    }

    internal static class TweenValueOps
    {
        internal static readonly TweenValueOps<float> Float = new TweenValueOps<float>(
            (a, b) => a + b,
            (a, b) => a - b,
            (a, s) => a * s);

        internal static readonly TweenValueOps<Vector2> Vector2 = new TweenValueOps<Vector2>(
            (a, b) => new UnityEngine.Vector2(a.x + b.x, a.y + b.y),
            (a, b) => new UnityEngine.Vector2(a.x - b.x, a.y - b.y),
            (a, s) => new UnityEngine.Vector2(a.x * s, a.y * s));

        internal static readonly TweenValueOps<Vector3> Vector3 = new TweenValueOps<Vector3>(
            (a, b) => new UnityEngine.Vector3(a.x + b.x, a.y + b.y, a.z + b.z),
            (a, b) => new UnityEngine.Vector3(a.x - b.x, a.y - b.y, a.z - b.z),
            (a, s) => new UnityEngine.Vector3(a.x * s, a.y * s, a.z * s));

        internal static readonly TweenValueOps<Color> Color = new TweenValueOps<Color>(
            (a, b) => new UnityEngine.Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a),
            (a, b) => new UnityEngine.Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a),
            (a, s) => new UnityEngine.Color(a.r * s, a.g * s, a.b * s, a.a * s));
    }
}
