/*
 * Passes the reel-stop step to the SuperMonkeyBonusTriggerView singleton: first its immediate
 * OnReelsStopped call, then its blocking coroutine, which the flow waits on.
 */
using System.Collections;

public class SuperMonkeyBonusTriggerViewFlow : FlowMechanics, IRequireSlotMachine
{
	public GameSettings _gameSettings { get; set; }
	public SlotMachine _slotMachine { get; set; }

	private SuperMonkeyBonusTriggerView _mechanics;

	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);
		
		_gameSettings = Core.Get<GameSettings>();
		_slotMachine = _flow._slotMachine;

		_mechanics = SuperMonkeyBonusTriggerView.instance;

		if (_mechanics == null)
		{
			ZENLANIX.Debug.LogError("SuperMonkeyBonusTriggerView: mechanics view not found.");
		}
	}

	public override IEnumerator ReelsHaveStopped()
	{
		// The non-blocking notification goes out before the blocking coroutine starts.
		_mechanics.OnReelsStopped();
		yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
	}
}
