/// <summary>
/// Eight lowercase tracking values, from button to vippromo, for tracked events.
/// </summary>
public enum TrackingEventSub2
{
	button,
	level_up,
	music,
	options,
	purchase,
	rate_us,
	sound,
	vippromo,
}
