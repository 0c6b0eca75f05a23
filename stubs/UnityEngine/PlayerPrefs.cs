// Stand-in for the Unity 4 engine (UnityEngine): PlayerPrefs, kept in memory (cleared by EngineHost.Reset).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> values = new Dictionary<string, int>();

		public static int GetInt(string key, int defaultValue = 0) { int v; return values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		internal static void Clear() { values.Clear(); }
	}
}
