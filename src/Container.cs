/*
 * Base behaviour for the game's containers: holds the transform subclasses cache, finds named
 * CBArea components on a transform, and wraps Messenger listener removal for zero to three
 * callback arguments. The static screen-edge values are shared by every container and are filled
 * from the main camera by UpdateScreenBounds.
 */
using UnityEngine;

public class Container : MonoBehaviour
{	
	protected Transform myTransform;
	
	public static Vector3 screenBounds = Vector3.zero;
	public static float rightCameraEdge = 0f;
	public static float screenBottom = 0f;
	
	/// <summary>
	/// Set on quit so listener removal during shutdown is skipped.
	/// </summary>
	bool isApplicationQuitting = false;
	
	void OnApplicationQuit()
	{
		isApplicationQuitting = true;
	}
	
	/// <summary>
	/// Logs an error if the area is missing; GetCBAreaOptional returns null silently instead.
	/// </summary>
	protected CBArea GetCBArea (string areaTestName)
	{
		return GetCBAreaForTransform(areaTestName, myTransform);
	}
	
	protected CBArea GetCBAreaOptional (string areaTestName)
	{
		return FindArea(areaTestName, myTransform);
	}
	
	
	public static CBArea GetCBAreaForTransform (string areaTestName, Transform tran)
	{
		CBArea area = FindArea(areaTestName, tran);
		
		if (area == null)
		{
			Debug.LogError("Found no CBArea called " + areaTestName + " for: " + tran.name);
		}
		
		return area;
	}
	
	/// <summary>
	/// Returns the first match by areaName among the transform's own components, not its children,
	/// or null.
	/// </summary>
	private static CBArea FindArea(string areaTestName, Transform tran)
	{
		foreach (CBArea area in tran.GetComponents<CBArea>())
		{
			if (area.areaName == areaTestName)
			{
				return area;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Skipped while quitting or for a null or empty message name.
	/// </summary>
	protected void RemoveListener(string message, Callback handler)
	{
		if (!isApplicationQuitting && !string.IsNullOrEmpty(message))
		{
			Messenger.RemoveListener(message, handler);
		}
	}
	
	protected void RemoveListener<T>(string message, Callback<T> handler)
	{
		if (!isApplicationQuitting && !string.IsNullOrEmpty(message))
		{
			Messenger.RemoveListener<T>(message, handler);
		}
	}
	protected void RemoveListener<T, U>(string message, Callback<T, U> handler)
	{
		if (!isApplicationQuitting && !string.IsNullOrEmpty(message))
		{
			Messenger.RemoveListener<T, U>(message, handler);
		}
	}
	protected void RemoveListener<T, U, V>(string message, Callback<T, U, V> handler)
	{
		if (!isApplicationQuitting && !string.IsNullOrEmpty(message))
		{
			Messenger.RemoveListener<T, U, V>(message, handler);
		}
	}
	
	public Transform GetTransform()
	{
		return myTransform;
	}
	
	/// <summary>
	/// Viewport (0,0) is bottom-left and (1,1) top-right, so screenBounds holds left x, top y and
	/// right x, rightCameraEdge repeats the right x, and screenBottom is the bottom y.
	/// </summary>
	public static void UpdateScreenBounds()
	{
		if (Camera.main == null)
		{
			Debug.LogError("No main camera, unable to setup screen bounds! Make sure main camera exists before calling this");
		}
		
		screenBounds.x = Camera.main.ViewportToWorldPoint(Vector3.zero).x;
		screenBounds.y = Camera.main.ViewportToWorldPoint(Vector3.one).y;
		screenBounds.z = Camera.main.ViewportToWorldPoint(Vector3.one).x;
		
		rightCameraEdge = (Camera.main.ViewportToWorldPoint(Vector3.one).x);
		screenBottom = (Camera.main.ViewportToWorldPoint(Vector3.zero).y);
	}
}
