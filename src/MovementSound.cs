/*
 * Drives a looping AudioSource's volume and pitch from horizontal movement. MoveSound takes a
 * Vector3 delta, matching MoveSmooth's MoveDelegate. It eases both values toward amounts
 * proportional to the absolute x movement, then clamps them to the given ranges.
 */
using UnityEngine;

public class MovementSound : LightComponentBase {
	private Vector2 volumeRange;
	private Vector2 pitchRange;	

	private AudioSource moveAudioSource;

	#region Variables
	private float soundChangeSpeed = 1;
	private float volumeMultiplier = 1;
	private float pitchMultiplier = 1;
	private float moveMultiplier = 1;
	#endregion
	private float targetVolume;
	private float targetPitch;

	public MovementSound (Transform myTransform, float soundChangeSpeed, float volumeMultiplier, Vector2 volumeRange, Vector2 pitchRange, float moveMultiplier, AudioSource moveAudioSource) : base (myTransform) {
		this.soundChangeSpeed = soundChangeSpeed;
		this.volumeMultiplier = volumeMultiplier;
		this.volumeRange = volumeRange;
		this.pitchRange = pitchRange;
		this.moveMultiplier = moveMultiplier;

		this.moveAudioSource = moveAudioSource;

		// Without a source nothing plays, and MoveSound checks for the source as well.
		if (moveAudioSource != null) {
			moveAudioSource.Play ();
			moveAudioSource.loop = true;
		}
	}


	public void MoveSound (Vector3 moveDiff) {
		if (moveAudioSource != null) {
			float absMove = Mathf.Abs (moveDiff.x) * moveMultiplier;
			
			targetVolume = absMove * volumeMultiplier;
			targetPitch = absMove * pitchMultiplier;
			
			if (targetPitch < moveAudioSource.pitch) {
				// Each value moves toward its target by at most soundChangeSpeed * Time.deltaTime
				// per call; with speed 1 and deltaTime 0.02, a pitch of 1 aiming at 0 drops to
				// 0.98.
				moveAudioSource.pitch = Mathf.Max (targetPitch, moveAudioSource.pitch - soundChangeSpeed * Time.deltaTime);
			} else {
				moveAudioSource.pitch = Mathf.Min (targetPitch, moveAudioSource.pitch + soundChangeSpeed * Time.deltaTime);
			}

			if (targetVolume < moveAudioSource.volume) {
				moveAudioSource.volume = Mathf.Max (targetVolume, moveAudioSource.volume - soundChangeSpeed * Time.deltaTime);
			} else {
				moveAudioSource.volume = Mathf.Min (targetVolume, moveAudioSource.volume + soundChangeSpeed * Time.deltaTime);
			}

			// The clamp follows the easing, so a target below volumeRange.x, as when standing
			// still, settles at volumeRange.x rather than silence.
			moveAudioSource.volume = Mathf.Clamp (moveAudioSource.volume, volumeRange.x, volumeRange.y);
			moveAudioSource.pitch = Mathf.Clamp (moveAudioSource.pitch, pitchRange.x, pitchRange.y);
		}
	}
}
