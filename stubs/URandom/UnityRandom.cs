// Stand-in for the URandom asset's UnityRandom (the asset is not part of this project).
using System;

/// <summary>
/// A seeded random generator: the same seed gives the same sequence. _rand is the underlying
/// generator, which callers also use directly and hand to shuffle bags.
/// </summary>
public class UnityRandom
{
    public Random _rand;

    public UnityRandom(int seed)
    {
        _rand = new Random(seed);
    }

    /// <summary>A float from 0 (inclusive) to 1 (exclusive).</summary>
    public float Value()
    {
        return (float)_rand.NextDouble();
    }

    /// <summary>An int from minValue (inclusive) to maxValue (exclusive).</summary>
    public int Range(int minValue, int maxValue)
    {
        return _rand.Next(minValue, maxValue);
    }
}
