/// <summary>
/// The gold pass offer; the lobby shows its button while the offer is on and the player has no pass.
/// </summary>
public class GoldPassDialog : WindowV2
{
	public static bool _goldPassOn;
}
