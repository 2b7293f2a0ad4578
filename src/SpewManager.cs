using System;
using UnityEngine;

/// <summary>
/// Coin spews flying to a balance and the coin sounds that go with them. Made once at startup from
/// GameLoadingManager._spewManager.
/// </summary>
public class SpewManager : MonoBehaviour
{
    public static SpewManager instance;

    /// <summary>
    /// Volume of the coin hit sounds; lowered while a win sound plays.
    /// </summary>
    public float _coinHitVolume = 1f;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Whether a spew is on screen.
    /// </summary>
    public bool Shown()
    {
        throw new NotImplementedException();
    }

    public void LoopCoinAudio(float duration)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Spews coins from a transform to a balance for the given time.
    /// </summary>
    public void SpewCoinsLoop(float time, Transform from, Vector3 additionalFromPosition, CreditBalance to, Vector3 toPosition)
    {
        throw new NotImplementedException();
    }
}
