// Stand-in for the Unity 4 engine (UnityEngine): Application (scene loading through EngineHost, paths and device settings, Quit).
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>Carried out after this frame's Update coroutines: every object not kept by DontDestroyOnLoad goes, then the scene is placed.</summary>
		public static void LoadLevel(string name) { EngineHost.RequestLoad(name, false); }
		/// <summary>The scene is placed after the next frame's Update coroutines; the operation is done then.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.RequestLoad(levelName, true); }

		public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
		public static string streamingAssetsPath { get { return EngineHost.StreamingAssetsPath; } }
		public static RuntimePlatform platform { get { return EngineHost.Platform; } }
		public static NetworkReachability internetReachability { get { return EngineHost.Reachability; } }
		public static SystemLanguage systemLanguage { get { return EngineHost.Language; } }

		/// <summary>Sends OnApplicationQuit to the active scripts and sets EngineHost.QuitRequested; the host stops stepping.</summary>
		public static void Quit()
		{
			if (EngineHost.QuitRequested) return;
			EngineHost.QuitRequested = true;
			EngineHost.SendToActive("OnApplicationQuit", null, false);
		}
	}
}
