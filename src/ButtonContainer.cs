/*
 * Abstract base for a pressable button. A pick inside the touch area may be vetoed by
 * PreAnimationDelegate; otherwise it plays the sound and animation, sets touchBusy and schedules
 * the subclass's PostAnimation. A release or a pick outside the area clears that callback, so
 * PostAnimation runs only while the timer is still pending.
 */
using System;
using UnityEngine;
using System.Collections;
using IxneTro;

public abstract class ButtonContainer : Container 
{
	public delegate bool StartButtonContainerDelegate();
	public StartButtonContainerDelegate PreAnimationDelegate;
	public StartButtonContainerDelegate PostAnimationDelegate;
	
	public Animation myAnimation;
	protected TouchInputParser touchInputParser;
	
	public MeshAnimator testMA;
	public MeshAnimationAsset testAnim;
	
	void Start ()
	{		
		myTransform = GetComponent<Transform>();
		
		//Memory check
		if (SystemInfo.systemMemorySize < 384)
		{
			RoomsHandler.isLowMemoryDevice = true;
		}
		
		touchInputParser = GetComponent<TouchInputParser>();
		touchInputParser.OnPick = OnPick;
		touchInputParser.OnRelease = OnRelease;
		
		// The object's own animation component, when present, overrides the inspector field.
		myAnimation = (animation != null) ? animation : myAnimation;
	}
	
	void OnPick(VirtualTouch.VTouch touch, bool insideTouchArea)
	{
		if (insideTouchArea)
		{
			bool doAnimation = true;
			
			if (PreAnimationDelegate != null)
			{
				doAnimation = PreAnimationDelegate();
			}
			
			if (doAnimation == false)
			{
				return;
			}
			
			if (audio != null && !audio.isPlaying)
			{
				audio.Play();
			}
			
			touchInputParser.touchBusy = true;
			PostAnimationDelegate = PostAnimation;
			
			StartAnimationCoroutine(testAnim);
		}
		else
		{
			PostAnimationDelegate = null;
		}
	}
	
	void OnRelease(VirtualTouch.VTouch touch, bool insideTouchArea)
	{
		PostAnimationDelegate = null;
	}
	
	/// <summary>
	/// With a mesh animator the callback fires at 75% of the clip, e.g. 1.5 s for a 2 s clip; the
	/// legacy clip length is used only without one.
	/// </summary>
	protected void StartAnimationCoroutine(MeshAnimationAsset meshAnim)
	{
		if (testMA != null)
		{
			testMA.Animation = meshAnim;
			testMA.Loop = 0;
			testMA.Stop(0);
			testMA.Play();
			
			StopCoroutine("Animating");
			StartCoroutine("Animating", meshAnim.Duration - (meshAnim.Duration * 0.25f));
		}
		
		if (myAnimation != null)
		{
			myAnimation.Play();
			
			if (testMA == null)//In case we dont have mesh reference, use legacy animation
			{
				StopCoroutine("Animating");
				StartCoroutine("Animating", myAnimation.clip.length);
			}
		}
		else if (testMA == null)
		{
			// With neither animation the callback is scheduled after zero seconds, so
			// PostAnimation still runs.
			StartCoroutine("Animating", 0);
		}
	}
	
	protected IEnumerator Animating(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		if (PostAnimationDelegate != null)
		{
			PostAnimationDelegate();
		}
	}
	
	protected abstract bool PostAnimation();
}
