using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The admin debug HUD and the outcomes it can force on the next spins.
/// </summary>
public class DebugButtonsHandler : MonoBehaviour
{
    public static DebugButtonsHandler instance;
    public static bool _visibleHud;

    /// <summary>
    /// Draws a forced spin may take before it gives up on its condition.
    /// </summary>
    const int MAX_FORCED_DRAWS = 10000;

    /// <summary>
    /// The HUD shown and hidden, and its buttons.
    /// </summary>
    public GameObject _hud;
    public Button _freeSpinsButton;
    public Button _bigWinButton;

    Func<bool> _forceCondition;
    bool _forceOnce;
    ReelSpinSequence _forcedSequence;

    void Awake()
    {
        instance = this;
        _hud.SetActive(_visibleHud);
        _freeSpinsButton.onClick.AddListener(ForceScatters);
        _bigWinButton.onClick.AddListener(ForceBigWin);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static void SetHudVisible(bool visible)
    {
        _visibleHud = visible;
        if (instance != null)
        {
            instance._hud.SetActive(visible);
        }
    }

    /// <summary>
    /// Closes the debug menu (after a button did its work).
    /// </summary>
    public static void Hide()
    {
        SetHudVisible(false);
    }

    /// <summary>
    /// The next spin lands scatters that win free spins.
    /// </summary>
    public void ForceScatters()
    {
        ForceCustom(() => SlotMachine.instance._model._currentSpinResultSummary._freeSpins > 0, true);
    }

    /// <summary>
    /// The next spin pays a big win (and wins no free spins).
    /// </summary>
    public void ForceBigWin()
    {
        ForceCustom(() =>
        {
            SlotMachineModel model = SlotMachine.instance._model;
            return model._currentSpinResultSummary._totalPayout >= model.bigWinAmount && model._currentSpinResultSummary._freeSpins == 0;
        }, true);
    }

    /// <summary>
    /// The next spin plays the theme's spin sequence of that name (its _statsName), whatever board
    /// it stops on; a theme without one keeps its own picks.
    /// </summary>
    public void ForceSpinSequence(string name)
    {
        ReelSpinList list = ReelSpinManager.instance._reelSpinList;
        if (list == null || !list.HasSpinWithName(name))
        {
            FC.Debug.LogWarning("DebugButtonsHandler.ForceSpinSequence: the theme has no sequence " + name);
            return;
        }
        List<ReelSpinSequenceWithProbability>[] lists = { list._genericSequences, list._genericSequences2, list._scatterSequences, list._scatterMissSequences, list._normalMissSequences, list._backupMissSequences };
        _forcedSequence = lists.Where(l => l != null).SelectMany(l => l).First(s => s.sequence._statsName == name).sequence;
        FC.Debug.Log("DebugButtonsHandler.ForceSpinSequence: next spin plays " + name);
    }

    /// <summary>
    /// The sequence forced on the spin starting now, if any; it is forced once.
    /// </summary>
    public static ReelSpinSequence TakeForcedSequence()
    {
        ReelSpinSequence sequence = instance != null ? instance._forcedSequence : null;
        if (sequence != null)
        {
            instance._forcedSequence = null;
            FC.Debug.Log("DebugButtonsHandler: the spin plays the forced sequence " + sequence._statsName);
        }
        return sequence;
    }

    /// <summary>
    /// Forces spins until the condition holds.
    /// </summary>
    public void ForceCustom(Func<bool> condition, bool once)
    {
        FC.Debug.Log("DebugButtonsHandler.ForceCustom: " + (once ? "next spin" : "every spin"));
        _forceCondition = condition;
        _forceOnce = once;
    }

    /// <summary>
    /// Asked by the machine once a spin's board is resolved: true when a forced condition does not
    /// hold yet, so the board is drawn again; a force that holds once is then dropped. After
    /// MAX_FORCED_DRAWS draws the board stays as it is.
    /// </summary>
    public static bool RedrawBoard(int draws)
    {
        DebugButtonsHandler h = instance;
        if (h == null || h._forceCondition == null)
        {
            return false;
        }
        if (!h._forceCondition() && draws < MAX_FORCED_DRAWS)
        {
            return true;
        }
        FC.Debug.Log("DebugButtonsHandler: forced board after " + draws + " draws");
        if (h._forceOnce)
        {
            h._forceCondition = null;
        }
        return false;
    }
}
