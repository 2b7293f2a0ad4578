using System;

namespace FC
{
	/// <summary>
	/// The game's logging: every line goes on to UnityEngine.Debug, and the last line logged is kept
	/// so that it can be read back with GetLastLog. Safe to call from any thread.
	/// </summary>
	public static class Debug
	{
		private static readonly object _lock = new object();
		private static string _lastLog = string.Empty;

		public static void Log(object message)
		{
			Keep(message);
			UnityEngine.Debug.Log(message);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Log(string.Format(format, args));
		}

		public static void LogWarning(object message)
		{
			Keep(message);
			UnityEngine.Debug.LogWarning(message);
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			LogWarning(string.Format(format, args));
		}

		public static void LogError(object message)
		{
			Keep(message);
			UnityEngine.Debug.LogError(message);
		}

		public static void LogError(object message, UnityEngine.Object context)
		{
			Keep(message);
			UnityEngine.Debug.LogError(message, context);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			LogError(string.Format(format, args));
		}

		/// <summary>
		/// The last line logged through this class (warnings and errors included), or an empty
		/// string when nothing has been logged yet.
		/// </summary>
		public static string GetLastLog()
		{
			lock (_lock)
			{
				return _lastLog;
			}
		}

		private static void Keep(object message)
		{
			lock (_lock)
			{
				_lastLog = message == null ? "Null" : message.ToString();
			}
		}
	}
}
