/*
 * Drives a boo button whose animations follow a three-level scare state. The state is chosen by
 * ghost proximity callbacks and by whether the victim is nervous, and a heartbeat sound plays
 * while the victim is nervous. Messenger messages switch touch on and off, and a press broadcasts
 * BooButtonPressed and locks touch until a re-enabling message arrives. Every animation goes
 * through StartAnimationCoroutine, whose single Animating timer runs PostAnimationDelegate when
 * the clip ends, chaining a start or press clip into the state's loop.
 */
using UnityEngine;
using System.Collections;
using IxneTro;

public class BooButtonContainer : Container
{
	/// <summary>
	/// Scare levels; each selects its own start, loop and press animator.
	/// </summary>
	enum ButtonState
	{
		DEFAULT,
		MEDIUM_SCARY,
		LARGE_SCARY
	}
	
	private delegate void BooButtonDelegate();
	/// <summary>
	/// Run by Animating once the current clip's duration has passed; AnimateLoop clears it, so a
	/// loop never chains into another animation.
	/// </summary>
	BooButtonDelegate PostAnimationDelegate;
	
	private TouchInputParser touchInputParser;
	
	private AnimateQueued defaultStateStartAnimator;
	public MeshAnimationAsset[] defaultStateStartAnimations;	
	
	private AnimateQueued defaultStateLoopAnimator;
	public MeshAnimationAsset[] defaultStateLoopAnimations;
	
	private AnimateQueued defaultStatePressAnimator;
	public MeshAnimationAsset[] defaultStatePressAnimations;
	
	
	private AnimateQueued mediumScareStateStartAnimator;
	public MeshAnimationAsset[] mediumScareStateStartAnimations;	
	
	private AnimateQueued mediumScareStateLoopAnimator;
	public MeshAnimationAsset[] mediumScareStateLoopAnimations;
	
	private AnimateQueued mediumScareStatePressAnimator;
	public MeshAnimationAsset[] mediumScareStatePressAnimations;
	
	
	private AnimateQueued largeScareStateStartAnimator;
	public MeshAnimationAsset[] largeScareStateStartAnimations;	
	
	private AnimateQueued largeScareStateLoopAnimator;
	public MeshAnimationAsset[] largeScareStateLoopAnimations;
	
	private AnimateQueued largeScareStatePressAnimator;
	public MeshAnimationAsset[] largeScareStatePressAnimations;
	
	private ButtonState state = ButtonState.DEFAULT;
	/// <summary>
	/// Compared with state in AnimateOnStateChanged so a start clip plays only when the level
	/// changes; each state handler copies state into it afterwards.
	/// </summary>
	private ButtonState previousState = ButtonState.DEFAULT;
	
	/// <summary>
	/// Any of these messages re-enables touch after a press or after the ghost was spotted.
	/// </summary>
	string[] messagesForEnableTouch = new string[] {"SmallBooFinished","AfterScare", "AfterSpotted", "Switched Room", "GhostRevealed"};
	
	private GhostContainer ghost;
	private VictimContainer victimContainer;
	
	private bool touchEnabled = true;
	
	void OnEnable()
	{
		foreach (string message in messagesForEnableTouch)
		{
			Messenger.AddListener(message, EnableTouch);
		}
		
		Messenger.AddListener("Ghost Spotted", DisableTouch);
		Messenger.AddListener("GhostLockedIn", DisableTouch);
		
		Messenger.AddListener<float>("FadeToBlack", StopHeartBeat);
		
		Messenger.AddListener<GameObject>("Spawn", UpdateVictim);
		
		// GhostContainer.instance may not exist yet, so the proximity callbacks are attached by
		// polling.
		StartCoroutine(FindGhost());
    }
	
	/// <summary>
	/// Polls every 0.1 s until the ghost singleton is set, then assigns this button's three
	/// proximity handlers to it.
	/// </summary>
	IEnumerator FindGhost()
	{
		while (ghost == null)
		{
			ghost = GhostContainer.instance;
			yield return new WaitForSeconds(0.1f);
		}
		ghost.FarFromVictim = OnFarState;
		ghost.CloseToVictimAndVisible = OnCloseVisibleState;
		ghost.CloseToVictimAndHidden = OnCloseHiddenState;
	}
    
    /// <summary>
    /// Mirrors every registration made in OnEnable, through Container's guarded RemoveListener.
    /// </summary>
    void OnDisable()
	{
		foreach (string message in messagesForEnableTouch)
		{
			RemoveListener(message, EnableTouch);
		}
		
		RemoveListener("Ghost Spotted", DisableTouch);
		RemoveListener("GhostLockedIn", DisableTouch);
		
		RemoveListener<float>("FadeToBlack", StopHeartBeat);
		
		RemoveListener<GameObject>("Spawn", UpdateVictim);
    }
	
	/// <summary>
	/// The state handlers and OnPress use these animators, so they rely on Start having run; only
	/// the loop animators get true as the third argument.
	/// </summary>
	void Start()
	{
		myTransform = GetComponent<Transform>();
		
		defaultStateStartAnimator = new AnimateQueued(defaultStateStartAnimations, myTransform);
		defaultStateLoopAnimator = new AnimateQueued(defaultStateLoopAnimations, myTransform, true);
		defaultStatePressAnimator = new AnimateQueued(defaultStatePressAnimations, myTransform);
		mediumScareStateStartAnimator = new AnimateQueued(mediumScareStateStartAnimations, myTransform);
		mediumScareStateLoopAnimator = new AnimateQueued(mediumScareStateLoopAnimations, myTransform, true);
		mediumScareStatePressAnimator = new AnimateQueued(mediumScareStatePressAnimations, myTransform);
		largeScareStateStartAnimator = new AnimateQueued(largeScareStateStartAnimations, myTransform);
		largeScareStateLoopAnimator = new AnimateQueued(largeScareStateLoopAnimations, myTransform, true);
		largeScareStatePressAnimator = new AnimateQueued(largeScareStatePressAnimations, myTransform);
		
		touchInputParser = GetComponent<TouchInputParser>();
		touchInputParser.OnPick = OnPress;
    }
	
	/// <summary>
	/// On each Spawn, binds the heartbeat to the new victim; an object without VictimContainer
	/// leaves the field null, and the close-state handlers then use the tag lookup.
	/// </summary>
	void UpdateVictim(GameObject victim)
	{
		victimContainer = victim.GetComponent<VictimContainer>();
		
		if (victimContainer != null)
		{
			victimContainer.OnNervousDelegate = PlayHeartBeat;
			victimContainer.OnCalmDelegate = StopHeartBeat;
		}
	}
	
	/// <summary>
	/// Fallback lookup by the Victim tag, used when no Spawn message has supplied a victim.
	/// </summary>
	void UpdateVictimUglyWayWichWillNeverHappenInTheRealApp()
	{
		victimContainer = GameObject.FindGameObjectWithTag("Victim").GetComponent<VictimContainer>();
		victimContainer.OnNervousDelegate = PlayHeartBeat;
		victimContainer.OnCalmDelegate = StopHeartBeat;
	}
	
	/// <summary>
	/// Ignored while touch is locked; otherwise plays the current state's press clip with the loop
	/// queued after it and locks touch until an enabling message arrives.
	/// </summary>
	void OnPress(VirtualTouch.VTouch ignore, bool ignoreAgain)
	{	
		if (touchEnabled == false)
		{
			return;
		}
			
		Messenger.Broadcast("BooButtonPressed", true);
		
		PostAnimationDelegate = AnimateLoop;	
		AnimatePress();
		
		touchEnabled = false;
	}
	
	/// <summary>
	/// For example, DEFAULT to MEDIUM_SCARY plays the medium start clip and then its loop;
	/// MEDIUM_SCARY reported again does nothing.
	/// </summary>
	void AnimateOnStateChanged()
	{
		if (previousState != state)
		{
			PostAnimationDelegate = AnimateLoop;	
			AnimateStart();
		}
	}
	
	void OnFarState()
	{	
		state = ButtonState.DEFAULT;
		AnimateOnStateChanged();
		previousState = state;
	}
	
	void OnCloseVisibleState()
	{
		if (victimContainer == null)
		{
			UpdateVictimUglyWayWichWillNeverHappenInTheRealApp();
		}

		// A visible ghost near a nervous victim gives MEDIUM_SCARY, near a calm one DEFAULT.
		state = victimContainer.IsNervous() ? ButtonState.MEDIUM_SCARY : ButtonState.DEFAULT;
		AnimateOnStateChanged();
		previousState = state;
	}
	
	void OnCloseHiddenState()
	{	
		if (victimContainer == null)
		{
			UpdateVictimUglyWayWichWillNeverHappenInTheRealApp();
		}
		
		// A hidden ghost scares one level more: LARGE_SCARY when nervous, MEDIUM_SCARY otherwise.
		state = victimContainer.IsNervous() ? ButtonState.LARGE_SCARY : ButtonState.MEDIUM_SCARY;
		AnimateOnStateChanged();
		previousState = state;
	}
	
	void PlayHeartBeat()
	{
		audio.Play();
	}
	
	/// <summary>
	/// Overload matching the float FadeToBlack message; the value is unused.
	/// </summary>
	void StopHeartBeat(float ignore)
	{
		StopHeartBeat();
	}
	
	void StopHeartBeat()
	{
		audio.Stop();
	}
	
	void AnimateStart()
	{
		if (state == ButtonState.DEFAULT)
		{
			StartAnimationCoroutine(defaultStateStartAnimator);
		}
		else if (state == ButtonState.MEDIUM_SCARY)
		{
			StartAnimationCoroutine(mediumScareStateStartAnimator);
		}
		else if (state == ButtonState.LARGE_SCARY)
		{
			StartAnimationCoroutine(largeScareStateStartAnimator);
		}
	}
	
	void AnimateLoop()
	{
		// Cleared first so the end of a loop clip triggers nothing.
		PostAnimationDelegate = null;
		
		if (state == ButtonState.DEFAULT)
		{
			StartAnimationCoroutine(defaultStateLoopAnimator);
		}
		else if (state == ButtonState.MEDIUM_SCARY)
		{
			StartAnimationCoroutine(mediumScareStateLoopAnimator);
		}
		else if (state == ButtonState.LARGE_SCARY)
		{
			StartAnimationCoroutine(largeScareStateLoopAnimator);
		}
	}
	
	void AnimatePress()
	{
		if (state == ButtonState.DEFAULT)
		{
			StartAnimationCoroutine(defaultStatePressAnimator);
		}
		else if (state == ButtonState.MEDIUM_SCARY)
		{
			StartAnimationCoroutine(mediumScareStatePressAnimator);
		}
		else if (state == ButtonState.LARGE_SCARY)
		{
			StartAnimationCoroutine(largeScareStatePressAnimator);
		}
	}
	
	/// <summary>
	/// Plays the animator, then restarts the single named Animating timer; stopping by name cancels
	/// an earlier clip's pending callback, so only the latest animation's end runs
	/// PostAnimationDelegate.
	/// </summary>
	void StartAnimationCoroutine(LightAnimationComponent animator)
	{
		animator.Animate();
		
		StopCoroutine("Animating");
		StartCoroutine("Animating", animator.AnimationToPlayDuration());
	}
	
	IEnumerator Animating(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		if (PostAnimationDelegate != null)
		{
			PostAnimationDelegate();
		}
	}
	
	private void EnableTouch()
	{			
		// Acts only on a change of the flag; re-enabling restarts the current state's loop.
		if (touchEnabled == false)
		{
			touchEnabled = true;
			AnimateLoop();
		}
	}
	
	private void DisableTouch()
	{
		// Disabling also restarts the loop, which replaces any pending press-to-loop callback.
		if (touchEnabled == true)
		{
			touchEnabled = false;
			AnimateLoop();
		}
	}
}
