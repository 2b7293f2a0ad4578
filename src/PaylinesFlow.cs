/*
 * Shows the spin's payline results and coin pile after the reels stop, between blocking before and
 * after hooks that other components can use to hold the flow. Settings can hide the display after
 * free spins are won or retriggered. The game-settings flag picks which rules decide looping lines
 * and the first sound.
 */
using System.Collections;
using UnityEngine;

public class PaylinesFlow : FlowMechanics, IRequireSlotMachine
{
	[System.Serializable]
	public class Settings
	{
		public bool _showOnWonFreeSpins = true;
		public bool _showOnRetriggerFreeSpins = true;
	}
	
	public Settings _settings = new Settings();
	
	public GameSettings _gameSettings { get; set; }
	public SlotMachine _slotMachine { get; set; }
	public SlotMachineModel _model { get; set; }
	
	public override bool _blocksFlow { get { return false; } }

	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);
		
		_gameSettings = Core.Get<GameSettings>();
		_slotMachine = _flow._slotMachine;
		_model = _slotMachine._model;
	}
	
	public override IEnumerator ReelsHaveStopped()
	{
		// The time is stored on the shared flow object, where any mechanics can read it.
		_flow._paylinesStartTime = Time.unscaledTime;

		// workaround for show paylines and coin pile before anticipation in blackjack and black~white games
		_slotMachine.EmitOnBeforeShowPaylineResults();
		yield return StartCoroutine(_slotMachine.EmitOnBeforeShowPaylineResultsBlocking());
		
		bool showPaylines = true;
		if (_slotMachine.WonFreeSpins() && !_settings._showOnWonFreeSpins)
		{
			showPaylines = false;
		}
		
		if (_slotMachine.WonMoreFreeSpins() && !_settings._showOnRetriggerFreeSpins)
		{
			showPaylines = false;
		}
		
		if (showPaylines)
		{
			_slotMachine.ShowCoinPile();
			
			bool playFirstSound = true;
			bool loopPayline = true;
			// In the _isDorbetor branch the first sound always plays, and looping stops only in
			// free-spin visual mode or during auto spin. Otherwise the first sound plays only when
			// the spin awarded no free spins, and looping also stops when free spins were just
			// won.
			if (_gameSettings._isDorbetor)
			{
				loopPayline = !(_slotMachine._inFreeSpinModeVfx || _slotMachine._isAutoSpinning);
			}
			else
			{
				playFirstSound = _model._currentSpinResultSummary._freeSpins == 0;
				loopPayline = !(_slotMachine._inFreeSpinModeOrWonFreeSpins || _slotMachine._isAutoSpinning);
			}
			PaylineController.instance.ShowPaylineResults(_model._currentPaylineResults, false, loopPayline, playFirstSound);
			_slotMachine.EmitOnShowPaylineResults();
		}

		// Runs even when the paylines were hidden.
		yield return StartCoroutine(_slotMachine.EmitOnAfterShowPaylineResultsBlocking());
	}
}
