/*
 * Looks up the SuperMonkeyBallFruitFall view on the slot machine in Init, and leaves both the run
 * decision and the blocking reel-stop coroutine to it.
 */
using System.Collections;

public class SuperMonkeyBallFruitFallFlow : FlowMechanics, IRequireSlotMachine
{
	public GameSettings _gameSettings { get; set; }
	public SlotMachine _slotMachine { get; set; }

	private SuperMonkeyBallFruitFall _mechanics;

	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);
		
		_gameSettings = Core.Get<GameSettings>();
		_slotMachine = _flow._slotMachine;

		// Looked up once; later calls use this cached reference.
		_mechanics = _slotMachine.GetMechanicsView<SuperMonkeyBallFruitFall>();

		if (_mechanics == null)
		{
			ZENLANIX.Debug.LogError("SuperMonkeyBallFruitFall: mechanics view not found.");
		}
	}

	public override bool ShouldRun()
	{
		return _mechanics.ShoudlRunView();
	}

	public override IEnumerator ReelsHaveStopped()
	{
		yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
	}
}
