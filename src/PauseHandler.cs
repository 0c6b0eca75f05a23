/*
 * On pause it asks the native binding to show a white screen; on resume it raises
 * PauseEventCallback. DidShowWhiteScreen resets shared static game state and loads "Intro", while
 * Escape does the same reset and loads "Start".
 */
using UnityEngine;

public class PauseHandler : MonoBehaviour
{
	public delegate void PauseEvent();
	
	public static event PauseEvent PauseEventCallback;

	void Awake()
	{
		name = "PauseHandler";
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
            TBNativeBinding.ShowWhiteScreen();
		}

		if(!pauseStatus && PauseEventCallback != null)
		{
            PauseEventCallback();
		}
	}

    private void DidShowWhiteScreen(string ignore)
    {
        ResetStuff();
        Application.LoadLevel("Intro");
    }

	private static void ResetStuff()
	{
		RoomsHandler.Reset();

		RoomsHandler.StartRoom = "Attic";
		
		VictimMetaData.currentVictim = string.Empty;
	
		DepthHandler.ClearAllDepthHandlers();
		
		RoomsHandler.sessionEnding = false;
		
		GhostContainer.instance = null;
		
		RoomsHandler.wasReset = true;
		
		VirtualTouch.inputBusy = false;
		
		RoomsHandler.finishedTutorial = false;
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ResetStuff();
			Application.LoadLevel("Start");
		}
	}
}
