/// <summary>
/// The window of the player's free gifts; the one open is known to the windows that close it
/// along with themselves.
/// </summary>
public class GiftBoxWindow : WindowV2
{
	public static GiftBoxWindow instance;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
