/*
 * Scales a transform by its height between a floor edge and the screen bottom, and recomputes
 * those edges whenever a "Switched Room" message arrives.
 */
using UnityEngine;

public class SetScaleFromHeight : LightComponentBase {

	private float topEdge;
	private float bottomEdge;
	public Vector2 scales;

	private Vector3 startScale = Vector3.zero;

	public SetScaleFromHeight (Transform setTransform, Vector2 scales) : base (setTransform) {
		startScale = myTransform.localScale;
		this.scales = scales;
		FindFloorEdge();

		Messenger.AddListener("Switched Room", FindFloorEdge);
	}

	public void SetScale () {
		float t = (topEdge - bottomEdge);
		float y = (topEdge - myTransform.position.y);
		// This is 0 at topEdge, giving scales.x, and 1 at bottomEdge, giving scales.y; with top 2
		// and bottom -4, y -1 gives 0.5 and the scales' midpoint times the starting scale.
		float scaleAmount = y / t;

		Vector3 thisScale = startScale * Mathf.Lerp(scales.x, scales.y, scaleAmount);
		myTransform.localScale = thisScale;

	}

	private void FindFloorEdge () {
		// The object is gone: its listener goes with it.
		if (myTransform == null) {
			Messenger.RemoveListener("Switched Room", FindFloorEdge);
			return;
		}
		if (Camera.main == null)
			Debug.LogError("No main camera, unable to setup Scale thingy! Make sure main camera exists before calling this");
		bottomEdge = Camera.main.ViewportToWorldPoint(Vector3.zero).y;

		GameObject tempObj = GameObject.FindGameObjectWithTag("FloorEdge");
		if (tempObj != null) {
			// The top edge is the y of the FloorEdge-tagged object, or the viewport top when no
			// such object exists.
			topEdge = tempObj.transform.position.y;
		} else {
			topEdge = Camera.main.ViewportToWorldPoint(Vector3.one).y;
		}
	}
}
