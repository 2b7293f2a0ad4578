/// <summary>
/// Six lowercase tracking values, such as show, close, rate and sms.
/// </summary>
public enum TrackingEventSub5
{
	close,
	email,
	facebook,
	rate,
	show,
	sms,
}
