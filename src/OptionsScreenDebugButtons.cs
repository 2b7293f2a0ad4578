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

    /// <summary>
    /// The pages' button template (a Button with a TextBoxProxy label) and where the first page's
    /// buttons go.
    /// </summary>
    public UnityEngine.UI.Button _buttonPrefab;
    public Transform _firstPage;

    /// <summary>
    /// The second page (the machine's own buttons), and the pager with a bullet per page.
    /// </summary>
    public Transform _secondPage;
    public Pager _pager;

    /// <summary>
    /// The page AddButton adds to while the pages are built.
    /// </summary>
    Transform _buildPage;
    int _page;

    /// <summary>
    /// The testers' tools the first page opens over the machine.
    /// </summary>
    public DebugGameplayTracker _trackerPrefab;
    public FinalBoardDebug _finalBoardPrefab;

    void Start()
    {
        List<DebugButton> buttons = new List<DebugButton>();
        buttons.Add(AddButton("Gameplay Tracker", () => OpenOverMachine(_trackerPrefab), true, Visiblity.SlotMachine));
        buttons.Add(AddButton("Final Board", () => OpenOverMachine(_finalBoardPrefab), true, Visiblity.SlotMachine));
        buttons.Add(AddButton("Admin UI", SwitchAdminUi, true, Visiblity.Both));
        if (_debugButtonsFirstPageOverride != null)
        {
            _debugButtonsFirstPageOverride(this, DebugButtonsHandler.instance, buttons);
        }

        // A second page only when something adds buttons to it.
        _pager.AddBullet();
        if (_debugButtonsSecondPageOverride != null)
        {
            _buildPage = _secondPage;
            _debugButtonsSecondPageOverride(this, DebugButtonsHandler.instance, new List<DebugButton>());
            _buildPage = null;
            _pager.AddBullet();
        }
        ShowPage(0);
    }

    /// <summary>
    /// The next page, back to the first after the last.
    /// </summary>
    public void NextPage()
    {
        ShowPage(_debugButtonsSecondPageOverride != null && _page == 0 ? 1 : 0);
    }

    void ShowPage(int page)
    {
        _page = page;
        _firstPage.gameObject.SetActive(page == 0);
        _secondPage.gameObject.SetActive(page == 1);
        _pager.Show(page);
    }

    /// <summary>
    /// Turns the admin UI on or off on this device and tells the callbacks.
    /// </summary>
    static void SwitchAdminUi()
    {
        _showAdminUI = !_showAdminUI;
        if (_onAdminUiStatus != null)
        {
            _onAdminUiStatus(_showAdminUI);
        }
    }

    /// <summary>
    /// Opens one of the tools on the machine's UI; one of each at a time.
    /// </summary>
    static void OpenOverMachine(MonoBehaviour tool)
    {
        Transform ui = SlotMachine.instance._uiManagerSlotMachine.transform;
        if (ui.GetComponentInChildren(tool.GetType()) == null)
        {
            Instantiate(tool.gameObject, ui);
        }
    }

    /// <summary>
    /// Adds a button to the page being built (the first, unless the second page's are asked for): a click calls onClick and, with closeOnClick, closes the
    /// options screen. A SlotMachine button shows only while in a machine.
    /// </summary>
    public DebugButton AddButton(string label, UnityAction onClick, bool closeOnClick = true, Visiblity visibility = Visiblity.SlotMachine)
    {
        UnityEngine.UI.Button button = Instantiate(_buttonPrefab, _buildPage != null ? _buildPage : _firstPage);
        button.name = label;
        button.GetComponentInChildren<TextBoxProxy>().text = label;
        button.onClick.AddListener(onClick);
        if (closeOnClick)
        {
            button.onClick.AddListener(() => OptionsScreen.instance.TryHide());
        }
        button.gameObject.SetActive(visibility == Visiblity.Both || UiManager.instance.InSlotMachine);
        return button.gameObject.AddComponent<DebugButton>();
    }
}
