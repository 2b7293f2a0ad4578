using System;

/// <summary>
/// A range of values from _min to _max.
/// </summary>
[Serializable]
public class FloatRange
{
    public float _min;
    public float _max;

    public FloatRange(float min, float max)
    {
        _min = min;
        _max = max;
    }

    public float GetLength()
    {
        return _max - _min;
    }

    /// <summary>
    /// A value drawn evenly from the range.
    /// </summary>
    public float GetRandomValue()
    {
        return UnityEngine.Random.Range(_min, _max);
    }
}
