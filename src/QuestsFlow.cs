using System.Collections;
using UnityEngine;

public class QuestsFlow : FlowMechanics, IRequireSlotMachine
{
	/// <summary>
	/// A persisted key for big wins after the bet was raised.
	/// </summary>
	public const string BIG_WINS_AFTER_RAISE_BET_KEY = "bwarb";
	private const int BIG_WIN_ON_INCREASE_BET_LEVEL_REQUIRED = 2;
	
	[System.Serializable]
	public class Settings
	{
	}
	
	public Settings _settings = new Settings();
	
	public override bool _runDuringBankroll { get { return true; } }
	
	public SlotMachine _slotMachine { get; set; }

	private bool _forceBigWin = false;
	
	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);
		_slotMachine = _flow._slotMachine;
	}
	
	public override IEnumerator ReelsHaveStopped()
	{
		// Quest checks are skipped during special spins and free spins.
		if (_slotMachine._model._numSpecialSpins == 0 && !_slotMachine._inFreeSpinModeOrWonFreeSpins)
		{
			// The simulator uses the non-blocking bankroll check unless the debug tracker asks for
			// the full quest flow.
			if (_slotMachine._gameplaySimulator && !DebugGameplayTracker.ShowQuestFlow())
			{
				_slotMachine.EmitCheckQuestCompleteBankroll();
			}
			else
			{
				yield return StartCoroutine(_slotMachine.EmitCheckQuestCompleteBlocking());
			}
		}
	}
	
	/// <summary>
	/// This applies only to paid spins. A forced big win is possible only once the bet index is at
	/// least 2 above the stored level, for example index 7 when the level is 5.
	/// </summary>
	private bool ForceBigWinIfBetIncreased(SlotMachineModel.SpinType spinType, int cnt)
	{
		if (spinType != SlotMachineModel.SpinType.Paid)
		{
			return false;
		}

        // this allows designers and audio to recreate the big edge (big wins or green hits) that happens when spinning with big bets after raising the bet with the arrow
		int betIndex = _slotMachine._model._currentUnfilteredBetAmountIndex;
		if (betIndex >= DataPersister.instance._data.maxBigWinBetLevel + BIG_WIN_ON_INCREASE_BET_LEVEL_REQUIRED)
		{
		    float random = Random.value;
		    float probability = (1.0f / 17.0f); // select a rng that is relative to the prior frequency of big bets after raising bet
		    // The flag is sticky, so it stays set until GotBigWin clears it.
		    _forceBigWin = _forceBigWin || random <= probability;
			ZENLANIX.Debug.Log("QuestsFlow: betLevel is higher than maxBigWinBetLevel! win! betLevel=" + betIndex + ", maxBigWinBetLevel=" + DataPersister.instance._data.maxBigWinBetLevel + ", rng=" + random.ToString("N2") + " <= " + probability.ToString("N2") + ", _forceBigWin=" + _forceBigWin);
			if (_forceBigWin)
			{
				Brain.instance._slotMachineModel._symbolCollectionManagerModel.ForceWin(ForcedWinType.BigWin, false);
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// This clears the pending force and raises the stored level only when the bet is 2 or more
	/// above it.
	/// </summary>
	private void GotBigWin(int cnt)
	{
		_forceBigWin = false;
		int betIndex = _slotMachine._model._currentUnfilteredBetAmountIndex;
		PersistedData data = DataPersister.instance._data;
		if (betIndex >= data.maxBigWinBetLevel + BIG_WIN_ON_INCREASE_BET_LEVEL_REQUIRED) // update maxBigWinBetLevel when the edge features a big win after the bet had been raised by the bet arrow
		{
			ZENLANIX.Debug.Log("QuestsFlow: got new maxBigWinBetLevel! betLevel=" + betIndex + ", previousMaxBetLevelBigWin=" + data.maxBigWinBetLevel);
			data.maxBigWinBetLevel = betIndex;
		}
	}
}
