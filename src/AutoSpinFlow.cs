/*
 * Closes each spin sequence after the reels stop and decides whether another spin starts at once;
 * it runs even during bankroll runs. ReelsHaveStopped first returns the machine to idle and
 * re-enables the spin and UI buttons. It then combines special spins, free spins, auto spin,
 * affordability and reel edit mode into a single decision. If a spin follows, it first waits out
 * delays measured from the flow's payline start time, unless the gameplay simulator is on.
 * Otherwise the options check runs instead.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Triggers the next spin if AutoSpin is on.
/// </summary>
public class AutoSpinFlow : FlowMechanics, IRequireSlotMachine
{
    [SerializeField]
    private Settings _settings = new Settings();

    public override bool _runDuringBankroll { get { return true; } }

    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine { get; set; }
    public SlotMachineModel _model { get; set; }

    public override void Init(SlotMachineFlow flow)
    {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _model = _slotMachine._model;
    }

    public override IEnumerator ReelsHaveStopped()
    {
        // The end-of-sequence event is raised before the idle state change, so listeners see the
        // spin sequence end while the machine still holds its end-of-spin state.
        _slotMachine.EmitOnEndOfSpinSequenceDone();

        _slotMachine._isHandlingEndOfSpin = false;

        _slotMachine.ChangeState(SlotMachine.State.Idle);

        UiManager.instance.SetSlotMachineButtonStatusForSpin(true);
        UiManager.instance.SetUiButtonStatus(true);

        bool doSpin = false;

        if (_model._numSpecialSpins > 0)
        {
            doSpin = true;
        }

        if (_model._isFreeSpinningOrWonFreeSpins && _model._numFreeSpins > 0 && !OptionsScreen._nonAutoFreeSpin)
        {
            doSpin = true;
        }

        bool autoSpinSpin = false;

        if (_slotMachine._isAutoSpinning)
        {
            doSpin = true;
            autoSpinSpin = true;
        }

        // These vetoes come after every reason to spin, so a lack of coins cancels special, free
        // and auto spins alike and shows the out-of-coins response; edit reel mode then cancels as
        // well.
        if (!_slotMachine._model.CanPayForSpin())
        {
            doSpin = false;
            _slotMachine.DoOutOfCoins(1f);
        }

        if (_slotMachine._editReelMode)
        {
            doSpin = false;
        }

        if (doSpin)
        {
            if (!SlotMachine.instance._gameplaySimulator)
            {
                // With the default settings, a paying spin waits until 2 s have passed since
                // paylines started and a non-paying one 0.5 s; if paylines started 1.2 s ago on a
                // win, the loop yields for about 0.8 s more.
                float delay = _model._currentSpinResultSummary._totalPayout > 0d ? _settings._minDelaySinceFlowStart : _settings._minDelaySinceFlowStartNoWin;
                float waitStart = Time.unscaledTime;

                while (Time.unscaledTime - _flow._paylinesStartTime < delay)
                {
                    yield return null;
                }

                // waitStart is taken before the loop, so this compares only the time spent in that
                // loop with the big-win delay and, if it is shorter, yields for the whole big-win
                // delay.
                if (_model._gotBigWin && Time.unscaledTime - waitStart < _settings._minDelayAfterBigWin)
                {
                    yield return new WaitForSeconds(_settings._minDelayAfterBigWin);
                }
            }

            // Once auto spin has set the flag it alone decides, so a free or special spin is also
            // skipped here if auto spin was switched off during the wait.
            if (autoSpinSpin)
            {
                // Auto spin might have been turned off since flow started.
                if (_slotMachine._isAutoSpinning)
                {
                    _slotMachine.SpinReels(false);
                }
            }
            else
            {
                _slotMachine.SpinReels(false);
            }
        }
        else
        {
            UiManager.instance.CheckForOptions();
        }
    }

    /// <summary>
    /// Delays in seconds; the first two count from the flow's payline start time and are chosen by
    /// whether the spin paid anything.
    /// </summary>
    [System.Serializable]
    public class Settings
    {
        public float _minDelaySinceFlowStart = 2.0f;
        public float _minDelaySinceFlowStartNoWin = 0.5f;
        public float _minDelayAfterBigWin = 1f;
    }
}
