using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bonus meter theme's fruit: the bonus credit symbols of a spin's wins (CustomBonusPoints) fall
/// from their reels into the bonus credits beside the meter, each adding its share (its reel's
/// credits times the bet) as it lands.
/// </summary>
public class SuperMonkeyBallFruitFall : MonoBehaviour
{
	public Projectiles _fruitSpew;

	/// <summary>
	/// Seconds between the falls of a spin's fruit.
	/// </summary>
	public float _fallInterval = 0.15f;

	public bool ShoudlRunView()
	{
		double credits;
		return SlotMachine.instance._model._currentSpinResultSummary.TryGetMechanicData(CustomBonusPoints.CREDITS_KEY, out credits) && credits > 0d;
	}

	public IEnumerator OnReelsStopBlocking()
	{
		SlotMachineModel model = SlotMachine.instance._model;
		CustomBonusPoints cbp = model.GetCustomMechanics<CustomBonusPoints>();
		SpinResultSummary summary = model._currentSpinResultSummary;
		double spinCredits;
		Dictionary<int, CustomBonusProgressSymbol> symbols;
		if (!summary.TryGetMechanicData(CustomBonusPoints.CREDITS_KEY, out spinCredits) || !summary.TryGetMechanicData(CustomBonusPoints.POINTS_SYMBOLS, out symbols))
		{
			yield break;
		}

		// The spin's credits are already in the total: the text starts from what was there before.
		TextBoxProxy text = SuperMonkeyBonusTriggerView.instance._creditsText;
		double shown = cbp._credits - spinCredits;
		text.text = shown.ToString("N0");
		int fruit = 0;
		foreach (CustomBonusProgressSymbol symbol in symbols.Values)
		{
			if (symbol._type != CustomBonusProgressSymbolType.BonusCredits)
			{
				continue;
			}
			double share = cbp._pointsPerSymbol[symbol._position._reel] * model._lastBetAmount;
			Vector3 from = ReelManagerView.instance.GetSymbols(symbol._position._reel)[symbol._position._position].transform.position;
			_fruitSpew.Emit(from, text.transform.position, new Projectiles.EmitParams().SetDelay(_fallInterval * fruit).OnHit(() =>
			{
				shown += share;
				text.text = shown.ToString("N0");
			}));
			fruit++;
		}
		ZENLANIX.Debug.LogFormat("SuperMonkeyBallFruitFall: {0} fruit fall into the bonus credits, {1} to {2}", fruit, shown, cbp._credits);
		yield return new WaitForSeconds(_fallInterval * fruit + _fruitSpew._flightTime);
	}
}
