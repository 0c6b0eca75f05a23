/*
 * Flashes a random subset of child mesh animators and pulses the current room's lighting at random
 * intervals. The loop restarts on each room switch message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IxneTro;

public class LightningContainer : Container {

	MeshAnimator[] liteningAnimators;

	public float minInterval = 5;
	public float maxInterval = 30;

	void Start () {
		myTransform = GetComponent<Transform>();
		liteningAnimators = GetComponentsInChildren<MeshAnimator>();
	}

	IEnumerator Litening () {
		// With the defaults the wait is between 5 and 30 seconds.
		float waitTime = Random.Range(minInterval, maxInterval);
		yield return new WaitForSeconds(waitTime);
		List<MeshAnimator> MAList = new List<MeshAnimator>(liteningAnimators);
		// Example with 4 animators: chance is 0.25 and likelihood starts at 1, so the first pass
		// always plays one; each pass lowers likelihood by 0.25, so there are at most 4 passes and
		// each later one is less likely to play. With no animators the loop is skipped.
		float chance = 1/(float)MAList.Count;
		float likelyhood = 1f;

		// Play animation once per room determined randomly
		while(MAList.Count > 0 && likelyhood > 0){
			if(Random.value > likelyhood){
				likelyhood -= chance;
			} else {
				likelyhood -= chance;
				int i = Random.Range(0, MAList.Count);
				MeshAnimator MA = MAList[i];
				MAList.Remove(MA);
				MA.Play(1);
			}
		}


		// Heavy effect
		RoomsHandler.GetCurrentRoom().LerpLightingEffect(0, .05f);
		// Each wait matches the preceding lerp's duration: dark, up to 4, down to 1, up to 2.5,
		// then back to 1.
		yield return new WaitForSeconds(.05f);
		RoomsHandler.GetCurrentRoom().LerpLightingEffect(4, .05f);
		yield return new WaitForSeconds(.05f);
		RoomsHandler.GetCurrentRoom().LerpLightingEffect(1, .1f);
		yield return new WaitForSeconds(.1f);
		RoomsHandler.GetCurrentRoom().LerpLightingEffect(2.5f, .05f);
		yield return new WaitForSeconds(.05f);
		RoomsHandler.GetCurrentRoom().LerpLightingEffect(1f, .2f);
		yield return new WaitForSeconds(.2f);

		// Each run schedules the next; a room switch stops the running chain and starts a new one.
		StartCoroutine(Litening());
	}
	
	void StartLitening() {
		StopAllCoroutines();
		StartCoroutine(Litening());
	}

	void OnEnable() {
		Messenger.AddListener("Switched Room", StartLitening);
	}

	void OnDisable () {
		RemoveListener("Switched Room", StartLitening);
		// Stops every flash when the object is disabled.
		foreach(MeshAnimator MA in liteningAnimators){
			MA.Stop(0);
		}
	}
}
