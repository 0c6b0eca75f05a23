/*
 * Node in a graph of linked path points; the non-serialized fields are scratch state for searches
 * plus a transform cached in Awake.
 */
using UnityEngine;

public class PathPoint : MonoBehaviour 
{
	public DoorContainer myDoor;
	public PathPoint[] points;

	public bool pantingPoint;

	[System.NonSerialized] public PathPoint originatorPoint;
	[System.NonSerialized] public float moveDistSqr;
	[System.NonSerialized] public Transform myTransform;
	[System.NonSerialized] public bool searchFlag;
	
	void Awake()
	{
		myTransform = this.transform;			
	}
}
