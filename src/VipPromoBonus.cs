/*
 * Polls about every two seconds of unscaled time for a claimable VIP promo reward, and asks the UI
 * manager to show the reward dialog when one is ready.
 */
using System;
using UnityEngine;

public class VipPromoBonus : MonoBehaviour
{
	private float _lastCheck;

	private void Awake()
	{
		DataPersister.instance.AddOnDataLoadedCallback(new Action<PersistedData>(this.DataLoaded));
	}

	private void DataLoaded(PersistedData data)
	{
	}

	private void Update()
	{
		// Unscaled time keeps checks running while timeScale is 0; since _lastCheck starts at 0,
		// the first check waits until more than 2 seconds have passed.
		if (Time.unscaledTime - this._lastCheck > 2f)
		{
			this.CheckForPromoReward();
			this._lastCheck = Time.unscaledTime;
		}
	}

	public void CheckForPromoReward()
	{
		if (!Brain.FullyLoaded || IAPManager.instance == null || !IAPManager.instance._gotTuningData)
		{
			return;
		}
		VipManagerModel vipManagerModel = Brain.instance._vipManagerModel;
		if (!vipManagerModel._promoActive)
		{
			return;
		}
		if (vipManagerModel.PromoCanClaimReward())
		{
			this.ShowRewardDialog();
		}
	}

	private void ShowRewardDialog()
	{
		if (Brain.FullyLoaded && IAPManager.instance._gotTuningData)
		{
			UiManager.instance.ShowVipPromoReward();
		}
	}
}
