/*
 * When VictimLeftScreen names a victim, raises this object by that victim's offset, plays the
 * climbing animation reversed and moves it down at moveSpeed units per second without end. After
 * it has been in view and then leaves it, it broadcasts ClimbingVictimLeftScreen and destroys
 * itself.
 */
using UnityEngine;
using System.Collections;
using IxneTro;

public class ClimbingVictimContainer : Container {
	
	public float moveSpeed = 0.2f;
	
	public float oldmanOffset = 0.5f;
	public float womanOffset = 0.5f;
	public float teenagerOffset = 0.5f;
	public float boyOffset = 0.5f;
	public float twinsOffset = 0.5f;
	
	private bool exited = false;
	
	private MeshAnimationAsset animAssetToUse;
	private AnimateQueued animatorToUse;
	
	void OnEnable()
	{
		RoomsHandler.finishedTutorial = false;
		myTransform = GetComponent<Transform>();
		
		Messenger.AddListener<string>("VictimLeftScreen", Climb);
	}
	
	void OnDisable()
	{
		RemoveListener<string>("VictimLeftScreen", Climb);
    }
	
	/// <summary>
	/// Must be called before Climb, which builds its animator from this asset.
	/// </summary>
	public void SetClimbingAnim (MeshAnimationAsset newAnim)
	{
		animAssetToUse = newAnim;
	}
	
	
	void Climb(string victimName)
	{
		// Unlisted names get no offset.
		switch (victimName)
		{
			case "oldman": AddOffset(oldmanOffset); break;
			case "woman": AddOffset(womanOffset); break;
			case "teenager": AddOffset(teenagerOffset); break;
			case "boy": AddOffset(boyOffset); break;
			case "twins": AddOffset(twinsOffset); break;
		}
		animatorToUse = new AnimateQueued(animAssetToUse, myTransform, true);
		animatorToUse.AnimateReversed();
		
		StartCoroutine(MoveDown());		
	}
	
	void AddOffset(float offset)
	{
		myTransform.position += new Vector3(0, offset, 0);
	}
	
	/// <summary>
	/// The exit watch starts only once the object is in view, so one spawned off screen is not
	/// treated as having left; the exited flag limits the broadcast to one.
	/// </summary>
	void Update()
	{
		if (InsideCameraView())
		{
			StartCoroutine(BroadcastOnExit());
		}
	}
	
	IEnumerator MoveDown()
	{
		while(true)
		{			
			myTransform.position += Vector3.down * moveSpeed * Time.deltaTime;
			
			yield return null;
		}
	}
	
	IEnumerator BroadcastOnExit()
	{	
		while (true)
		{
			if (!InsideCameraView() && !exited)
			{
				exited = true;
				
				Messenger.Broadcast("ClimbingVictimLeftScreen");
				Destroy(gameObject);
				break;
			}
			
			yield return null;
		}
	}
	
	bool InsideCameraView()
	{
		// Tests the first child renderer's bounds against the main camera's frustum planes.
		return GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(Camera.main), GetComponentInChildren<Renderer>().bounds);
	}
}
