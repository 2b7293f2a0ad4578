/// <summary>
/// An enum whose only value so far is Facebook.
/// </summary>
public enum SocialNetworkType
{
	Facebook,
}
