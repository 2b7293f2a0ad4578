/// <summary>
/// Eleven lowercase event type values for tracking, from ad to trophy_cards.
/// </summary>
public enum TrackingEventType
{
	ad,
	client_perf,
	coin_store,
	daily_challenge,
	error,
	level_up,
	load_theme,
	lobby,
	mastery_stars,
	promo,
	trophy_cards,
}
