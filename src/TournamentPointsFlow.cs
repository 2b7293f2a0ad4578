/*
 * Adds the current spin's tournament points to the tournament view while the player is betting in
 * a tournament. It is flagged to run during the gameplay simulator as well.
 */
using System.Collections;

public class TournamentPointsFlow : FlowMechanics, IRequireSlotMachine
{
	public override bool _runDuringBankroll { get { return true; } }

	public SlotMachine _slotMachine { get; set; }
	public SlotMachineModel _model { get; set; }

	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);

		_slotMachine = _flow._slotMachine;
		_model = _slotMachine._model;
	}

	public override bool ShouldRun()
	{
		return TournamentDataManager.instance.IsBettingInTournament();
	}

	public override IEnumerator ReelsHaveStopped()
	{
		SpinResultSummary summary = _model._currentSpinResultSummary;
		double points = summary._tournamentPoints;
		// Zero or negative points add nothing.
		if (points > 0)
		{
			TournamentDataManager.instance.AddPointsToView(points);
		}
		// Yields once more before finishing.
		yield return 1;
	}
}
