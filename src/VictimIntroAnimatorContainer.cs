/*
 * Runs the title-screen intro. Start loads the victim animation sets from Resources, stepping a
 * loader animation as it goes, waits for the ghost's intro routine, then slides the logo and play
 * button to the centre and brings the ghost and victim to their start spots. A chain of coroutines
 * then plays running legs in turn: old man left, old man right, woman right, twins left, boy
 * right, then back to old man right. In each leg the victim moves at constant speed while the
 * ghost follows after a delay and speeds up. The shared hasPressedPlay flag, set by
 * StartButtonPressed, stops new legs and the stoppable moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IxneTro;

public class VictimIntroAnimatorContainer : Container
{
	public Transform introGhostTransform;
	public Transform parentTransform;
	public Transform playButtonTransform;
	public Transform logoTransform;
	public Transform ghostGoalSpot;
	public Transform ghostStartSpot;
	public Transform victimStartSpot;
	public Renderer ghostFadeRenderer;
	public Color introFadeColor;

	public float ghostAcceleration;
	public float playButtonSpeed;
	public float firstScareDelay;
	public float beforeRunDelay;
	public float leftEdgeOffset = 0.8f;
	public float bigScale = 2f;
	public float oldManRunLeftTime;
	public float oldManRunLeftSpeed;
	public float oldManRunRightTime;
	public float oldManRunRightSpeed;
	public float oldManRunRightGhostDelay;
	public float womanRunRightTime;
	public float womanRunRightSpeed;
	public float womanRunRightGhostDelay;
	public float womanRunRightY;
	public float womanRunRightScale;
	public float twinsRunningLeftTime;
	public float twinsRunningLeftSpeed;
	public float twinsRunningLeftGhostDelay;
	public float twinsRunningLeftY;
	public float twinsRunningLeftScale;
	public float boyRunningRightTime;
	public float boyRunningRightSpeed;
	public float boyRunningRightGhostDelay;

	public MeshAnimationAsset loaderAsset;
	public MeshAnimator loaderAnimator;

	AnimateQueued oldManIdleAnimator;
	AnimateQueued oldManScaredAnimator;
	AnimateQueued oldManRunLeftAnimator;
	AnimateQueued oldManRunRightAnimator;
	AnimateQueued womanRunRightAnimator;
	AnimateQueued womanRunLeftAnimator;
	AnimateQueued boyRunningLeftAnimator;
	AnimateQueued boyRunningRightAnimator;
	AnimateQueued twinsRunningLeftAnimator;
	AnimateQueued twinsRunningRightAnimator;


	/// <summary>
	/// Set only by StopEverything; checked by the coroutines so that no further leg or stoppable
	/// move begins after play is pressed.
	/// </summary>
	bool hasPressedPlay = false; 
	/// <summary>
	/// Guards the old man's run-left leg so that StopEverything and OldManRunLeftDelayed start it
	/// at most once between them.
	/// </summary>
	bool hasAnimatedOldmanLeft = false;
	int loaderStep = 0;
	int loaderGoalStep = 0;
	/// <summary>
	/// Ensures the logo and play button slide to the centre only once.
	/// </summary>
	bool movedLogo;
	/// <summary>
	/// Scratch output of GetAnimationFromResources, read right after by CreateAnimateQueued; each
	/// load replaces it with new lists or null.
	/// </summary>
	List<MeshAnimationAsset> _loadedAnimList;
	List<MeshAnimationAsset> _loadedAnimList_Light;
	GhostIntroAnimatorContainer ghostIntroAnimatorContainer;

	void OnEnable()
	{
		// Pairs with the removal in OnDisable so StopEverything only runs while this component is
		// enabled.
		Messenger.AddListener("StartButtonPressed", StopEverything);
	}

	void OnDisable()
	{
		RemoveListener("StartButtonPressed", StopEverything);
	}

	/// <summary>
	/// Handles the start button: flags play as pressed, sends the ghost to its goal spot, and plays
	/// the boo. If the old man's left run has not happened yet, it runs it now; if that animator
	/// failed to load, it hides the victim instead.
	/// </summary>
	void StopEverything()
	{
		hasPressedPlay = true;
		// Passes stoppable = false so this move finishes even though hasPressedPlay is already
		// true.
		StartCoroutine(MoveObjToSpotAndScale(introGhostTransform, ghostGoalSpot, 1.5f, 0.4f, false));
		ghostIntroAnimatorContainer.AnimateBoo();
		Messenger.Broadcast("For Parents Fade Out");
		Messenger.Broadcast("Hide Cross Promo");

		if (!hasAnimatedOldmanLeft)
		{
			hasAnimatedOldmanLeft = true;
			if (oldManRunLeftAnimator != null)
			{
				oldManRunLeftAnimator.Animate(0);
				// The victim still moves for the whole leg, but MoveGhostDelayed sees
				// hasPressedPlay and leaves the ghost alone.
				StartCoroutine(Move(oldManRunLeftTime, oldManRunLeftSpeed, Vector3.left, 0.15f, 4));
			}
			else
			{
				Renderer victimRenderer = GetComponentInChildren<Renderer>();
				victimRenderer.enabled = false;
			}
		}
	}

	static string GetLowMemExtension()
	{
		// The suffix is appended to every Resources path in GetAnimation, so low-memory devices
		// load their own asset variants.
		return RoomsHandler.isLowMemoryDevice ? "_LowMem" : string.Empty;
	}

	IEnumerator Start()
	{
		// systemMemorySize is in megabytes. The flag must be set before the loads below, because
		// GetLowMemExtension reads it while building each path.
		if(SystemInfo.systemMemorySize < 384)
		{
			RoomsHandler.isLowMemoryDevice = true;
		}

		ghostIntroAnimatorContainer = introGhostTransform.GetComponent<GhostIntroAnimatorContainer>();
		myTransform = GetComponent<Transform>();
		// Each Jump between loads advances the loader one frame (0 to 7) as a progress display
		// across the seven animation loads.
		loaderAnimator.Animation = loaderAsset;
		loaderAnimator.Jump(0);
		oldManIdleAnimator = CreateAnimateQueued("oldman_Idle_2");
		loaderAnimator.Jump(1);
		oldManScaredAnimator = CreateAnimateQueued("oldman_Reaction_1");
		loaderAnimator.Jump(2);
		oldManRunLeftAnimator = CreateAnimateQueued("oldman_RunningLeft");
		loaderAnimator.Jump(3);
		oldManRunRightAnimator = CreateAnimateQueued("oldman_RunningRight");
		loaderAnimator.Jump(4);
		womanRunRightAnimator = CreateAnimateQueued("woman_RunningRight");
		loaderAnimator.Jump(5);
		boyRunningRightAnimator = CreateAnimateQueued("boy_RunningRight");
		loaderAnimator.Jump(6);
		twinsRunningLeftAnimator = CreateAnimateQueued("twins_RunningLeft");
		loaderAnimator.Jump(7);
		// Hidden once the last load is done.
		loaderAnimator.GetComponent<Renderer>().enabled = false;
		yield return new WaitForSeconds(0.15f);
		StartCoroutine(FadeGhostColor());
		// Yielding on the ghost's own coroutine pauses this routine until the ghost intro
		// animation ends.
		yield return ghostIntroAnimatorContainer.StartCoroutine(ghostIntroAnimatorContainer.AnimateIntroRoutine());
		Messenger.Broadcast("For Parents Fade In");
		Messenger.Broadcast("Show Cross Promo");
		Messenger.Broadcast("Music Start", 0.25f);
		if (!movedLogo)
		{
			StartCoroutine(MoveToMiddle(playButtonTransform, 1.5f));
			StartCoroutine(MoveToMiddle(logoTransform, 1.5f));
			movedLogo = true;
		}

		oldManIdleAnimator.Animate(0);
		// Both moves take 1.5 s and are stoppable, so pressing play freezes them where they are.
		StartCoroutine(MoveObjToSpotAndScale(introGhostTransform, ghostStartSpot, 1f, 1.5f, true));
		StartCoroutine(MoveObjToSpotAndScale(myTransform, victimStartSpot, 1f, 1.5f, true));

		// The two waits below add up to 1.5 s, matching the move time; the ghost's next animation
		// is skipped if play has been pressed.
		ghostIntroAnimatorContainer.AnimateLeft(4);
		yield return new WaitForSeconds(0.65f);
		if (!hasPressedPlay)
			ghostIntroAnimatorContainer.AnimateLeftReversed();

		yield return new WaitForSeconds(0.850f);
		if (!hasPressedPlay)
			ghostIntroAnimatorContainer.AnimateBoo2();
		
		// Starts the scare chain, which leads into the endless loop of running legs.
		StartCoroutine(GetScaredDelayed());
	}

	/// <summary>
	/// Fades the ghost overlay's colour from alpha 1 to alpha 0 over 1.25 s. It writes to
	/// sharedMaterial, so every renderer sharing that material fades too.
	/// </summary>
	IEnumerator FadeGhostColor()
	{
		if (ghostFadeRenderer && ghostFadeRenderer.sharedMaterial != null)
		{
			float currentLerpValue = 0f;
			float startTime = Time.time;
			Color startColor = introFadeColor;
			startColor.a = 1f;
			ghostFadeRenderer.sharedMaterial.color = startColor;
			Color endColor = introFadeColor;
			endColor.a = 0f;
			while (currentLerpValue < 1f)
			{
				float elapsedTime = Time.time - startTime;
				// Eases from 0 to 1 over the duration; Min caps the value at 1 so the loop ends
				// once time runs out.
				currentLerpValue = (float)Cubic.EaseOut(elapsedTime, 0, 1, 1.25f);
				currentLerpValue = Mathf.Min(1f, currentLerpValue);
				ghostFadeRenderer.sharedMaterial.color = Color.Lerp(startColor, endColor, currentLerpValue);
	 			yield return null;
				}
		}
	}

	IEnumerator GetScaredDelayed()
	{
		yield return new WaitForSeconds(firstScareDelay);
		if (!hasAnimatedOldmanLeft && oldManScaredAnimator != null)
			oldManScaredAnimator.Animate(0);
		StartCoroutine(OldManRunLeftDelayed());

	}

	IEnumerator OldManRunLeftDelayed()
	{
		yield return new WaitForSeconds(beforeRunDelay);

		if (!hasAnimatedOldmanLeft)
		{
			// Set before the run too, so play pressed during it does not start the leg again.
			hasAnimatedOldmanLeft = true;
			if (oldManRunLeftAnimator != null)
			{
				oldManRunLeftAnimator.Animate(0);
			}
			// Yielding on Move holds this routine for the full leg, so the run-right leg below
			// cannot overlap it.
			yield return StartCoroutine(Move(oldManRunLeftTime, oldManRunLeftSpeed, Vector3.left, 0.15f, 4));
		}
		
		// The run-right leg starts only once this leg has finished or been skipped.
		if (!hasPressedPlay)
			StartCoroutine(OldManRunRightBig());
	}

	/// <summary>
	/// Eases a transform's position and uniform scale toward a target over moveTime. The goal
	/// position is read every frame, so a moving goal is tracked. With stoppable set, pressing play
	/// ends it at its current position.
	/// </summary>
	IEnumerator MoveObjToSpotAndScale(Transform moveTransform, Transform goalTransform, float goalScale, float moveTime, bool stoppable)
	{
		Vector3 startPos = moveTransform.position;
		Vector3 startScale = moveTransform.localScale;

		Vector3 goalScaleF3 = new Vector3(goalScale, goalScale, goalScale);

		float currentLerpValue = 0f;
		float startTime = Time.time;

		while (currentLerpValue < 1f)
		{
			if (stoppable && hasPressedPlay)
				break;
			float elapsedTime = Time.time - startTime;
			currentLerpValue = (float)Cubic.EaseOut(elapsedTime, 0, 1, moveTime);
			currentLerpValue = Mathf.Min(1f, currentLerpValue);
			moveTransform.position = Vector3.Lerp(startPos, goalTransform.position, currentLerpValue);
			moveTransform.localScale = Vector3.Lerp(startScale, goalScaleF3, currentLerpValue);
			 yield return null;
		}
	}

	/// <summary>
	/// Eases only x toward 0 and keeps y and z, so an item at (4, 2, 0) ends at (0, 2, 0).
	/// </summary>
	IEnumerator MoveToMiddle(Transform moveTransform, float moveTime)
	{
		Vector3 startPos = moveTransform.position;
		Vector3 endPos = moveTransform.position;
		endPos.x = 0f;

		float currentLerpValue = 0f;
		float startTime = Time.time;

		while (currentLerpValue < 1f)
		{
			float elapsedTime = Time.time - startTime;
			currentLerpValue = (float)Cubic.EaseOut(elapsedTime, 0, 1, moveTime);
			currentLerpValue = Mathf.Min(1f, currentLerpValue);
			moveTransform.position = Vector3.Lerp(startPos, endPos, currentLerpValue);

			yield return null;
		}
	}

	/// <summary>
	/// One running leg. Victim and ghost are placed at fixed coordinates with the ghost 1.7 units
	/// to the right, then both are set to bigScale at z = -1.7. If the animator did not load, the
	/// leg is skipped and the next one starts at once.
	/// </summary>
	IEnumerator OldManRunRightBig()
	{
		if (oldManRunRightAnimator != null)
		{
			myTransform.position = new Vector3(-8f, 0, -1.7f);
			introGhostTransform.position = new Vector3(-6.3f, 0, -1.7f);
			oldManRunRightAnimator.Animate(0);
			SetScaleAndZ(bigScale, -1.7f);
			// Same pattern in every leg: wait out the move, then start the next leg unless play
			// has been pressed.
			yield return StartCoroutine(Move(oldManRunRightTime, oldManRunRightSpeed, Vector3.right, oldManRunRightGhostDelay, 20));
		}
		if(!hasPressedPlay)
			StartCoroutine(WomanRunRight());
		yield break;
	}

	IEnumerator WomanRunRight()
	{
		if (womanRunRightAnimator != null)
		{
			myTransform.position = new Vector3(-4.4f, 0.8f, -1f);
			introGhostTransform.position = new Vector3(-4.1f, 0.8f, -1f);
			womanRunRightAnimator.Animate(0);
			// These overwrite the x and z just set: both start leftEdgeOffset beyond the camera's
			// left viewport edge at z 0, and SetScaleAndZ then sets z to -1.
			myTransform.position = new Vector3(Camera.main.ViewportToWorldPoint(Vector3.zero).x-leftEdgeOffset, 0f, 0f);
			introGhostTransform.position = new Vector3(Camera.main.ViewportToWorldPoint(Vector3.zero).x-leftEdgeOffset, 0f, 0f);
			SetScaleAndZ(womanRunRightScale, -1f);
			SetY(womanRunRightY);

			yield return StartCoroutine(Move(womanRunRightTime, womanRunRightSpeed, Vector3.right, womanRunRightGhostDelay, 20));
		}

		if(!hasPressedPlay)
			StartCoroutine(TwinsRunLeft());
		yield break;
	}

	IEnumerator TwinsRunLeft()
	{
		if (twinsRunningLeftAnimator != null)
		{
			myTransform.position = new Vector3(6.5f, 0.8f, -1f);
			introGhostTransform.position = new Vector3(4.4f, 0.8f, -1f);
			twinsRunningLeftAnimator.Animate(0);
			SetScaleAndZ(twinsRunningLeftScale, -1f);
			SetY(twinsRunningLeftY);

			yield return StartCoroutine(Move(twinsRunningLeftTime, twinsRunningLeftSpeed, Vector3.left, twinsRunningLeftGhostDelay, 20));
		}
		
		if(!hasPressedPlay)
			StartCoroutine(boyRunningRight());
		yield break;
	}

	IEnumerator boyRunningRight()
	{
		if (boyRunningRightAnimator != null)
		{
			myTransform.position = new Vector3(-9.7f, 0.8f, -1.7f);
			introGhostTransform.position = new Vector3(-7.1f, 0.8f, -1.7f);
			boyRunningRightAnimator.Animate(0);
			SetScaleAndZ(bigScale, -1.7f);

			yield return StartCoroutine(Move(boyRunningRightTime, boyRunningRightSpeed, Vector3.right, boyRunningRightGhostDelay, 20));
		}

		if(!hasPressedPlay)
			StartCoroutine(OldManRunRightBig());
		yield break;
	}

	/// <summary>
	/// Moves the victim at constant speed for the given time and starts the ghost follower
	/// alongside it. For example, speed 3.25 for 2 s moves it about 6.5 units. Time is counted down
	/// by deltaTime, so the last frame can overshoot slightly.
	/// </summary>
	IEnumerator Move(float time, float speed, Vector3 direction, float delay, int ghostStartFrame)
	{
		StartCoroutine(MoveGhostDelayed(time, speed, direction, delay, ghostStartFrame));
		while (time > 0f)
		{

			myTransform.position += direction * speed * Time.deltaTime;

			time -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// After the delay, the ghost plays a left or right animation from startFrame, and no animation
	/// for any other direction. It then moves from 0.1 units/s, speeding up toward the victim's
	/// speed.
	/// </summary>
	IEnumerator MoveGhostDelayed(float time, float speed, Vector3 direction, float delay, int startFrame)
	{
		yield return new WaitForSeconds(delay);

		if(!hasPressedPlay)
		{
			if (direction == Vector3.left)
				ghostIntroAnimatorContainer.AnimateLeft(startFrame);
			else if (direction == Vector3.right)
				ghostIntroAnimatorContainer.AnimateRight(startFrame);

			float maxSpeed = speed;
			speed = 0.1f;
			// Running for time minus delay keeps the ghost's motion ending together with the
			// victim's; it stops early if play is pressed.
			while (time - delay > 0f && !hasPressedPlay)
			{
				// Compounding per frame: with ghostAcceleration 2 and deltaTime 0.02 the speed
				// grows by 4% each frame, up to maxSpeed.
				speed = speed * (1f + Time.deltaTime * ghostAcceleration);
				speed = Mathf.Min(speed, maxSpeed);
				introGhostTransform.position += direction * speed * Time.deltaTime;

				time -= Time.deltaTime;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Applies the same uniform scale and z to victim and ghost while keeping their x and y, so
	/// legs call it after setting positions.
	/// </summary>
	void SetScaleAndZ(float scale, float z)
	{
		myTransform.localScale = new Vector3(scale, scale, scale);
		introGhostTransform.localScale = new Vector3(scale, scale, scale);
		Vector3 pos = myTransform.position;
		pos.z = z;
		myTransform.position = pos;
		pos = introGhostTransform.position;
		pos.z = z;
		introGhostTransform.position = pos;
	}

	void SetY(float y)
	{
		Vector3 pos = myTransform.position;
		pos.y = y;
		myTransform.position = pos;
		pos = introGhostTransform.position;
		pos.y = y;
		introGhostTransform.position = pos;
	}

	/// <summary>
	/// Loads the normal and _Light variants for one name, then wraps both lists (either may be
	/// null) in a queued animator bound to this transform.
	/// </summary>
	public AnimateQueued CreateAnimateQueued(string animationString)
	{
		GetAnimationFromResources(animationString);
		return new AnimateQueued(_loadedAnimList, _loadedAnimList_Light, null, myTransform, false);
	}

	void GetAnimationFromResources(string loadAssetString)
	{
		_loadedAnimList = null;
		// Reset so a failed load leaves null rather than the previous animation's list.
		_loadedAnimList_Light = null;
		GetAnimation(ref _loadedAnimList, loadAssetString);
		GetAnimation(ref _loadedAnimList_Light, loadAssetString + "_Light");
	}

	bool GetAnimation(ref List<MeshAnimationAsset> animations, string loadAssetString)
	{
		// The suffix goes after any _Light, so "oldman_Idle_2" on a low-memory device also tries
		// "oldman_Idle_2_Light_LowMem". Returns false and leaves the list unchanged when nothing
		// loads.
		string path = loadAssetString + GetLowMemExtension();
		MeshAnimationAsset animationAsset = Resources.Load<MeshAnimationAsset>(path);
		if (animationAsset != null)
		{
			if (animations == null)
				animations = new List<MeshAnimationAsset>();
			animations.Add(animationAsset);
			return true;
		}
		return false;
	}
}
