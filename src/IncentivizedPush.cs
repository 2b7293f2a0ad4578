/// <summary>
/// The incentivized push-notification offer; its status is kept in the save log.
/// </summary>
public class IncentivizedPush
{
	public enum IncentivizedPushStatus
	{
		// a new log has not answered the offer yet
		None,
		Connected,
		Yes
	}
}
