using System;
using Facebook.Unity;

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

	public static void FacebookLogin(Action<string, string> onConnected, Action<string> onError, bool silent = false)
	{
		throw new NotImplementedException();
	}

	/// <summary>The address of a Facebook user's profile picture, square or large.</summary>
	public static string GetFacebookPicFilename(string facebookId, bool large)
	{
		return "https://graph.facebook.com/" + facebookId + "/picture?type=" + (large ? "large" : "square");
	}

	public static void GiveConnectReward()
	{
		throw new NotImplementedException();
	}

	public static void SetPortraitEnabled()
	{
		throw new NotImplementedException();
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
