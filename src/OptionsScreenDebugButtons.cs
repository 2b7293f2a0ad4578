using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The admin debug buttons of the options screen. Systems add their own buttons to the first page
/// through _debugButtonsFirstPageOverride.
/// </summary>
public class OptionsScreenDebugButtons : MonoBehaviour
{
    /// <summary>
    /// Where a debug button is shown.
    /// </summary>
    public enum Visiblity
    {
        SlotMachine,
        Both,
    }

    public static event Action<OptionsScreenDebugButtons, DebugButtonsHandler, List<DebugButton>> _debugButtonsFirstPageOverride;
    public static event Action<OptionsScreenDebugButtons, DebugButtonsHandler, List<DebugButton>> _debugButtonsSecondPageOverride;

    /// <summary>
    /// Whether the admin UI is on.
    /// </summary>
    public static bool _showAdminUI;

    static event Action<bool> _onAdminUiStatus;

    /// <summary>
    /// The callback is told whenever the admin UI is switched on or off.
    /// </summary>
    public static void AddAdminUiStatusCallback(Action<bool> cb)
    {
        _onAdminUiStatus += cb;
    }

    public static void RemoveAdminUiStatusCallback(Action<bool> cb)
    {
        _onAdminUiStatus -= cb;
    }

    public DebugButton AddButton(string label, UnityAction onClick, bool closeOnClick = true, Visiblity visibility = Visiblity.SlotMachine)
    {
        throw new NotImplementedException();
    }
}
