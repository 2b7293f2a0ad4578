// Stand-in for the Pushwoosh SDK for Unity's Pushwoosh (the SDK is not part of this project): there is
// no push service here; local notifications are kept in a list and every call is recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Pushwoosh
{
    public delegate void RegistrationSuccessHandler(string token);

    public delegate void RegistrationErrorHandler(string error);

    public static string ApplicationCode;

    public static string GcmProjectNumber;

    static Pushwoosh instance;

    /// <summary>Stand-in control: every call made on the SDK, in order, as text.</summary>
    public static readonly List<string> StandInCalls = new List<string>();

    /// <summary>Stand-in control: the local notifications scheduled and not cleared: message and seconds from scheduling.</summary>
    public static readonly List<KeyValuePair<string, int>> StandInLocalNotifications = new List<KeyValuePair<string, int>>();

    /// <summary>Stand-in control: the badge number last set.</summary>
    public static int StandInBadgeNumber;

    string _launchNotification;

    Pushwoosh()
    {
        HWID = Guid.NewGuid().ToString("N");
    }

    public static Pushwoosh Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new Pushwoosh();
            }
            return instance;
        }
    }

    public event RegistrationSuccessHandler OnRegisteredForPushNotifications;

    public event RegistrationErrorHandler OnFailedToRegisteredForPushNotifications;

    /// <summary>The device id for push, made once per run.</summary>
    public string HWID { get; private set; }

    static void Record(string call)
    {
        StandInCalls.Add(call);
        Debug.Log("Pushwoosh (stand-in): " + call);
    }

    /// <summary>There is no push service to register with, so registration fails at once.</summary>
    public void RegisterForPushNotifications()
    {
        Record("RegisterForPushNotifications");
        OnFailedToRegisteredForPushNotifications?.Invoke("no push service in the stand-in");
    }

    public void UnregisterForPushNotifications()
    {
        Record("UnregisterForPushNotifications");
    }

    public void ScheduleLocalNotification(string text, int seconds)
    {
        Record("ScheduleLocalNotification(\"" + text + "\", " + seconds + ")");
        StandInLocalNotifications.Add(new KeyValuePair<string, int>(text, seconds));
    }

    public void ClearLocalNotifications()
    {
        Record("ClearLocalNotifications");
        StandInLocalNotifications.Clear();
    }

    public void ClearNotificationCenter()
    {
        Record("ClearNotificationCenter");
    }

    public void SetBadgeNumber(int number)
    {
        Record("SetBadgeNumber(" + number + ")");
        StandInBadgeNumber = number;
    }

    public string GetLaunchNotification()
    {
        return _launchNotification;
    }

    public void ClearLaunchNotification()
    {
        Record("ClearLaunchNotification");
        _launchNotification = null;
    }
}
