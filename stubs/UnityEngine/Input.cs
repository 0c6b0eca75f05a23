// Stand-in for the Unity 4 engine (UnityEngine): Input (touches, mouse, keys set by the host for each frame), Touch, TouchPhase, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

	public struct Touch
	{
		/// <summary>For the host (Unity has no public constructor).</summary>
		public Touch(int fingerId, Vector2 position, Vector2 deltaPosition, float deltaTime, TouchPhase phase)
		{
			this.fingerId = fingerId;
			this.position = position;
			this.deltaPosition = deltaPosition;
			this.deltaTime = deltaTime;
			this.phase = phase;
		}
		public int fingerId { get; }
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public float deltaTime { get; }
		public TouchPhase phase { get; }
	}

	public static class Input
	{
		static Touch[] current = new Touch[0];
		static bool mouseDown, mouseUp;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static Vector2? guiClick;

		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		/// <summary>At the start of a frame: the host's input becomes current (touches and mouse position stay until changed).</summary>
		internal static void BeginFrame()
		{
			current = EngineHost.touches;
			mousePosition = EngineHost.MousePosition;
			mouseDown = EngineHost.MouseDown;
			mouseUp = EngineHost.MouseUp;
			EngineHost.MouseDown = EngineHost.MouseUp = false;
			keysDown.UnionWith(EngineHost.keysPressed);
			EngineHost.keysPressed.Clear();
			guiClick = EngineHost.GuiClick;
			EngineHost.GuiClick = null;
		}

		/// <summary>At the end of a frame: one-frame flags cleared.</summary>
		internal static void EndFrame()
		{
			mouseDown = mouseUp = false;
			keysDown.Clear();
			guiClick = null;
		}

		internal static void Reset()
		{
			EndFrame();
			current = new Touch[0];
			mousePosition = default(Vector3);
		}
	}
}
