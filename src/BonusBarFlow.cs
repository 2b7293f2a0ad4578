/*
 * Looks up the custom free-spin symbol reward view and model mechanics on Init and logs an error
 * if either one is missing. It never acts as a flow step, because ShouldRun returns false and
 * ReelsHaveStopped ends at once.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Pseudo flow mechanic to track the bonus bar.
/// </summary>
public class BonusBarFlow : FlowMechanics, IRequireSlotMachine
{
    private UiManagerLights _uiLights;
    private CustomFreeSpinSymbolRewardView _mechanicsView;
    private CustomFreeSpinSymbolReward _mechanics;

    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine { get; set; }

    public override void Init(SlotMachineFlow flow)
    {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _uiLights = UiManagerLights.instance;
        _mechanicsView = _slotMachine.GetMechanicsView<CustomFreeSpinSymbolRewardView>();
        _mechanics = _slotMachine._model.GetCustomMechanics<CustomFreeSpinSymbolReward>();

        // Both lookups are checked together, so the message names the view even when only the
        // model mechanics are missing.
        if (_mechanicsView == null || _mechanics == null)
        {
            FC.Debug.LogError("CustomFreeSpinSymbolRewardView: mechanics view not found.");
        }
    }

    public override void Unload()
    {
    }

    void Update()
    {
    }

    public override bool ShouldRun()
    {
        return false;
    }

    public override IEnumerator ReelsHaveStopped()
    {
        yield break;
    }
}
