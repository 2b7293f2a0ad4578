/*
 * Passes the reel-stop step to the ReelHolderSonicMachine singleton view, which decides whether to
 * run and supplies the blocking coroutine.
 */
using System.Collections;

public class ReelHolderSonicMachineFlow : FlowMechanics, IRequireSlotMachine
{
	public SlotMachine _slotMachine { get; set; }

	private ReelHolderSonicMachine _mechanics;

	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);

		_slotMachine = _flow._slotMachine;

		_mechanics = ReelHolderSonicMachine.instance;
		if (_mechanics == null)
		{
			ZENLANIX.Debug.LogError("ReelHolderSonicMachine: mechanics view not found.");
		}
	}

	public override bool ShouldRun()
	{
		// ShouldRun and ReelsHaveStopped both use the view cached in Init.
		return _mechanics.ShouldRunView();
	}

	public override IEnumerator ReelsHaveStopped()
	{
		yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
	}
}
