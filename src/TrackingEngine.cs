using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Sends analytics events to the game's server: POST {GAME_SERVER_URL}/track with the event as
/// JSON. Sending never blocks the frame loop: the request runs in the background and a failure is
/// only logged.
/// </summary>
public static class TrackingEngine
{
	private const string TRACK_ROUTE = "/track";

	/// <summary>
	/// While false, events are dropped (the debug bankroll tracker turns tracking off during its
	/// autospins).
	/// </summary>
	public static bool isEnabled = true;

	private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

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
	/// Posts the event now, in the background.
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

		string url = TrackUrl;
		Task.Run(() => Post(url, json));
	}

	private static async Task Post(string url, string json)
	{
		try
		{
			using (StringContent content = new StringContent(json, Encoding.UTF8, "application/json"))
			using (HttpResponseMessage response = await _http.PostAsync(url, content).ConfigureAwait(false))
			{
				if (!response.IsSuccessStatusCode)
				{
					FC.Debug.Log("TrackingEngine: upload refused: " + (int)response.StatusCode + " " + url);
				}
			}
		}
		catch (Exception e)
		{
			FC.Debug.Log("TrackingEngine: upload failed: " + e.GetType().Name + ", " + e.Message + " " + url);
		}
	}

	/// <summary>
	/// The server's base URL (RemoteSaves.ServerUrl: the setting GAME_SERVER_URL, default
	/// http://127.0.0.1:5080) and the track route.
	/// </summary>
	private static string TrackUrl
	{
		get { return RemoteSaves.ServerUrl + TRACK_ROUTE; }
	}
}
