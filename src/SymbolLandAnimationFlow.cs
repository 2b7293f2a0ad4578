/*
 * Plays the symbol land animation found among the slot machine's children after the reels stop and
 * waits for it to finish. After a winning spin it then clears the slot machine's _triedToSpin
 * flag.
 */
using System.Collections;
using UnityEngine;

public class SymbolLandAnimationFlow : FlowMechanics, IRequireSlotMachine
{
	[System.Serializable]
	public class Settings
	{
	}
	
	public Settings _settings = new Settings();
	
	public SlotMachine _slotMachine { get; set; }

	private SymbolLandAnimation _mechanics;
	
	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);
		
		_slotMachine = _flow._slotMachine;

		_mechanics = _slotMachine.GetComponentInChildren<SymbolLandAnimation>();

		if (_mechanics == null)
		{
			ZENLANIX.Debug.LogError("SymbolLandAnimation: mechanics view not found.");
		}
	}
	
	public override IEnumerator ReelsHaveStopped()
	{
		yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
		
		// Reads the last spin summary, which SlotMachineFlow sets through
		// SetLastSummaryAndLastWinSummary before any mechanics runs.
		if (_slotMachine._lastSpinResultSummary._containsAnyWin)
		{
			_slotMachine._triedToSpin = false;
		}
	}
}
