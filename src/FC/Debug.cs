using System;
using System.Collections.Generic;
using System.IO;

namespace FC
{
	/// <summary>
	/// The game's logging: every line goes on to UnityEngine.Debug and into this run's log file in
	/// the persistent folder; the previous run's log (its last LAST_LOG_LINES lines) is read back
	/// with GetLastLog, for the crash report of a run that did not end cleanly. Safe to call from
	/// any thread.
	/// </summary>
	public static class Debug
	{
		private const string LOG_FILE = "Log.txt";
		private const int LAST_LOG_LINES = 100;

		private static readonly object _lock = new object();
		private static string _lastLog;
		private static string _logPath;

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

		public static void LogWarning(object message, UnityEngine.Object context)
		{
			Keep(message);
			UnityEngine.Debug.LogWarning(message, context);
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
		/// The last lines the previous run logged through this class (warnings and errors
		/// included), or an empty string when there was no previous run.
		/// </summary>
		public static string GetLastLog()
		{
			lock (_lock)
			{
				Open();
				return _lastLog;
			}
		}

		private static void Keep(object message)
		{
			lock (_lock)
			{
				Open();
				try
				{
					File.AppendAllText(_logPath, (message == null ? "Null" : message.ToString()) + "\n");
				}
				catch (IOException)
				{
					// Logging goes on without the file (no room, folder gone).
				}
			}
		}

		/// <summary>
		/// On the first use in a run, the previous run's log is read and the file started anew.
		/// </summary>
		private static void Open()
		{
			if (_logPath != null)
			{
				return;
			}

			_logPath = Path.Combine(UnityEngine.Application.persistentDataPath, LOG_FILE);
			_lastLog = string.Empty;
			try
			{
				if (File.Exists(_logPath))
				{
					string[] lines = File.ReadAllLines(_logPath);
					int first = Math.Max(0, lines.Length - LAST_LOG_LINES);
					_lastLog = string.Join("\n", lines, first, lines.Length - first);
				}
				File.WriteAllText(_logPath, string.Empty);
			}
			catch (IOException)
			{
			}
		}
	}
}
