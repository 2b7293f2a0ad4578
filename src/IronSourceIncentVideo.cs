/*
 * Runs a watch-to-earn rewarded video flow on top of the IronSource SDK. Init hooks the SDK's
 * rewarded video events, and most handlers only log. IsVideoAllowed gates access using the _w2e
 * tuning list, where index 0 is the coin reward, 1 the cooldown in minutes and 2 the daily cap,
 * together with persisted player data. On a reward event, GiveReward credits coins, updates the
 * counters, saves, uploads a tracking event and shows a dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FC;
using CodeStage.AntiCheat.ObscuredTypes;
using Debug = FC.Debug;

public static class IronSourceIncentVideo
{
	/// <summary>
	/// Each call adds every handler again, so calling this twice would handle each event twice.
	/// </summary>
	public static void Init()
	{
		IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
		IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
		IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
	}

	public static float GetRewardAmount() {
		return TuningDataManager._data._w2e[0];
	}

	/// <summary>
	/// Checks in order: under-age player, a missing or non-positive reward, the cooldown since the
	/// last video, and the daily cap. The first check that fails returns false.
	/// </summary>
	public static bool IsVideoAllowed() {
		PersistedData pd = DataPersister.instance._data;
		List<ObscuredFloat> l = TuningDataManager._data._w2e;
		if( pd.IsUnderAge() ) {
			Debug.Log("IronSourceIncentVideo.Watch2Earn disabled, under age");
			return false;
		}
		
		if( l == null || l.Count == 0 || l[0] <= 0 ) {
			Debug.Log("IronSourceIncentVideo.Watch2Earn disabled, no tuning");
			return false;
		}

		DateTime lastTime = pd._w2eLast;
		// Applies only when a positive cooldown is tuned and a last-watch time is set. For
		// example, with a 30-minute cooldown and a video 12 minutes ago, it logs 18.00 minutes to
		// wait and returns false.
		if( l[1] > 0 && HelperMethods.IsSet(lastTime) ) {
			if( ServerTimeManager.instance.GetServerTimeUtcNow().Subtract(lastTime).TotalMinutes < l[1] ) {
				Debug.Log("IronSourceIncentVideo.Watch2Earn disabled, cooldown. last=" + lastTime + ", minutesToWait=" + (l[1] - ServerTimeManager.instance.GetServerTimeUtcNow().Subtract(lastTime).TotalMinutes).ToString("N2"));
				return false;
			}
		}

		// Resetting first means a count left from a previous day does not block today. With a cap
		// of 5, the fifth video of the day disables further ones.
		pd.ResetWatchToEarnDayCounterIfNewDay();
		if( pd._w2eDayCnt >= l[2] ) {
			Debug.Log("IronSourceIncentVideo.Watch2Earn disabled, hit max per day. cnt=" + pd._w2eDayCnt);
			return false;
		}

		Debug.Log("IronSourceIncentVideo.Watch2Earn enabled");
		return true;
	}
	
	public static void ShowIncentVideo()
	{
        Debug.Log("IronSourceIncentVideo.ShowIncentVideo");
        IronSource.Agent.showRewardedVideo();
	}


	static void RewardedVideoAdShowFailedEvent(IronSourceError error)
	{
		Debug.Log("IronSourceAds.RewardedVideoAdShowFailedEvent: code=" + error.getCode() + " errorCode=" + error.getErrorCode() + " desc=" + error.getDescription());
	}

	static void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
	{
		Debug.Log("IronSourceAds.RewardedVideoAdRewardedEvent: placement=" + placement.getPlacementName() + " adReward=" + placement.getRewardName() + " adAmount=" + placement.getRewardAmount() + " ourCoinReward=" + TuningDataManager._data._w2e[0]);
		TrackingEvent te = new TrackingEvent(TrackingEventCategory.ads, TrackingEventType.ad) { sub1 = TrackingEventSub1.incent_video, sub3 = placement.getPlacementName(), sub4 = placement.getRewardName(), sub5 = placement.getRewardAmount().ToString(), cnt = 1, success = true };
		// A static class cannot run coroutines, so Brain hosts the reward coroutine.
		Brain.instance.StartCoroutine(GiveReward(te));
	}

	private static IEnumerator GiveReward(TrackingEvent te) {
		//Give initial delay before rewarding. just to see some action on the IAP screen before converting to text. 
		yield return new WaitForSeconds(0.15f);
		ObscuredFloat coins = TuningDataManager._data._w2e[0];
		Brain.instance._credits.AddCredits(coins, false, CreditBalanceModel.Giver.SlotMachineWin, 0);

		//Update data
		PersistedData pd = DataPersister.instance._data;
		// Reset again, because the day may have changed between the availability check and the
		// reward.
		pd.ResetWatchToEarnDayCounterIfNewDay();
		pd._w2eDayCnt++;
		// The cooldown and the day's count run from this video.
		pd._w2eLast = ServerTimeManager.instance.GetServerTimeUtcNow();
		// Refreshes the watch-to-earn state only while the IAP screen is displayed.
		if( IAPScreenV2.instance != null && IAPScreenV2.instance._isShown ) {
			IAPScreenV2.instance.SetWatchToEarnStatus();
		}
		DataPersister.instance.SaveData();

		Debug.Log("IronSourceAds.GiveReward: coins=" + coins.ToString("N0") + " dayCnt=" + pd._w2eDayCnt);
		if( te != null ) {
			// Adding 0.5 before the cast rounds to the nearest whole coin. For example, 49.6
			// becomes 50.
			te.coin_source = (ulong)(TuningDataManager._data._w2e[0] + 0.5f);
			TrackingEngine.UploadEvent(te);
		}
		yield return UiManager.instance.ShowRewardDialog("Thanks For Watching!", coins, true);
	}
	
	static void RewardedVideoAdEndedEvent()
	{
		Debug.Log("IronSourceAds.RewardedVideoAdEndedEvent");
	}
	
	static void RewardedVideoAdStartedEvent()
	{
		Debug.Log("IronSourceAds.RewardedVideoAdStartedEvent");
	}
	
	static void RewardedVideoAvailabilityChangedEvent(bool status)
	{
		Debug.Log("IronSourceAds.RewardedVideoAvailabilityChangedEvent: " + status);
	}
	
	static void RewardedVideoAdClosedEvent()
	{
		Debug.Log("IronSourceAds.RewardedVideoAdClosedEvent");
	}
	
	static void RewardedVideoAdOpenedEvent()
	{
		Debug.Log("IronSourceAds.RewardedVideoAdOpenedEvent");
	}
}
