// Stand-in for the Unity 4 engine (UnityEngine): the screen and device information, read from the host's settings in EngineHost.
namespace UnityEngine
{
	public sealed class Screen
	{
		public static int width { get { return EngineHost.ScreenWidth; } }
		public static int height { get { return EngineHost.ScreenHeight; } }
		public static float dpi { get { return EngineHost.ScreenDpi; } }
	}

	public sealed class SystemInfo
	{
		public static string operatingSystem { get { return EngineHost.OperatingSystem; } }
		/// <summary>In megabytes.</summary>
		public static int systemMemorySize { get { return EngineHost.SystemMemorySize; } }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public enum NetworkReachability
	{
		NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		English = 10, French = 14, German = 15, Spanish = 34, Swedish = 35, Unknown = 40
	}
}
