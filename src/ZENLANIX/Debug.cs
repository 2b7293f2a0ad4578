/*
 * Puts a Debug class inside the ZENLANIX namespace. Code in that namespace that calls Debug
 * therefore binds to this class ahead of any Debug imported by file-level using directives, and
 * every call is passed on unchanged.
 */
namespace ZENLANIX
{
	/// <summary>
	/// Same logging as FC.Debug, under this namespace's name: every member forwards to FC.Debug.
	/// </summary>
	public static class Debug
	{
		/// <summary>
		/// global:: starts the name lookup at the root namespace, so FC.Debug is never read as a
		/// name nested in ZENLANIX.
		/// </summary>
		public static void Log(object message) { global::FC.Debug.Log(message); }
		public static void LogFormat(string format, params object[] args) { global::FC.Debug.LogFormat(format, args); }
		public static void LogWarning(object message) { global::FC.Debug.LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { global::FC.Debug.LogWarningFormat(format, args); }
		public static void LogError(object message) { global::FC.Debug.LogError(message); }
		public static void LogError(object message, UnityEngine.Object context) { global::FC.Debug.LogError(message, context); }
		public static void LogErrorFormat(string format, params object[] args) { global::FC.Debug.LogErrorFormat(format, args); }
		public static string GetLastLog() { return global::FC.Debug.GetLastLog(); }
	}
}
