using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// In the Attic: when the scared victim has left the screen ("VictimLeftScreen"), the main camera
/// and the "Camera"-tagged ones pan to x = moveToX at moveSpeed, then "FinishedPan" brings the
/// ghost into view there. The victim runs on at twice moveSpeed. The cameras are put back when the
/// Attic goes.
/// </summary>
public class AtticCameraContainer : Container {

	public static float moveSpeed = 1.5f;
	public static float moveToX = 5f;

	private float panned;

	void OnEnable() {
		Messenger.AddListener<string>("VictimLeftScreen", Pan);
	}

	void OnDisable() {
		RemoveListener<string>("VictimLeftScreen", Pan);
		if (panned != 0) {
			MoveCameras(-panned);
			panned = 0;
		}
	}

	void Pan(string ignore) {
		StopCoroutine("DoPan");
		StartCoroutine("DoPan");
	}

	IEnumerator DoPan() {
		float x = Camera.main.transform.position.x;
		while (x != moveToX) {
			float nextX = Mathf.MoveTowards(x, moveToX, moveSpeed * Time.deltaTime);
			MoveCameras(nextX - x);
			panned += nextX - x;
			x = nextX;
			yield return null;
		}
		UpdateScreenBounds();
		Messenger.Broadcast("FinishedPan");
	}

	static void MoveCameras(float deltaX) {
		List<Transform> cameras = new List<Transform>();
		if (Camera.main != null) {
			cameras.Add(Camera.main.transform);
		}
		foreach (GameObject cameraObject in GameObject.FindGameObjectsWithTag("Camera")) {
			if (!cameras.Contains(cameraObject.transform)) {
				cameras.Add(cameraObject.transform);
			}
		}
		foreach (Transform cameraTransform in cameras) {
			cameraTransform.position += new Vector3(deltaX, 0, 0);
		}
	}
}
