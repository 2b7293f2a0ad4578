using System;

/// <summary>
/// Invites friends to the game by e-mail or text message.
/// </summary>
public static class InviteFriends
{
	public static void EmailFriendButtonPressed()
	{
		throw new NotImplementedException();
	}

	public static void TextFriendButtonPressed()
	{
		throw new NotImplementedException();
	}
}
