// Stand-in for Prime31's Etcetera plugin for Android, EtceteraAndroid (the plugin is not part of this
// project): there is no Android UI here, so each call is only written to the log.
using UnityEngine;

public static class EtceteraAndroid
{
    public static void openReviewPageInPlayStore(bool maybeLater)
    {
        Debug.Log("EtceteraAndroid (stand-in): openReviewPageInPlayStore maybeLater=" + maybeLater);
    }

    public static void showAlert(string title, string message, string positiveButton)
    {
        Debug.Log("EtceteraAndroid (stand-in): showAlert title=\"" + title + "\" message=\"" + message + "\" button=\"" + positiveButton + "\"");
    }

    public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
    {
        Debug.Log("EtceteraAndroid (stand-in): showEmailComposer to=" + toAddress + " subject=\"" + subject + "\" html=" + isHTML + " body=\"" + text + "\"");
    }

    public static void showSMSComposer(string body)
    {
        Debug.Log("EtceteraAndroid (stand-in): showSMSComposer body=\"" + body + "\"");
    }
}
