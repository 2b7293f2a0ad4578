// Stand-in for Prime31's EtceteraAndroidManager (the plugin is not part of this project): the events
// the game subscribes to. No Android dialog is shown here, so nothing raises them.
using System;

public static class EtceteraAndroidManager
{
    public static event Action askForReviewWillOpenMarketEvent;

    public static event Action<string> alertButtonClickedEvent;

    public static event Action alertCancelledEvent;
}
