using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JsonFx.Json;

/// <summary>
/// The server's clock. Made at boot, it asks the server for its time (GET time, unix ms) and keeps
/// the difference to the device's UTC clock; until the server answers, the device's UTC clock is
/// used.
/// </summary>
public class ServerTimeManager
{
    public static ServerTimeManager instance;

    Task<TimeSpan> _request;
    TimeSpan _offset = TimeSpan.Zero;

    public ServerTimeManager()
    {
        instance = this;
        _request = RequestOffset();
    }

    /// <summary>The server's time minus the device's, taken at the middle of the request.</summary>
    static async Task<TimeSpan> RequestOffset()
    {
        DateTime sent = DateTime.UtcNow;
        string json = await RemoteSaves.GetText("time");
        DateTime received = DateTime.UtcNow;

        long serverMs = JsonReader.Deserialize<Dictionary<string, long>>(json)["now"];
        DateTime server = DateTimeOffset.FromUnixTimeMilliseconds(serverMs).UtcDateTime;
        DateTime local = sent + TimeSpan.FromTicks((received - sent).Ticks / 2);
        return server - local;
    }

    /// <summary>The server's UTC time now; with useServerTime false, the device's UTC clock.</summary>
    public DateTime GetServerTimeUtcNow(bool useServerTime = true)
    {
        DateTime now = DateTime.UtcNow;
        if (!useServerTime)
        {
            return now;
        }

        if (_request != null && _request.IsCompleted)
        {
            if (_request.Status == TaskStatus.RanToCompletion)
            {
                _offset = _request.Result;
                FC.Debug.Log("ServerTimeManager: server time is " + (now + _offset).ToString("o") + " (offset " + _offset.TotalSeconds.ToString("N1") + "s)");
            }
            else
            {
                FC.Debug.LogWarning("ServerTimeManager: no server time, using the device clock: " + RemoteSaves.ErrorOf(_request));
            }
            _request = null;
        }

        return now + _offset;
    }

    /// <summary>The server's time now in the device's time zone.</summary>
    public DateTime GetServerTimeLocal()
    {
        return GetServerTimeUtcNow().ToLocalTime();
    }
}
