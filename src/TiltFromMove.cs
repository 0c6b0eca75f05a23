using UnityEngine;
using System.Collections;

/// <summary>
/// Leans the transform into its horizontal motion by turning its z rotation. The target tilt comes
/// from each move delta, or is held by TiltSmooth(float) until StopForceTilt; DoTheTilting turns
/// toward it every frame.
/// </summary>
public class TiltFromMove : LightComponentBase {
	private float tiltSpeed;
	private float tiltMultiplier;
	private float tiltMax;
	private float targetTilt;
	private bool forceTilt;

	public TiltFromMove(Transform transform, float tiltSpeed, float tiltMultiplier, float tiltMax) : base(transform) {
		this.tiltSpeed = tiltSpeed;
		this.tiltMultiplier = tiltMultiplier;
		this.tiltMax = tiltMax;
	}

	/// <summary>
	/// The delta is old position minus new, so moving right (negative x) tilts clockwise. No
	/// motion means upright. Ignored while a tilt is forced.
	/// </summary>
	public void TiltSmooth(Vector3 delta) {
		if (forceTilt) {
			return;
		}
		targetTilt = Mathf.Clamp(delta.x * tiltMultiplier, -tiltMax, tiltMax);
	}

	/// <summary>
	/// Holds this tilt until StopForceTilt.
	/// </summary>
	public void TiltSmooth(float tilt) {
		forceTilt = true;
		targetTilt = Mathf.Clamp(tilt, -tiltMax, tiltMax);
	}

	public void StopForceTilt() {
		forceTilt = false;
	}

	public IEnumerator DoTheTilting() {
		while (true) {
			Vector3 angles = myTransform.localEulerAngles;
			// Euler z comes as 0..360; as -180..180 so a lean to the right stays negative.
			float tilt = angles.z > 180 ? angles.z - 360 : angles.z;
			tilt = Mathf.Lerp(tilt, targetTilt, Time.deltaTime * tiltSpeed);
			angles.z = Mathf.Clamp(tilt, -tiltMax, tiltMax);
			myTransform.localEulerAngles = angles;
			yield return null;
		}
	}
}
