// Stand-in for the IronSource SDK for Unity's IronSource agent (the SDK is not part of this project).
using UnityEngine;

/// <summary>
/// The ad agent. No rewarded video is available until the host makes one with
/// StandInMakeVideoAvailable. Showing an available video plays it through at once: opened, started,
/// ended, rewarded and closed are raised in that order, and the video is used up. Showing with no
/// video available raises show-failed.
/// </summary>
public class IronSource
{
    static readonly IronSource agent = new IronSource();

    bool _videoAvailable;
    IronSourcePlacement _placement;

    IronSource()
    {
    }

    public static IronSource Agent
    {
        get { return agent; }
    }

    /// <summary>
    /// Stand-in control for the host and tests: makes a rewarded video available (or takes it away)
    /// and raises onRewardedVideoAvailabilityChangedEvent. The placement named here is the one a
    /// shown video rewards.
    /// </summary>
    public static void StandInMakeVideoAvailable(bool available, string placementName = "DefaultRewardedVideo",
        string rewardName = "Virtual Item", int rewardAmount = 1)
    {
        agent._videoAvailable = available;
        agent._placement = available ? new IronSourcePlacement(placementName, rewardName, rewardAmount) : null;
        Debug.Log("IronSource (stand-in): rewarded video available=" + available);
        IronSourceEvents.RaiseRewardedVideoAvailabilityChanged(available);
    }

    /// <summary>The app's pause state; no ad plays in the background here, so there is nothing to hold.</summary>
    public void onApplicationPause(bool isPaused)
    {
    }

    public void showRewardedVideo()
    {
        if (!_videoAvailable)
        {
            Debug.Log("IronSource (stand-in): showRewardedVideo with no video available");
            IronSourceEvents.RaiseRewardedVideoAdShowFailed(new IronSourceError(509, "Show Fail - No ads to show"));
            return;
        }

        IronSourcePlacement placement = _placement;
        _videoAvailable = false;
        _placement = null;
        Debug.Log("IronSource (stand-in): showRewardedVideo placement=" + placement.getPlacementName());
        IronSourceEvents.RaiseRewardedVideoAdOpened();
        IronSourceEvents.RaiseRewardedVideoAdStarted();
        IronSourceEvents.RaiseRewardedVideoAdEnded();
        IronSourceEvents.RaiseRewardedVideoAdRewarded(placement);
        IronSourceEvents.RaiseRewardedVideoAdClosed();
        // The video has been watched, so none is available until the host makes another one.
        IronSourceEvents.RaiseRewardedVideoAvailabilityChanged(false);
    }
}
