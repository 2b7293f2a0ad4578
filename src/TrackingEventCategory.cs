public enum TrackingEventCategory
{
	ads,
	channel,
	collect,
	debug,
	dialog,
	ftue,
	purchase,
	session,
	settings,
}
