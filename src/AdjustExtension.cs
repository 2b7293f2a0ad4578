using System;
using UnityEngine;
using System.Linq;
using System.Security.Cryptography;

/// <summary>
/// This file contains AdjustExtension class, Utility class that
/// provides multiple entry point to communicate with Adjust plugin
/// as well as Adjust event token listing
/// </summary>
public static class AdjustExtension
{
	/// <summary>
	/// Using the Android context (gotten from Unity), the AdvertisingId is retrieved.
	/// </summary>
	/// <value>The advertising identifier.</value>
	public static string AdvertisingId
	{
		// Asks Google Play services for the advertising id through the Unity activity; this only
		// works on an Android device with Play services.
		get
		{
			try
			{
				var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				var unityActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
				var googlePlayClientClass = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
				var advertisingInfo = googlePlayClientClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", unityActivity);
				return advertisingInfo.Call<string>("getId").ToString();
			}
			catch (Exception ex)
			{
				// Any Java bridge failure, including running off Android, yields null, so callers
				// must handle a missing id.
				return null;
			}
		}
	}

	/// <summary>
	/// Using the Android context (gotten from Unity), the AndroidId is retrieved.
	/// </summary>
	/// <value>The android identifier.</value>
	public static string AndroidId
	{
		// Reads Settings.Secure "android_id" through the activity's content resolver.
		get
		{
			try
			{
				var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				var unityActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
				var contentResolver = unityActivity.Call<AndroidJavaObject>("getContentResolver");
				var secureSettings = new AndroidJavaObject("android.provider.Settings$Secure");
				return secureSettings.CallStatic<string>("getString", contentResolver, "android_id");
			}
			catch (Exception ex)
			{
				// Returns null on any failure, the same contract as AdvertisingId.
				return null;
			}
		}
	}

	#region Event tokens
	/// <summary>
	/// Values are grouped in hundreds by category (spins 1xx, levels 2xx, bet levels 3xx); append
	/// new entries inside their band so existing numbers do not shift.
	/// </summary>
	public enum EventTokenIndex
	{
		revenue,

		spin1 = 100,
		spin10 = 101,
		spin20 = 102,
		spin50 = 103,
		spin100 = 104,
		level2 = 200,
		level3 = 201,
		level5 = 202,
		level7 = 203,
		level10 = 204,
		level15 = 205,
		level20 = 206,
		betlevel1 = 300,
		betlevel2 = 301,
		betlevel3 = 302,
		betlevel4 = 303,
		betlevel5 = 304,
	}

	#endregion
}
