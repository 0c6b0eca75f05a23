/*
 * Builds a DepthHandler for this object from its named CBArea and inspector settings on enable,
 * and removes it from the handler's list on disable.
 */
using UnityEngine;

public class DepthObjectContainer : Container
{
	DepthHandler depthHandler;
	
	public string boxName;
	public bool groundedObject;
	public float collisionThickness;
	
	public string[] NeverBehindTags;
	
	public float forceDepthValue;
	public bool forceDepth;
	
	public bool transparent;
	
	public bool hiddenInFront;
	
	
	void OnEnable()
	{
		myTransform = GetComponent<Transform>();
		
		// Only the forced-depth constructor receives forceDepthValue.
		if (forceDepth)
		{
			depthHandler = new DepthHandler(myTransform, GetCBArea(boxName), groundedObject, collisionThickness, NeverBehindTags, hiddenInFront, forceDepthValue, transparent);
		}
		else
		{
			depthHandler = new DepthHandler(myTransform, GetCBArea(boxName), groundedObject, collisionThickness, NeverBehindTags, hiddenInFront, transparent);
		}
	}
	
	void OnDisable()
	{
		if (depthHandler != null)
		{
			depthHandler.RemoveFromList();
		}
	}
	
	public DepthHandler GetDepthHandler()
	{
		return depthHandler;
	}
}
