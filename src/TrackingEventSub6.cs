/// <summary>
/// Five lowercase result values for tracking: click, fail, off, on, success.
/// </summary>
public enum TrackingEventSub6
{
	click,
	fail,
	off,
	on,
	success,
}
