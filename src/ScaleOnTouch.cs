/*
 * Eases a transform's local scale toward a goal set by SetScale; until then the goal is the
 * starting scale, so ScaleLoop changes nothing.
 */
using UnityEngine;

public class ScaleOnTouch : LightComponentBase {
	private Vector3 goalScale;
	private float scaleTime;

	public ScaleOnTouch (Transform transform, float scaleTime) : base (transform) {
		this.scaleTime = scaleTime;
		goalScale = myTransform.localScale;
	}

	public void SetScale(Vector3 scale) {
		goalScale = scale;
	}

	public void ScaleLoop () {
		myTransform.localScale = Vector3.Lerp (myTransform.localScale, goalScale, Time.fixedDeltaTime * scaleTime);
	}
}
