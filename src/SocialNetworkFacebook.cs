using System;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The player's Facebook connection.
/// </summary>
public static class SocialNetworkFacebook
{
	public static bool _loggedIn = false;

	/// <summary>
	/// Raised when the player's Facebook account connects.
	/// </summary>
	public static event Action _onFbConnected;

	/// <summary>
	/// Logs the player in to Facebook (silent: no dialog of the game's own on failure): connected,
	/// the player's Facebook id is kept and onConnected told (with the first name, which comes with
	/// the profile and is empty here); otherwise onError is told why. An under-age player may not
	/// connect.
	/// </summary>
	public static void FacebookLogin(Action<string, string> onConnected, Action<string> onError, bool silent = false)
	{
		FC.Debug.Log("SocialNetworkFacebook.FacebookLogin" + (silent ? " (silent)" : string.Empty));
		if (DataPersister.instance._data.IsUnderAge())
		{
			if (onError != null)
			{
				onError("under age");
			}
			return;
		}

		FB.LogInWithReadPermissions(new[] { "public_profile" }, result =>
		{
			if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
			{
				string error = !string.IsNullOrEmpty(result.Error) ? result.Error : "cancelled";
				FC.Debug.Log("SocialNetworkFacebook.FacebookLogin: not connected: " + error);
				if (onError != null)
				{
					onError(error);
				}
				return;
			}

			_loggedIn = true;
			DataPersister.instance._data.fbUserId = result.AccessToken.UserId;
			FC.Debug.Log("SocialNetworkFacebook.FacebookLogin: connected " + result.AccessToken.UserId);
			if (_onFbConnected != null)
			{
				_onFbConnected();
			}
			if (onConnected != null)
			{
				onConnected(string.Empty, result.AccessToken.UserId);
			}
		});
	}

	/// <summary>The address of a Facebook user's profile picture, square or large.</summary>
	public static string GetFacebookPicFilename(string facebookId, bool large)
	{
		return "https://graph.facebook.com/" + facebookId + "/picture?type=" + (large ? "large" : "square");
	}

	/// <summary>
	/// The connect reward (the tuning's coins) to a connected player, once per player.
	/// </summary>
	public static void GiveConnectReward()
	{
		if (!_loggedIn && !FB.IsLoggedIn)
		{
			FC.Debug.Log("SocialNetworkFacebook.GiveConnectReward: not connected, no reward");
			return;
		}
		if (Tracking.IsObjectiveComplete(TrackingObjective.FacebookConnected) || TuningDataManager._data == null)
		{
			return;
		}

		double coins = TuningDataManager._data._fbcr;
		Tracking.CompleteObjective(TrackingObjective.FacebookConnected, coins);
		Brain.instance._credits.AddCredits(coins, true, CreditBalanceModel.Giver.Other);
		FC.Debug.Log("SocialNetworkFacebook.GiveConnectReward: " + coins.ToString("N0") + " coins");
	}

	/// <summary>
	/// The screen may turn to portrait (for the system's own screens opened next, such as the
	/// mail composer).
	/// </summary>
	public static void SetPortraitEnabled()
	{
		Screen.autorotateToPortrait = true;
	}

	/// <summary>
	/// The player's age was set: an under-age player may not stay connected to Facebook.
	/// </summary>
	public static void OnSetAge()
	{
		if (_loggedIn && DataPersister.instance._data.IsUnderAge())
		{
			FC.Debug.Log("SocialNetworkFacebook.OnSetAge: under age, Facebook disconnected");
			_loggedIn = false;
		}
	}

	/// <summary>
	/// Back from the background: the login state is taken again from the Facebook SDK, since the
	/// session may have ended meanwhile.
	/// </summary>
	public static void OnResumeFromPause()
	{
		_loggedIn = FB.IsLoggedIn;
	}
}
