// Stand-in for the IronSource SDK for Unity's IronSourceEvents (the SDK is not part of this project).
using System;

/// <summary>The rewarded-video events; the stand-in agent (IronSource) raises them.</summary>
public static class IronSourceEvents
{
    /// <summary>
    /// This stub has only the rewarded-video events. The SDK's IronSourceEvents also carries
    /// interstitial and banner events.
    /// </summary>
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;

    public static event Action onRewardedVideoAdOpenedEvent;

    public static event Action onRewardedVideoAdStartedEvent;

    public static event Action onRewardedVideoAdEndedEvent;

    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;

    public static event Action onRewardedVideoAdClosedEvent;

    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void RaiseRewardedVideoAvailabilityChanged(bool available)
    {
        onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    }

    internal static void RaiseRewardedVideoAdOpened()
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
    }

    internal static void RaiseRewardedVideoAdStarted()
    {
        onRewardedVideoAdStartedEvent?.Invoke();
    }

    internal static void RaiseRewardedVideoAdEnded()
    {
        onRewardedVideoAdEndedEvent?.Invoke();
    }

    internal static void RaiseRewardedVideoAdRewarded(IronSourcePlacement placement)
    {
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
    }

    internal static void RaiseRewardedVideoAdClosed()
    {
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void RaiseRewardedVideoAdShowFailed(IronSourceError error)
    {
        onRewardedVideoAdShowFailedEvent?.Invoke(error);
    }
}
