/*
 * Raises payouts just before the model picks the best result on each payline. The handler first
 * lets any WildsMultiplier mechanic apply its multiplier, passing the free-spin count. Then, while
 * free spins are running or have been won, and only if the extra multiplier is positive, it scales
 * the scatter results and every non-null payline list. Init subscribes to the model event and
 * Unload removes that subscription, so the two calls must be paired.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class ConsistentWildMultipliers : CustomMechanics
{
    public float _extraFreeSpinsMultiplier;

    WildsMultiplier _wildsMultiplier;

    protected override void Init()
    {
        _wildsMultiplier = _model.GetCustomMechanics<WildsMultiplier>();
        _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
    }

    public override void Unload()
    {
        _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
    }

    private void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
    {
        if (_wildsMultiplier != null)
        {
            _wildsMultiplier.ApplyMultiplier(rawSpinResults, _model._numFreeSpins);
        }

        if (_model._isFreeSpinningOrWonFreeSpins && _extraFreeSpinsMultiplier > 0)
        {
            ApplyExtra(rawSpinResults._scatter);
            for (int i = 0, iLen = rawSpinResults._paylines.Count; i < iLen; i++)
            {
                List<PaylineResult> res = rawSpinResults._paylines[i];
                if (res != null)
                {
                    ApplyExtra(res);
                }
            }
        }     
    }

    private void ApplyExtra(List<PaylineResult> res)
    {
        for (int j = 0; j < res.Count; j++)
        {
            PaylineResult paylineResult = res[j];
            paylineResult._payOut *= _extraFreeSpinsMultiplier;
            // The integer multiplier uses the truncated factor, so a factor of 1.5 multiplies
            // _payOut by 1.5 but _multiplier by 1.
            paylineResult._multiplier *= (int)_extraFreeSpinsMultiplier;
        }
    }
}
