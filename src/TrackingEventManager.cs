using System.Collections.Generic;

/// <summary>
/// Holds the tracking events that need not go at once and sends them together: once the game is
/// fully loaded, whenever enough have gathered, and on SendNow (when the app is paused or quits).
/// </summary>
public static class TrackingEventManager
{
	/// <summary>Pending events are sent once this many have gathered.</summary>
	private const int MAX_PENDING_EVENTS = 20;

	private static readonly List<TrackingEvent> _pending = new List<TrackingEvent>();
	private static bool _fullyLoaded = false;

	/// <summary>
	/// Queues the event. Before the game is fully loaded every event waits; after, the queue is
	/// sent once it holds MAX_PENDING_EVENTS.
	/// </summary>
	public static void Add(TrackingEvent trackingEvent)
	{
		_pending.Add(trackingEvent);

		if (_fullyLoaded && _pending.Count >= MAX_PENDING_EVENTS)
		{
			SendNow();
		}
	}

	/// <summary>
	/// The game is fully loaded (tuning data is in): the events gathered while loading go out.
	/// </summary>
	public static void OnFullyLoaded()
	{
		_fullyLoaded = true;
		SendNow();
	}

	/// <summary>
	/// Sends every pending event now.
	/// </summary>
	public static void SendNow()
	{
		if (_pending.Count == 0)
		{
			return;
		}

		TrackingEvent[] events = _pending.ToArray();
		_pending.Clear();

		for (int i = 0; i < events.Length; ++i)
		{
			TrackingEngine.Send(events[i]);
		}
	}
}
