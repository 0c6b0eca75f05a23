/*
 * Places a transform at another transform's position, found directly or by object name, and goes
 * through a MoveSmooth when one is given.
 */
using UnityEngine;

public class MoveToTransform : LightComponentBase {
	private string dynamicMessage;
	private MoveSmooth moveSmooth;

	public MoveToTransform (Transform myTransform) : this (myTransform, null) { }
	public MoveToTransform (Transform myTransform, MoveSmooth moveSmooth) : base (myTransform) {
		this.moveSmooth = moveSmooth;
	}

	public void MoveToTransformOfName(string transformName) {
		GameObject tempObj = GameObject.Find(transformName);
		if (tempObj != null) {
			MoveIt(tempObj.transform.position);
		}
	}

	public void MoveToGivenTransform(Transform tran) {
		MoveIt(tran.position);
	}

	private void MoveIt(Vector3 position) {
		if (moveSmooth != null) {
			// ForcePosition also resets the smooth mover's target, so its MoveLoop does not pull
			// the object back; it keeps the current z, which the direct assignment does not.
			moveSmooth.ForcePosition(position);
		} else {
			myTransform.position = position;
		}
	}
}
