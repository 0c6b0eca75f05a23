// Stand-in for the Unity 4 engine (UnityEngine): GUI.Button, pressed when the host's GUI click lies in its rect.
namespace UnityEngine
{
	public static class GUI
	{
		/// <summary>True in the OnGUI of the frame whose EngineHost.GuiClick (top-left origin) lies inside the rect. Nothing is drawn.</summary>
		public static bool Button(Rect position, string text)
		{
			if (!Input.guiClick.HasValue) return false;
			Vector2 p = Input.guiClick.Value;
			return p.x >= position.x && p.x < position.x + position.width && p.y >= position.y && p.y < position.y + position.height;
		}
	}
}
