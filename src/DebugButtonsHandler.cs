using System;
using UnityEngine;

/// <summary>
/// The admin debug HUD and the outcomes it can force on the next spins.
/// </summary>
public class DebugButtonsHandler : MonoBehaviour
{
    public static bool _visibleHud;

    public static void SetHudVisible(bool visible)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Forces spins until the condition holds.
    /// </summary>
    public void ForceCustom(Func<bool> condition, bool once)
    {
        throw new NotImplementedException();
    }
}
