/// <summary>
/// One analytics event: its category and type, and the values the caller fills in. TrackingEngine
/// sends it to the server as JSON (public fields, enums by name; values not given stay null or
/// zero).
/// </summary>
public class TrackingEvent
{
	public enum Interaction
	{
		click,
		collect,
		view,
	}

	public TrackingEventCategory category;
	public TrackingEventType? type;

	public TrackingEventSub1? sub1;
	public TrackingEventSub2? sub2;
	public string sub3;
	public string sub4;
	public string sub5;
	public string sub6;

	public double val;
	public double val2;
	public double cnt;
	public double secs;
	public string txt_val;
	public bool success;

	public string action;
	public string interaction;
	public string promo;
	public string store;
	public string segment;
	public string refer;
	public string sku;
	public double usd;
	public double discount;
	public string mmpName;
	public string machine;
	/// <summary>Sent from a test (sandbox) purchase or an admin.</summary>
	public bool dev;

	public int level;
	public ulong coin_source;
	public ulong gem_source;
	public ulong exp_source;
	public ulong key_source;
	public ulong vip_exp_source;

	public string AdjustDeviceId;
	public string AndroidId;

	public TrackingEvent(TrackingEventCategory category)
	{
		this.category = category;
	}

	public TrackingEvent(TrackingEventCategory category, TrackingEventType type)
	{
		this.category = category;
		this.type = type;
	}
}
