using UnityEngine;
using System.Collections;

/// <summary>
/// The gate in front of the parents' pages. It asks a grown-up to hold exactly two fingers on the
/// screen together for three seconds. Lifting every finger before that fails; Escape (the back
/// key) cancels. Either way it hides and calls back once: true only for a pass.
/// </summary>
public static class ParentalLock {
	public delegate void ParentalLockDelegate(bool success);

	/// <summary>
	/// True while the gate shows, up to the end of the frame in which it closes, so that other
	/// scripts' Update in that frame (Escape quits the menu) still see it.
	/// </summary>
	public static bool visible;

	private const float holdSeconds = 3f;

	private static ParentalLockDelegate callback;
	private static Gate gate;

	public static void Show(ParentalLockDelegate onDone) {
		if(visible) {
			Debug.Log("ParentalLock: already showing");
			return;
		}
		visible = true;
		callback = onDone;
		gate = new GameObject("ParentalLock").AddComponent<Gate>();
		Debug.Log("ParentalLock: shown. For grown-ups: hold two fingers on the screen together for " + holdSeconds + " seconds (Escape cancels)");
	}

	private static void Close(bool success) {
		ParentalLockDelegate onDone = callback;
		callback = null;
		visible = false;
		Object.Destroy(gate.gameObject);
		gate = null;
		if(onDone != null) {
			onDone(success);
		}
	}

	/// <summary>
	/// Reads the answer from the player's input each frame while the gate shows.
	/// </summary>
	private class Gate : MonoBehaviour {
		private bool attempted;
		private bool twoFingersDown;
		private float twoFingersSince;
		private bool closing;

		void Update() {
			if(closing) {
				return;
			}
			if(Input.GetKeyDown(KeyCode.Escape)) {
				Finish(false, "cancelled with Escape");
				return;
			}
			int fingers = Input.touchCount;
			if(fingers == 2) {
				if(!twoFingersDown) {
					twoFingersDown = true;
					attempted = true;
					twoFingersSince = Time.realtimeSinceStartup;
				}
				if(Time.realtimeSinceStartup - twoFingersSince >= holdSeconds) {
					Finish(true, "passed");
				}
				return;
			}
			// One finger, or a whole hand, does not count and starts the hold over.
			twoFingersDown = false;
			if(attempted && fingers == 0) {
				Finish(false, "failed: the fingers were lifted too soon");
			}
		}

		private void Finish(bool success, string how) {
			closing = true;
			Debug.Log("ParentalLock: " + how);
			StartCoroutine(CloseAtEndOfFrame(success));
		}

		private IEnumerator CloseAtEndOfFrame(bool success) {
			yield return new WaitForEndOfFrame();
			Close(success);
		}

		/// <summary>
		/// Destroyed while showing (a scene load): the gate hides without calling back.
		/// </summary>
		void OnDestroy() {
			if(gate == this) {
				gate = null;
				callback = null;
				visible = false;
			}
		}
	}
}
