using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the tracking events of purchases until they are confirmed: a purchase's event is stored
/// under its sku when the purchase starts and taken when the store confirms it; one the store has
/// not confirmed within MAX_AGE_SECONDS is given up and dropped by PurchaseTracking_ClearOld.
/// </summary>
public static class PurchaseTrackingEventStorageManager
{
	private const float MAX_AGE_SECONDS = 5f * 60f;

	private class StoredEvent
	{
		public TrackingEvent _event;
		public float _time;
	}

	private static readonly Dictionary<string, StoredEvent> _events = new Dictionary<string, StoredEvent>();

	public static void PurchaseTracking_Store(string sku, TrackingEvent trackingEvent)
	{
		if (trackingEvent != null)
		{
			_events[sku] = new StoredEvent { _event = trackingEvent, _time = Time.time };
		}
	}

	/// <summary>The sku's stored event, removed from the store; null when there is none.</summary>
	public static TrackingEvent PurchaseTracking_Take(string sku)
	{
		StoredEvent stored;
		if (sku == null || !_events.TryGetValue(sku, out stored))
		{
			return null;
		}
		_events.Remove(sku);
		return stored._event;
	}

	public static void PurchaseTracking_ClearOld()
	{
		List<string> old = new List<string>();
		foreach (KeyValuePair<string, StoredEvent> stored in _events)
		{
			if (Time.time - stored.Value._time > MAX_AGE_SECONDS)
			{
				old.Add(stored.Key);
			}
		}
		foreach (string sku in old)
		{
			_events.Remove(sku);
		}
		FC.Debug.Log("PurchaseTracking_ClearOld: dropped " + old.Count + " unconfirmed purchase events, " + _events.Count + " kept");
	}
}
