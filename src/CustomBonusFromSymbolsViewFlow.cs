/*
 * Ties the bonus-from-symbols view into the slot flow. Init fetches the view from the slot
 * machine, and ReelsHaveStopped holds the flow until the view's reel-stop coroutine finishes.
 */
using System.Collections;
using UnityEngine;

public class CustomBonusFromSymbolsViewFlow : FlowMechanics, IRequireSlotMachine {
    CustomBonusFromSymbolsView _mechanics;
    public SlotMachine _slotMachine { get; set; }
    
    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);
        _slotMachine = _flow._slotMachine;
        _mechanics = _slotMachine.GetMechanicsView<CustomBonusFromSymbolsView>();
        if (_mechanics == null) {
            ZENLANIX.Debug.LogError("CustomBonusFromSymbolsView: mechanics view not found.");
        }
    }

    public override IEnumerator ReelsHaveStopped() {
        yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
    }
}
