using System;
using UnityEngine;

/// <summary>
/// The light-up credit and level displays of the lights machines.
/// </summary>
public class UiManagerLights : MonoBehaviour
{
    public static UiManagerLights instance;

    void Awake()
    {
        instance = this;
    }

    public void AnimateCredits(bool animate, bool stop)
    {
        throw new NotImplementedException();
    }

    public void AnimateLevel(bool animate)
    {
        throw new NotImplementedException();
    }
}
