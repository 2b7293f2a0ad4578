// Stand-in for the SD FX asset's SD_RandomTransforms (the asset is not part of this project).
using UnityEngine;

/// <summary>Random offsets for the SD effects: each axis is picked between the given min and max.</summary>
[System.Serializable]
public class SD_RandomTransforms
{
    public Vector3 GetRandomTranslate(Vector3 min, Vector3 max)
    {
        return RandomBetween(min, max);
    }

    public Vector3 GetRandomRotate(Vector3 min, Vector3 max)
    {
        return RandomBetween(min, max);
    }

    public Vector3 GetRandomScale(Vector3 min, Vector3 max)
    {
        return RandomBetween(min, max);
    }

    static Vector3 RandomBetween(Vector3 min, Vector3 max)
    {
        return new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
    }
}
