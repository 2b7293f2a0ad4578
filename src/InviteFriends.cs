using System;

/// <summary>
/// Invites friends to the game by e-mail or text message, through the device's composers.
/// </summary>
public static class InviteFriends
{
	const string SUBJECT = "Come play slots with me!";

	const string MESSAGE = "I'm spinning the reels in Magic Bonus Casino. Join me and get free coins to start!";

	public static void EmailFriendButtonPressed()
	{
		EtceteraAndroid.showEmailComposer(string.Empty, SUBJECT, MESSAGE, false);
	}

	public static void TextFriendButtonPressed()
	{
		EtceteraAndroid.showSMSComposer(MESSAGE);
	}
}
