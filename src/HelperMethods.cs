using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Helpers shared by the game's classes.
/// </summary>
public static class HelperMethods
{
	public static readonly string[] SPLIT_NEWLINES = new string[] { "\r\n", "\n", "\r" };
	public static readonly string[] SPLIT_TAB = new string[] { "\t" };

	private const string DEVICE_ID_FILENAME = "DeviceId.exe";
	private const string DEVICE_ID_PREFIX = "a-";	// Android, as DataPersister.GetPlatform

	private static string _deviceId;

	/// <summary>
	/// A stable id of this device: "a-" and 32 hex digits, made once and kept in the persistent data
	/// folder, so every launch on the same folder reads the same id.
	/// </summary>
	public static string DeviceId
	{
		get
		{
			if (_deviceId == null)
			{
				string path = Path.Combine(Application.persistentDataPath, DEVICE_ID_FILENAME);
				string id = null;

				if (File.Exists(path))
				{
					id = File.ReadAllText(path).Trim();
				}

				if (string.IsNullOrEmpty(id))
				{
					id = DEVICE_ID_PREFIX + Guid.NewGuid().ToString("N");
					File.WriteAllText(path, id);
					FC.Debug.Log("HelperMethods.DeviceId: new device id " + id);
				}

				_deviceId = id;
			}

			return _deviceId;
		}
	}

	/// <summary>
	/// Builds a T from JSON; returns null (after logging why) when the text is empty or does not
	/// parse.
	/// </summary>
	public static T ParseJson<T>(string json) where T : class
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}

		try
		{
			return JsonFx.Json.JsonReader.Deserialize<T>(json);
		}
		catch (Exception e)
		{
			FC.Debug.Log("HelperMethods.ParseJson<" + typeof(T).Name + ">: " + e.GetType() + ", " + e.Message);
			return null;
		}
	}

	/// <summary>
	/// Lines describing this client for log dumps: version, device, player and time.
	/// </summary>
	public static string GetClientDebugInfo()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("clientGameVersion: " + AppVersion.CURRENT_VERSION);
		sb.AppendLine("platform: " + DataPersister.GetPlatform());
		sb.AppendLine("deviceId: " + DeviceId);

		if (DataPersister.instance != null && DataPersister.instance._data != null)
		{
			PersistedData data = DataPersister.instance._data;
			sb.AppendLine("guid: " + data.guid);
			sb.AppendLine("level: " + data.xpLevel + " coins: " + data.numCoins + " numActions: " + data.numActions);
		}

		sb.AppendLine("utc: " + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
		sb.Append("time: " + Time.time.ToString("N2") + " realTime: " + Time.realtimeSinceStartup.ToString("N2") + " frame: " + Time.frameCount);
		return sb.ToString();
	}

	/// <summary>
	/// True when the date has been given a value, i.e. is later than DateTime.MinValue (the
	/// default).
	/// </summary>
	public static bool IsSet(DateTime date)
	{
		return date > DateTime.MinValue;
	}

	/// <summary>
	/// Runs cb after delay seconds of game time, on a coroutine of Brain.
	/// </summary>
	public static void CallAfterDelay(Action cb, float delay)
	{
		CallAfterDelay(cb, delay, false);
	}

	/// <summary>
	/// As above; with realtime the delay runs on the unscaled clock.
	/// </summary>
	public static void CallAfterDelay(Action cb, float delay, bool realtime)
	{
		Brain.instance.StartCoroutine(CallAfterDelayCor(cb, delay, realtime));
	}

	private static IEnumerator CallAfterDelayCor(Action cb, float delay, bool realtime)
	{
		if (realtime)
		{
			for (float end = Time.unscaledTime + delay; Time.unscaledTime < end; )
			{
				yield return null;
			}
		}
		else
		{
			yield return new WaitForSeconds(delay);
		}

		if (cb != null)
		{
			cb();
		}
	}

	/// <summary>
	/// Short form of a number in at most three digits (rounded down): 950 stays "950", 1,234 gives
	/// "1.23K", 12,345 gives "12.3K", 123,456 gives "123K", 2,500,000 gives "2.5M".
	/// </summary>
	public static string ConvertToShortNumberNotation3(double value)
	{
		string[] suffixes = { string.Empty, "K", "M", "B", "T" };
		double abs = Math.Abs(value);
		int i = 0;
		while (abs >= 1000d && i < suffixes.Length - 1)
		{
			abs /= 1000d;
			i++;
		}
		double factor = abs >= 100d ? 1d : abs >= 10d ? 10d : 100d;
		abs = Math.Floor(abs * factor + 1e-6) / factor;
		return (value < 0 ? "-" : string.Empty) + abs.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + suffixes[i];
	}

	/// <summary>
	/// Short form of a number: 950 stays "950", 1,500 gives "1.5K", 2,250,000 gives "2.25M",
	/// 3,000,000,000 gives "3B" (at most two decimals, trailing zeros dropped). With roundUp the
	/// shortened value is rounded up instead of down, so a threshold never reads lower than it is.
	/// </summary>
	public static string ConvertToShortNumberNotation(double value, bool roundUp = false)
	{
		double abs = Math.Abs(value);
		string suffix = string.Empty;
		double divisor = 1d;

		if (abs >= 1e12)
		{
			divisor = 1e12;
			suffix = "T";
		}
		else if (abs >= 1e9)
		{
			divisor = 1e9;
			suffix = "B";
		}
		else if (abs >= 1e6)
		{
			divisor = 1e6;
			suffix = "M";
		}
		else if (abs >= 1e3)
		{
			divisor = 1e3;
			suffix = "K";
		}

		double shortValue = abs / divisor * 100d;
		// The small epsilon keeps values such as 1.15 (stored as 1.1499999...) from losing a digit.
		shortValue = roundUp ? Math.Ceiling(shortValue - 1e-6) : Math.Floor(shortValue + 1e-6);
		shortValue /= 100d;

		if (value < 0)
		{
			shortValue = -shortValue;
		}

		return shortValue.ToString("0.##") + suffix;
	}

	/// <summary>
	/// Shuffles the list in place (Fisher-Yates) with UnityEngine.Random.
	/// </summary>
	/// <summary>
	/// Puts the object on the named layer; an unknown or empty name leaves it where it is.
	/// </summary>
	public static void ChangeLayer(GameObject go, string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		if (layer >= 0)
		{
			go.layer = layer;
		}
	}

	/// <summary>
	/// Puts the transform's object and everything under it on the named layer.
	/// </summary>
	public static void ChangeLayersRecursively(Transform t, string layerName)
	{
		ChangeLayer(t.gameObject, layerName);
		foreach (Transform child in t)
		{
			ChangeLayersRecursively(child, layerName);
		}
	}

	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; --i)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	/// <summary>
	/// The theme to centre the lobby on: the last theme played (the last quest theme) when it is
	/// unlocked, otherwise the unlocked theme with the highest unlock level, otherwise the first
	/// theme.
	/// </summary>
	public static string GetLastMachineOrHighestPlayable()
	{
		PersistedData data = DataPersister.instance != null ? DataPersister.instance._data : null;

		if (data != null && data.lastPlayedQuestTheme.IsNotEmpty() && data.IsMachineUnlocked(data.lastPlayedQuestTheme))
		{
			return data.lastPlayedQuestTheme;
		}

		string best = null;
		int bestLevel = int.MinValue;
		ThemeSpecificSettings[] themes = GameSettings.instance._themeSpecificSettings;

		if (data != null && themes != null)
		{
			for (int i = 0; i < themes.Length; ++i)
			{
				if (themes[i] == null || themes[i]._theme == null)
				{
					continue;
				}

				string id = themes[i]._theme._id;

				if (data.IsMachineUnlocked(id) && themes[i]._unlockLevel > bestLevel)
				{
					best = id;
					bestLevel = themes[i]._unlockLevel;
				}
			}
		}

		return best ?? UiManager.GetFirstTheme();
	}
}
