// Stand-in for the Unity 4 engine (UnityEngine): Debug, writing "[t=<game time>] message" to EngineHost.Log.
using System.Globalization;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("WARNING: ", message); }
		public static void LogError(object message) { Write("ERROR: ", message); }

		static void Write(string kind, object message)
		{
			EngineHost.Log.WriteLine("[t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + "] " + kind + (message == null ? "Null" : message.ToString()));
		}
	}
}
