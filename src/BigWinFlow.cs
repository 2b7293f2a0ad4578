/*
 * Plays the big-win or five-of-a-kind banner with its sound once the reels stop. ShouldRun lets
 * this step run only when ShouldShowBanner passes the game's banner setting, the free-spin rules
 * and the win checks. ReelsHaveStopped then waits the minimum delay from flow start and asks
 * DoShow to pick the banner action. It waits half the payline animation time, runs the action and
 * yields until the banner stops blocking the flow. A triggered big-win promo is held behind a
 * window block that is lifted only after the banner finishes, and the step then waits for the
 * promo window to close.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the big win banner.
/// </summary>
public class BigWinFlow : FlowMechanics, IRequireBigWin, IRequireGameSettings, IRequireSlotMachine
{
    [SerializeField]
    private Settings _settings = new Settings();

    private GenericBigWinSounds _bigWinSounds;

    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine { get; set; }
    public SlotMachineModel _model { get; set; }
    public BigWinText _bigWin { get; set; }

    public override void Init(SlotMachineFlow flow)
    {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _model = _slotMachine._model;
        _bigWin = Core.Get<BigWinText>();
        _bigWinSounds = _slotMachine.GetMechanicsView<GenericBigWinSounds>();
    }

    public override bool ShouldRun()
    {
        return ShouldShowBanner();
    }

    public override IEnumerator ReelsHaveStopped()
    {
        // The delay counts from the flow start, not from this step, so with the default of 0 the
        // loop ends at once.
        while (Time.unscaledTime - _flow._flowStartTime < _settings._minDelay)
        {
            yield return null;
        }

        System.Action bigWinAction;

        // DoShow can still refuse here: with a null custom skin it logs an error and returns false
        // even though ShouldRun passed.
        if (DoShow(out bigWinAction))
        {
            yield return new WaitForSeconds(SlotMachine._paylineAnimTime / 2f);

            if (bigWinAction != null)
            {
                bigWinAction();
            }

            bool bigWinPromo = PromoManager.TriggerPromo(PromoInfo.TriggerType.Bigwin, PromoInfo.PromoType.None, true);

            if (bigWinPromo)
            {
                // The block keeps the promo window from opening over the banner; it is removed
                // only after the banner stops blocking the flow.
                WindowManager.instance.AddWindowBlock("Big Win Promo, waiting for big win to finish");
            }

            while (_bigWin._isBlockingFlow)
            {
                // Checked on every frame while blocked, so the coin loop is stopped again on each
                // frame after an interruption.
                if (_bigWin._interrupted)
                {
                    SpewManager.instance.StopCoinsLoop();
                }

                yield return null;
            }

            if (bigWinPromo)
            {
                WindowManager.instance.RemoveWindowBlock("Big Win done, unblock to show big win promo");

                // Waits for the promo window that the removed block lets through, so the next flow
                // step starts only after it closes.
                while (WindowManager.instance.IsShowingWindow())
                {
                    yield return null;
                }
            }
        }
    }

    private bool ShouldShowBanner()
    {
        if (!_gameSettings._animationSettings._hasBigWinBanners)
        {
            return false;
        }

        // The exclusions are checked before the win checks, so a disabled free-spin case
        // suppresses even a real big win.
        if (!_settings._showInFreeSpins && _slotMachine._isFreeSpinningOrWonFreeSpins)
        {
            return false;
        }

        if (!_settings._showOnWonFreeSpins && _slotMachine.WonFreeSpins(null))
        {
            return false;
        }

        if (!_settings._showOnFreeSpinsRetriggers && _slotMachine.WonMoreFreeSpins(null))
        {
            return false;
        }

        // Five of a kind shows a banner only when the skin supports it and there is no big win; a
        // big win takes precedence and falls through to the check below.
        if (_bigWin._customBigWinSkin != null
            && _bigWin._customBigWinSkin._containsFiveOfAKind
            && !_model._gotBigWin
            && _model._got5OAK)
        {
            return true;
        }

        if (_model._gotBigWin)
        {
            return true;
        }

        return false;
    }

    private bool DoShow(out System.Action bigWinAction)
    {
        if (_bigWin._customBigWinSkin == null)
        {
            FC.Debug.LogError("Custom big win skin is null.");
            bigWinAction = null;
            return false;
        }

        // This mirrors the conditions in ShouldShowBanner, so changing one without the other can
        // let the step run with nothing to show.
        if (_bigWin._customBigWinSkin._containsFiveOfAKind
            && !_model._gotBigWin
            && _model._got5OAK)
        {
            // The lambda reads the model when invoked, after the half-animation wait, not when
            // DoShow returns.
            bigWinAction = () =>
            {
                _bigWin.Show5InARow(_model._currentSpinResultSummary);

                _bigWinSounds.Play5OAKSound(_model._currentSpinResultSummary._totalPayout);
            };

            return true;
        }

        if (_model._gotBigWin)
        {
            bigWinAction = () =>
            {
                _bigWin.ShowBigWin(_model._currentSpinResultSummary);

                _bigWinSounds.PlayBigWinSound(_model._currentSpinResultSummary._totalPayout);
            };

            return true;
        }

        bigWinAction = null;
        return false;
    }

    [System.Serializable]
    public class Settings
    {
        public bool _showInFreeSpins;
        public bool _showOnWonFreeSpins = true;
        public bool _showOnFreeSpinsRetriggers = true;
        /// <summary>
        /// Seconds from flow start before the banner; the zero default means no wait.
        /// </summary>
        public float _minDelay;
    }
}
