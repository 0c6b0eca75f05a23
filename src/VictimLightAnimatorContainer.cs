/*
 * Tracks whether the ghost is inside this 2D trigger and, each frame while it is and the trigger
 * is active, asks the shared ghost to check whether it has been spotted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VictimLightAnimatorContainer : Container
{
	bool containsGhost;
	GhostContainer ghost;
	bool activeTrigger = true;

	void Start()
	{
		// Taken in Start; CheckContainsGhost relies on it being set.
		ghost = GhostContainer.instance;
	}

	void OnEnable()
	{
		myTransform = GetComponent<Transform>();
	}

	void Update()
	{
		CheckContainsGhost();
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		GhostContainer gc = other.GetComponent<GhostContainer>();
		if (gc != null)
		{
			containsGhost = true;
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		GhostContainer gc = other.GetComponent<GhostContainer>();
		if (gc != null)
		{
			containsGhost = false;
		}
	}

	void CheckContainsGhost()
	{
		if (containsGhost && activeTrigger)
		{
			ghost.CheckVisibleWhenSpotted();
		}
	}

	public void InactivateForSeconds(float inactiveTime)
	{
		activeTrigger = false;
		// The string-based Stop and Start pair means a new call replaces any pending reactivation,
		// so the latest timeout wins.
		StopCoroutine("ActivateAfterSeconds");
		StartCoroutine("ActivateAfterSeconds", inactiveTime);
	}

	public void Inactivate()
	{
		// Also cancels a pending timed reactivation, so the trigger stays off until Activate.
		StopCoroutine("ActivateAfterSeconds");
		activeTrigger = false;
	}

	public void Activate()
	{
		StopCoroutine("ActivateAfterSeconds");
		activeTrigger = true;
	}

	IEnumerator ActivateAfterSeconds(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		Activate();
	}
}
