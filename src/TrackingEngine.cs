using System;
using System.Threading.Tasks;

/// <summary>
/// Sends analytics events to the game's server: POST track with the event as JSON, through
/// RemoteSaves. Sending never blocks the frame loop, and a failure is only logged.
/// </summary>
public static class TrackingEngine
{
	/// <summary>
	/// While false, events are dropped (the debug bankroll tracker turns tracking off during its
	/// autospins).
	/// </summary>
	public static bool isEnabled = true;

	/// <summary>
	/// Sends the event: at once when sendNow is set (crashes, sessions, errors: events that must
	/// not wait), otherwise with TrackingEventManager's pending events.
	/// </summary>
	public static void UploadEvent(TrackingEvent trackingEvent, bool sendNow = false)
	{
		if (!isEnabled || trackingEvent == null)
		{
			return;
		}

		if (sendNow)
		{
			Send(trackingEvent);
		}
		else
		{
			TrackingEventManager.Add(trackingEvent);
		}
	}

	/// <summary>
	/// Posts the event now.
	/// </summary>
	public static void Send(TrackingEvent trackingEvent)
	{
		string json;
		try
		{
			// Written here, on the caller's thread, so later changes to the event are not sent.
			json = JsonFx.Json.JsonWriter.Serialize(trackingEvent);
		}
		catch (Exception e)
		{
			FC.Debug.Log("TrackingEngine: could not write event " + trackingEvent.category + ": " + e.Message);
			return;
		}

		RemoteSaves.Post("track", json).ContinueWith(upload =>
			FC.Debug.Log("TrackingEngine: upload failed: " + RemoteSaves.ErrorOf(upload)), TaskContinuationOptions.NotOnRanToCompletion);
	}
}
