/*
 * Makes a door an exit for the ghost. Releasing the ghost over the switch-room area marks it
 * transitioning; next frame, unless the ghost is listening, a transition is broadcast and
 * SwitchRoom switches rooms. While the ghost moves, a touch entering the highlight area fades the
 * door's color, and leaving fades it back. A boo press or the eating process cancels a pending
 * switch.
 */
using System.Collections;
using UnityEngine;

public class DoorContainer : Container
{
	SwitchRoom switchRoom;
	public string levelToLoad;
	public string goToThisTransformName;
	public float fadeTime;
	
	private ContainsTouch containsTouch;
	private LerpMaterialColor lerpHighlight;
	public Color lerpStartColor;
	public Color lerpEndColor;
	
	private CBArea switchRoomArea;
	
	private GhostContainer ghost;
	public Transform behindDoorTransform;
	public Transform lerpTransform;
	
	public float highLightLerpTime = 0.25f;
	private float transitionSpeed = 1.75f;
	
	/// <summary>
	/// Built in Awake because OnEnable calls lerpHighlight.ResetColor, and Awake runs first.
	/// </summary>
	void Awake()
	{
		myTransform = GetComponent<Transform>();
		switchRoom = new SwitchRoom(myTransform, levelToLoad, goToThisTransformName, fadeTime, "FadeToBlack");
		switchRoomArea = GetCBArea("AreaForSwitchRoom");
		lerpHighlight = new LerpMaterialColor(myTransform, false, lerpStartColor, lerpEndColor, lerpTransform);
	}
	
	/// <summary>
	/// Polls every 0.1 s for the ghost, then subscribes to its movement and builds the touch
	/// tracker that drives the highlight fades.
	/// </summary>
	IEnumerator FindGhost()
	{
		while (ghost == null)
		{
			ghost = GhostContainer.instance;
			yield return new WaitForSeconds(0.1f);
		}
		
		ghost.MovementDelegator += CheckContainsTouch;
		containsTouch = new ContainsTouch(myTransform, GetCBArea("AreaForLerpColor"), ghost);
		containsTouch.TouchEnteredCallback = Lerp;
		containsTouch.TouchExitedCallback = LerpBackwards;
	}
	
	void CheckContainsTouch(VirtualTouch.VTouch touch)
	{
		containsTouch.CheckTouchInside(touch);
	}

    void OnEnable()
	{
		// Resets the tracker on re-enable; on first enable it does not exist yet.
		if (containsTouch != null)
		{
			containsTouch.Reset();
		}
		
		Messenger.AddListener<VirtualTouch.VTouch>("ReleaseGhost", CheckGhostInsideOnRelease);
		Messenger.AddListener<bool>("BooButtonPressed", StopRoomTransition);
		Messenger.AddListener("StartEatingProcess", StopRoomTransition);
		Messenger.AddListener("GhostForceReleased", LerpBackwardsIfEndColor);
		
		lerpHighlight.ResetColor(false);
		
		StartCoroutine(FindGhost());
    }
	
    void OnDisable()
	{		
		RemoveListener<VirtualTouch.VTouch>("ReleaseGhost", CheckGhostInsideOnRelease);
		RemoveListener<bool>("BooButtonPressed", StopRoomTransition);
		RemoveListener("StartEatingProcess", StopRoomTransition);
		RemoveListener("GhostForceReleased", LerpBackwardsIfEndColor);
		
		// Unsubscribes only when a ghost reference is held.
		if (ghost != null)
		{
			ghost.MovementDelegator -= CheckContainsTouch;
		}
    }
	
	void CheckGhostInsideOnRelease(VirtualTouch.VTouch touch)
	{
		if (ghost == null)
		{
			ghost = GhostContainer.instance;
		}
		
		// The release point is converted to world space and shifted up by the ghost's touch offset
		// before the area test.
		if (switchRoomArea.Contains(Camera.main.ScreenToWorldPoint(touch.position) + new Vector3(0f, ghost.GetTouchOffset(), 0f)))
		{
			ghost.transitioning = true;
			// Started by name so StopRoomTransition can cancel it.
			StartCoroutine("SwitchRoomNextFrame");
		}
	}
	
	IEnumerator SwitchRoomNextFrame()
	{
		yield return new WaitForEndOfFrame();
		
		// A ghost listening by the end of the frame abandons the switch.
		if (ghost.IsListening())
		{
			yield break;
		}
		
		// Broadcasts the spot behind the door and the transition speed, then starts the delayed
		// switch with the ghost's transform.
		Messenger.Broadcast<Vector3, float>("StartRoomTransition", behindDoorTransform.position, transitionSpeed);
		StartCoroutine(switchRoom.SwitchRoomDelayed(new Transform[] {ghost.transform}));
	}
	
	void StopRoomTransition(bool ignore)
	{
		StopRoomTransition();
	}
	
	void StopRoomTransition()
	{
		ghost.transitioning = false;
		
		StopCoroutine("SwitchRoomNextFrame");
	}
	
	void LerpBackwardsIfEndColor()
	{
		// On a forced release, fades back only if the highlight currently equals the end color.
		if (lerpHighlight.GetCurrentColor() == lerpEndColor)
		{
			LerpBackwards();
		}
	}
	
	void LerpBackwards()
	{
		StartCoroutine(lerpHighlight.DoTheFading(highLightLerpTime, true));
	}
	
	void LerpBackwards(float ignore)
	{
		LerpBackwards();
	}
	
	void Lerp()
	{
		StartCoroutine(lerpHighlight.DoTheFading(highLightLerpTime, false));
	}
}
