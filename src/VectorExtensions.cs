using UnityEngine;

/// <summary>
/// Vector helpers used as extension methods.
/// </summary>
public static class VectorExtensions
{
    /// <summary>
    /// The vector with its y replaced.
    /// </summary>
    public static Vector3 SetY(this Vector3 v, float y)
    {
        v.y = y;
        return v;
    }
}
