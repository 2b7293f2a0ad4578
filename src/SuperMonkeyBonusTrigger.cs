/*
 * Tracks a bonus meter that fills from points earned on spins and from idle social gifts, and
 * decides when it reaches the trigger threshold. Points live in a static counter shared by all
 * instances, seeded randomly on Init. Init subscribes to end-of-spin and to the bonus-points
 * component's events, and Unload must remove those same handlers. On reaching the threshold with
 * credits, a spin flags one minigame play and zeroes the meter at once; with no credits the meter
 * and its progress bar are simply reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class SuperMonkeyBonusTrigger : CustomMechanics
{
    public CustomBonusPoints _cbp;
    public int _pointsForTrigger;

    private int _lastPointsFromYou;

    /// <summary>
    /// Static, so the value outlives any single instance and is shared by all of them.
    /// </summary>
    public static int _currentPoints { get; private set; }

    public event System.Action<int, int, bool, bool> _onGiveIdleSocialPoints;

    protected override void Init()
    {
        // Range with int bounds excludes the maximum, so the meter starts between 0 and 15.
        _currentPoints = UnityEngine.Random.Range(0, 16);
        if (!SlotMachine.instance._simulatorSkipLogs)
        {
            FC.Debug.Log("BonusTrigger: starting points=" + _currentPoints);
        }

        _model.OnEndOfSpin += OnEndOfSpin;

        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;

        // The bonus-points component calls back through these to add idle points, cap gifts and
        // ask whether the meter is full.
        _cbp._onGiveIdleSocialPoints += OnGiveIdleSocialPoints;
        _cbp._MaxPointsToGive += MaxPointsToGive;
        _cbp._checkIfBonusIsReady += CheckIfBonusIsReady;
    }

    public override void Unload()
    {
        _model.OnEndOfSpin -= OnEndOfSpin;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;

        _cbp._onGiveIdleSocialPoints -= OnGiveIdleSocialPoints;
        _cbp._MaxPointsToGive -= MaxPointsToGive;
        _cbp._checkIfBonusIsReady -= CheckIfBonusIsReady;
    }

    private void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        // Waits 0.2 seconds before adding points; credits are topped up first because reaching the
        // trigger with zero credits only resets the meter.
        UnityAction forceBonus = delegate {
            HelperMethods.CallAfterDelay(delegate {
                if (_cbp._credits == 0)
                {
                    _cbp.GiveDebugCredits(1000);
                }

                // Leaves the meter one point short, e.g. trigger 20 and current 5 gives 14 points
                // for a total of 19.
                OnGiveIdleSocialPoints(0, _pointsForTrigger - _currentPoints - 1);
            }, 0.2f, false);

            h.ForceCustom(() => _cbp._lastPoints > 0, false);
        };

        buttons.Add(debug.AddButton("Bonus Game", forceBonus, true, OptionsScreenDebugButtons.Visiblity.Both));

        buttons.Add(debug.AddButton("Bonus Game\nForce Goal", delegate {
            SuperMonkeyBonus3d._forceWin = true;
            forceBonus();
        }, true, OptionsScreenDebugButtons.Visiblity.Both));

        buttons.Add(debug.AddButton("Bonus Game\nForce Goal All", delegate {
            SuperMonkeyBonus3d._forceWinAll = true;
            forceBonus();
        }, true, OptionsScreenDebugButtons.Visiblity.Both));

        buttons.Add(debug.AddButton("Bonus Points", delegate {
            h.ForceCustom(() => _cbp._lastPoints > 0, false);
            DebugButtonsHandler.Hide();
        }, true, OptionsScreenDebugButtons.Visiblity.Both));
        
        buttons.Add(debug.AddButton("Bonus Game - Idle", delegate {
            Sidebar.instance.AddOnHideCallback((WindowV2 window) => {
                HelperMethods.CallAfterDelay(delegate {
                    if (_cbp._credits == 0)
                    {
                        _cbp.GiveDebugCredits(1000);
                    }

                    // Gives exactly the remaining points, so the meter reaches the trigger.
                    OnGiveIdleSocialPoints(0, _pointsForTrigger - _currentPoints);
                }, 0.2f, false);
            });
        }, true, OptionsScreenDebugButtons.Visiblity.Both));
    }

    public float GetProgressPercent()
    {
        // When this spin won the bonus, OnEndOfSpin has already zeroed the points, so the bar is
        // reported full rather than empty.
        if (_model._currentSpinResultSummary.WonBonusGame())
        {
            return 1f;
        }

        return ((float)_currentPoints / _pointsForTrigger);
    }

    public void ResetCurrentPoints()
    {
        _currentPoints = 0;
    }

    public void OnTriggeredBonusGame()
    {
        if (!SlotMachine.instance._simulatorSkipLogs)
        {
            FC.Debug.Log("BonusTrigger: resetting points to 0");
        }
        _currentPoints = 0;
    }

    private void OnEndOfSpin()
    {
        // Cleared first so a spin carrying no point data leaves it at zero.
        _lastPointsFromYou = 0;

        SpinResultSummary summary = _model._currentSpinResultSummary;
        if (summary.TryGetMechanicData<int>(CustomBonusPoints.POINTS_KEY, out _lastPointsFromYou))
        {
            _currentPoints += _lastPointsFromYou;
            if (!SlotMachine.instance._simulatorSkipLogs)
            {
                FC.Debug.Log("BonusTrigger: adding points=" + _lastPointsFromYou + ", currentPoints=" + _currentPoints);
            }
        }

        // Checked even when this spin added nothing, and only when the summary's special spin
        // count is zero; otherwise a full meter waits for a later spin.
        if (_currentPoints >= _pointsForTrigger && summary._specialSpins == 0)
        {
            if (_cbp._credits <= 0)
            {
                if (!SlotMachine.instance._simulatorSkipLogs)
                {
                    FC.Debug.Log("BonusTrigger: no score, so resetting bar");
                }
                ResetCurrentPoints();
                SuperMonkeyBonusTriggerView.instance._bonusProgressBar.UpdateViewInstant(0, false, true);
            }
            else
            {
                // Marks the summary so this spin yields one minigame play.
                summary._minigamePlays = 1;

                // start resetting now instead of waiting for the client to call OnTriggeredBonusGame
                ResetCurrentPoints();
                if (!SlotMachine.instance._simulatorSkipLogs)
                {
                    FC.Debug.Log("BonusTrigger: triggered! resetting points to 0");
                }
            }
        }
    }

    private void OnGiveIdleSocialPoints(int playerId, int points)
    {
        // Clamped to the remaining gap: trigger 20, current 17 and 10 offered gives 3, reaching
        // exactly 20.
        points = Mathf.Min(MaxPointsToGive(), points);

        _currentPoints += points;
        if (!SlotMachine.instance._simulatorSkipLogs)
        {
            FC.Debug.Log("BonusTrigger: adding idle social points=" + points + ", currentPoints=" + _currentPoints);
        }

        bool didStartMinigame = false;
        // Unlike the end-of-spin path, a trigger here leaves the points in place and only reports
        // through the flag that the minigame starts.
        if (_currentPoints >= _pointsForTrigger)
        {
            if (_cbp._credits <= 0)
            {
                ResetCurrentPoints();
                SuperMonkeyBonusTriggerView.instance._bonusProgressBar.UpdateViewInstant(0, false, true);
            }
            else
            {
                didStartMinigame = true;
            }
        }

        // Listeners receive the clamped amount, not the amount offered.
        _onGiveIdleSocialPoints(playerId, points, didStartMinigame, true);
    }

    private int MaxPointsToGive()
    {
        // Points still needed to reach the trigger; the bonus-points component reads it through
        // its callback.
        return _pointsForTrigger - _currentPoints;
    }

    private bool CheckIfBonusIsReady()
    {
        return (_currentPoints >= _pointsForTrigger);
    }
}
