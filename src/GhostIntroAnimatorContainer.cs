/*
 * Picks a low-memory or normal animation list from device memory and builds five queued mesh
 * animators on this object's transform from that list's entries. The intro coroutine plays the
 * intro from frame 0 and yields for its full duration, so callers can wait on it. The boo
 * animators play from frame 0, and the fly methods first cancel every coroutine running on this
 * component.
 */
using UnityEngine;
using System.Collections;
using IxneTro;

public class GhostIntroAnimatorContainer : Container {

	private AnimateQueued introAnimator;
	private AnimateQueued booAnimator;
	private AnimateQueued flyLeftAnimator;
	private AnimateQueued flyRightAnimator;
	private AnimateQueued booAnimator2;

	
	void Awake(){
		// Devices reporting under 384 MB set the shared low-memory flag, which then selects the
		// lighter resource on the next line.
		if(SystemInfo.systemMemorySize < 384){
			RoomsHandler.isLowMemoryDevice = true;
		}
		AnimationListObject animationList = RoomsHandler.isLowMemoryDevice ? Resources.Load<AnimationListObject>("GhostIntro_LowMem") : Resources.Load<AnimationListObject>("GhostIntro");
		// On a failed load, Awake returns before assigning any animator, so every animator field
		// stays unset.
		if(animationList == null){
			Debug.LogError("Ghost intro AnimationListObject couldn't be loaded");
			return;
		}
		myTransform = GetComponent<Transform>();
		introAnimator = new AnimateQueued(animationList.animationList, myTransform);
		booAnimator = new AnimateQueued(animationList.animationList0, myTransform);
		flyLeftAnimator = new AnimateQueued(animationList.animationList2, myTransform);
		flyRightAnimator = new AnimateQueued(animationList.animationList3, myTransform);
		booAnimator2 = new AnimateQueued(animationList.animationList4, myTransform);
	}

	public IEnumerator AnimateIntroRoutine () {
		introAnimator.Animate(0);
		StartCoroutine(StartMusicAfterTime(introAnimator.AnimationToPlayDuration() * .95f));
		yield return new WaitForSeconds(introAnimator.AnimationToPlayDuration());
	}

	IEnumerator StartMusicAfterTime (float waitTime) {
		yield return new WaitForSeconds(waitTime);
	}

	public void AnimateBoo(){
		StartCoroutine(AnimateBooRoutine());
	}

	IEnumerator AnimateBooRoutine () {
		booAnimator.Animate(0);
		yield return new WaitForSeconds(booAnimator.AnimationToPlayDuration());
	}
	public void AnimateBoo2(){
		booAnimator2.Animate(0);
	}
	
	public void AnimateLeft(int startFrame){
		// Cancels a pending intro or boo coroutine before the flight starts.
		StopAllCoroutines();
		flyLeftAnimator.Animate(startFrame);
	}

	public void AnimateLeftReversed(){
		StopAllCoroutines();
		// Plays the left flight backwards from its current frame, so the ghost retraces from where
		// it is.
		flyLeftAnimator.AnimateReversed(flyLeftAnimator.currentFrame());
	}

	public void AnimateRight(int startFrame){
		StopAllCoroutines();
		flyRightAnimator.Animate(startFrame);
	}

}
