/*
 * A touchable bowl: each pick spawns a food object at the touch point with a random tilt, hands
 * the touch to it and plays the on animation, then the idle loop. Messages set or clear the
 * parser's touchBusy flag.
 */
using UnityEngine;
using System.Collections;
using IxneTro;

public class BowlContainer : Container
{
	public GameObject foodPrefab;
	
	private TouchInputParser touchInputParser;
	
	private AnimateQueued idleAnimator;
	public MeshAnimationAsset[] idleAnimations;	
	
	private AnimateQueued onAnimator;
	public MeshAnimationAsset[] onAnimations;
	
	void OnEnable()
	{
		Messenger.AddListener("EndAllThings", DisableTouch);
		Messenger.AddListener("HiddenBigBoo", DisableTouch);
		Messenger.AddListener("StartRunningOut", EnableTouch);
	}
	
	void OnDisable()
	{
		RemoveListener("EndAllThings", DisableTouch);
		RemoveListener("HiddenBigBoo", DisableTouch);
		RemoveListener("StartRunningOut", EnableTouch);
    }
	
	void Start()
	{
		myTransform = GetComponent<Transform>();
		
		idleAnimator = new AnimateQueued(idleAnimations, myTransform, true);
		onAnimator = new AnimateQueued(onAnimations, myTransform);
		
		touchInputParser = GetComponent<TouchInputParser>();
		touchInputParser.OnPick = OnPick;
    }
	
	void OnPick(VirtualTouch.VTouch touch, bool insideTouchArea)
	{
		// Screen point to world, with z fixed at -2.2; the tilt is a whole-degree angle from -70
		// to 69, as integer Random.Range excludes its maximum.
		Vector3 foodSpawnPosition = Camera.main.ScreenToWorldPoint(touch.position);
		foodSpawnPosition.z = -2.2f;
		GameObject food = (GameObject)Instantiate(foodPrefab, foodSpawnPosition, Quaternion.Euler(0f, 0f, Random.Range(-70, 70)));
		// The touch is passed to the new food's parser and released from the bowl.
		food.GetComponent<TouchInputParser>().MyTouchFunctionNextFrame(touch);
		
		touchInputParser.ForceRelease();
		
		if (onAnimator.HasAnimations())
		{
			onAnimator.Animate();
			
			// Restarting by name means rapid picks delay the idle loop until the latest on clip
			// ends.
			StopCoroutine("IdleDelayed");
			StartCoroutine("IdleDelayed");
		}
	}
	
	IEnumerator IdleDelayed()
	{
		yield return new WaitForSeconds(onAnimator.AnimationToPlayDuration());
		
		idleAnimator.Animate();
	}
	
	private void DisableTouch()
	{
		touchInputParser.touchBusy = true;
	}
	
	private void EnableTouch()
	{
		touchInputParser.touchBusy = false;
	}
}
