// Stand-in for the AppsFlyer SDK for Unity's AppsFlyer (the SDK is not part of this project): events
// are kept in a list and written to the log instead of being sent.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    /// <summary>Stand-in control: every rich event tracked so far, in order, with a copy of its values.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> StandInTrackedEvents =
        new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Dictionary<string, string> values = eventValues == null ? new Dictionary<string, string>() : new Dictionary<string, string>(eventValues);
        StandInTrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, values));

        List<string> pairs = new List<string>();
        foreach (KeyValuePair<string, string> pair in values)
        {
            pairs.Add(pair.Key + "=" + pair.Value);
        }
        Debug.Log("AppsFlyer (stand-in): trackRichEvent " + eventName + " {" + string.Join(", ", pairs) + "}");
    }
}
