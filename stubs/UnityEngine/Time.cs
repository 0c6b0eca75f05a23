// Stand-in for the Unity 4 engine (UnityEngine): Time, advanced by EngineHost.Step.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now, fixedNow, real;
		internal static float frameDelta;
		internal static bool inFixedUpdate; // inside FixedUpdate, time and deltaTime are the fixed step's, as in Unity

		public static float time { get { return (float)(inFixedUpdate ? fixedNow : now); } }
		public static float deltaTime { get { return inFixedUpdate ? fixedDeltaTime : frameDelta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			now = fixedNow = real = 0;
			frameDelta = 0f;
			inFixedUpdate = false;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
