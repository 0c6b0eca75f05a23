/*
 * Shows a hint animation on hint or tutorial messages and hides it on hide or Big Boo messages.
 * Both show paths go through the string-named AnimateDelayed coroutine, so Disable can cancel a
 * pending show by name. When mainAnimator is assigned, the show also waits frame by frame until
 * its renderer is enabled.
 */
using UnityEngine;
using System.Collections;
using IxneTro;

public class InstructionAnimatorContainer : Container {

	AnimateQueued animator;
	public MeshAnimationAsset[] animations;
	public MeshRenderer mainAnimator;

	public float animateAfterSeconds = 10;

	void OnEnable () {
		Messenger.AddListener("HiddenBigBoo", Disable);
		Messenger.AddListener("VisibleBigBoo", Disable);
		Messenger.AddListener("GhostInTutorialHotspot", AnimateAfterTime);
		Messenger.AddListener("DisplayHint", Animate);
		Messenger.AddListener("HideHint", Hide);
		myTransform = GetComponent<Transform>();
		animator = new AnimateQueued(animations, myTransform, true);
	}

	void OnDisable () {
		RemoveListener("HiddenBigBoo", Disable);
		RemoveListener("VisibleBigBoo", Disable);
		RemoveListener("GhostInTutorialHotspot", AnimateAfterTime);
		RemoveListener("DisplayHint", Animate);
		RemoveListener("HideHint", Hide);
	}

	void AnimateAfterTime () {
		StartCoroutine("AnimateDelayed", animateAfterSeconds);
	}

	void Animate(){
		// Veteran players and the hallway skip the DisplayHint path; the tutorial path in
		// AnimateAfterTime has no such check.
		if(RoomsHandler.veteranPlayer || RoomsHandler.IsHallway()){
			return;
		}
		StartCoroutine("AnimateDelayed", 0);
	}

	IEnumerator AnimateDelayed (float delay) {
		yield return new WaitForSeconds(delay);
		if(mainAnimator != null){
			while(!mainAnimator.renderer.enabled){
				yield return null;
			}
		}
		animator.Show();
		animator.Animate(0);
	}

	void Hide () {
		animator.Hide();
	}

	void Disable () {
		StopCoroutine("AnimateDelayed");
		animator.Hide();
	}
}
