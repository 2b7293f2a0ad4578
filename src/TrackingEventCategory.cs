/// <summary>
/// Ten lowercase category values for tracked events, from ads to settings.
/// </summary>
public enum TrackingEventCategory
{
	ads,
	channel,
	collect,
	debug,
	dialog,
	feature,
	ftue,
	purchase,
	session,
	settings,
}
