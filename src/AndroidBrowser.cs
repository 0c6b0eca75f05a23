/*
 * Opens a URL on Android by handing Unity's current activity and the URL to a static method of a
 * Java plugin class.
 */
using UnityEngine;
using LitJson;

public class AndroidBrowser: Object
{
	public AndroidBrowser()
	{
	}

	public static void OpenURL( string url )
	{
		Debug.Log( "Attempting to open URL: " + url );
		
		// The nested using blocks release each Java reference once the call returns.
		using( AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using( AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity") )
			{
				using( AndroidJavaClass jBrowser = new AndroidJavaClass("com.draletra.plugin.TelvelixBrowser") )
				{
					jBrowser.CallStatic("OpenURL", jo, url);
				}	
			}
		}		
	}
}
