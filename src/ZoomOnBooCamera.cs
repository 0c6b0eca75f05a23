/*
 * Drives the zoom, shake and darkening of every tracked camera when the game's messages report a
 * large scare, a greeting spot or a listen or eat action, and eases everything back on reset. Each
 * zoom call sets the tuning fields through SetValues and then calls Zoom. Zoom clamps the target
 * to the room bounds and starts coroutines that ease position, size, shake and lighting. Reset
 * stops all coroutines and eases the cameras, music volume and lighting back to their defaults.
 * The camera list and music source are found by polling coroutines, so a zoom needs both to have
 * been found first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ZoomOnBooCamera : Container
{
	public float zoom = 1;
	public float greetZoom = 1.3f;
	private float zoomInTime = 0.25f;
	private float greetZoomInTime = 0.25f;
	private float shakeDelay;
	/// <summary>
	/// A value of 99 means no shake is in progress. Shake counts it down and ResetShake puts it
	/// back to 99.
	/// </summary>
	private float shakeDuration = 99;
	private float cameraOffsetY;
	private Vector3 defaultPosition;
	private float defaultOrthographicSize;
	private List<GameObject> cameras;
	public float shakeIntensity;
	public float shakeDecay;
	private Vector3 originPosition;
	private Quaternion originRotation;
	private AudioSource musicPlayer;
	private float defaultVolume;
	private float zoomOutTime = 0.5f;
	private float lerpTime;
	private Vector3 lerpPosition;
	private float darknessTime;
	private bool listenZoom;
	private Dictionary<Renderer, bool> rendererDictionary;

	/// <summary>
	/// Subscribes to the scare, greet, reset, music and room-switch messages. OnDisable removes
	/// these same subscriptions.
	/// </summary>
	void OnEnable()
	{
		myTransform = GetComponent<Transform>();
		defaultPosition = new Vector3(0, 0, -3);
		defaultOrthographicSize = 2;
		Messenger.AddListener<string>("PlayingScaredLarge", OnBigBooZoom);
		Messenger.AddListener("StartRunningOut", Reset);
		Messenger.AddListener<Transform, float>("SpotPosition", OnGreetZoom);
		Messenger.AddListener<Transform, float>("PostSpotPosition", ResetDelayed);
		Messenger.AddListener("SpeedUpGreet", RemoveGreetListeners);
		Messenger.AddListener("KillMusic", KillMusic);
		Messenger.AddListener("Switched Room", UpdateCamerasAndBounds);

		StartCoroutine(FindCameras());
		StartCoroutine(FindMusic());
	}

	void Start()
	{
		Camera.main.transform.rotation = originRotation;
	}

	void UpdateCamerasAndBounds()
	{
		// This also halts FindMusic if it is still polling, so it is started again.
		StopAllCoroutines();
		StartCoroutine(FindCameras());
		StartCoroutine(FindMusic());
		UpdateScreenBounds();
	}

	IEnumerator FindCameras()
	{
		// Polls once per frame until at least one object tagged "Camera" exists. The list is
		// rebuilt on each pass and always ends with the main camera.
		GameObject[] otherCameras = null;
		while (otherCameras == null || otherCameras.Length < 1)
		{
			otherCameras = GameObject.FindGameObjectsWithTag("Camera");
			cameras = new List<GameObject>(otherCameras);
			cameras.Add(Camera.main.gameObject);
			yield return null;
		}
	}

	IEnumerator FindMusic()
	{
		// Keeps polling while the tagged object is missing or has no AudioSource. The volume found
		// first becomes the level that Reset restores.
		while (musicPlayer == null)
		{
			GameObject musicObject = GameObject.FindGameObjectWithTag("MusicPlayer");
			if (musicObject == null)
			{
				yield return null;
			}
			else
			{
				musicPlayer = musicObject.GetComponent<AudioSource>();
				defaultVolume = musicPlayer.volume;
				yield return null;
			}
		}
	}

	void OnDisable()
	{
		RemoveListener<string>("PlayingScaredLarge", OnBigBooZoom);
		RemoveListener("StartRunningOut", Reset);
		RemoveGreetListeners();
		RemoveListener("SpeedUpGreet", RemoveGreetListeners);
		RemoveListener("KillMusic", KillMusic);
		RemoveListener("Switched Room", UpdateCamerasAndBounds);
	}

	/// <summary>
	/// Also runs on "SpeedUpGreet", so after that message, greet spots no longer zoom or schedule a
	/// reset.
	/// </summary>
	void RemoveGreetListeners()
	{
		RemoveListener<Transform, float>("SpotPosition", OnGreetZoom);
		RemoveListener<Transform, float>("PostSpotPosition", ResetDelayed);
	}

	void OnGreetZoom(Transform spot, float ignore)
	{
		VirtualTouch.inputBusy = true;
		// Aims halfway between the victim's scare-area centre and the spot, so both stay in view.
		Vector3 newPos = GetVictimCenter() / 2 + spot.position / 2;
		newPos.z = defaultPosition.z;
		SetValues(0, 0, greetZoom, 0, greetZoomInTime, 0, 0);
		Zoom(newPos, greetZoom, false);
	}

	void OnBigBooZoom(string animationName)
	{
		VirtualTouch.inputBusy = true;
		// Must run before the offset is applied, because it sets cameraOffsetY and zoom for this
		// animation.
		SetAnimationSpecificData(animationName);
		Vector3 newPos = GetVictimCenter();
		newPos.z = defaultPosition.z;
		newPos.y += cameraOffsetY;
		Zoom(newPos, zoom, true);
	}

	public void ZoomOnListen()
	{
		VirtualTouch.inputBusy = true;
		Vector3 newPos = myTransform.position;
		newPos.z = defaultPosition.z;
		// SetValues has just set the zoom field to 0.75, and that field is the size passed to
		// Zoom.
		SetValues(0, 0, 0.75f, 0, 0.3f, 0, 0.3f);
		listenZoom = true;
		Zoom(newPos, zoom, false);
	}

	public void ZoomOnEat()
	{
		VirtualTouch.inputBusy = true;
		Vector3 newPos = myTransform.position;
		newPos.z = defaultPosition.z;
		SetValues(0, 0, 0.75f, 0, 0.3f, 0, 0.3f);
		Messenger.Broadcast("StopVictim");
		Zoom(newPos, zoom, false);
	}

	void SetAnimationSpecificData(string animationName)
	{
		// Removing "_LowMem" makes low-memory clips use the same values as their full versions.
		if (animationName.Contains("_LowMem"))
		{
			animationName = animationName.Replace("_LowMem", string.Empty);
		}
		// Arguments in order: shake delay, shake duration, size, y offset, zoom-in time, shake
		// intensity, darkness time. For example, woman_ScaredLarge_2 shakes after 1.25 s for 0.2 s
		// at 0.1 intensity, zooms to size 1 in 0.25 s and darkens over 0.25 s. An unmatched name
		// keeps the previous values.
		switch (animationName)
		{
			case "oldman_ScaredLarge_1":
				SetValues(0.333f, 2.2f, 1.15f, 0, 0.5f, 0.025f, 0.25f);
				break;
			case "oldman_ScaredLarge_2":
				SetValues(0.6f, 0.2f, 1.5f, -0.333f, 0.5f, 0.09f, 0);
				break;
			case "oldman_ScaredLarge_3":
				SetValues(0f, 3.5f, 0.225f, 0.65f, 0.25f, 0.01f, 0.25f);
				break;
			case "woman_ScaredLarge_1":
				SetValues(0.2f, 1, 0.8f, 0.3f, 0.25f, 0.045f, 0.25f);
				break;
			case "woman_ScaredLarge_2":
				SetValues(1.25f, 0.2f, 1f, 0f, 0.25f, 0.1f, 0.25f);
				break;
			case "woman_ScaredLarge_3":
				SetValues(1.5f, 1f, 1.5f, -0.25f, 0.5f, 0.015f, 0);
				break;
			case "teenager_ScaredLarge_1":
				SetValues(1.3f, 0.175f, 1.3f, -0.25f, 0.25f, 0.1f, 0.25f);
				break;
			case "teenager_ScaredLarge_2":
				SetValues(0f, 0f, 1.3f, -0.25f, 4f, 0.05f, 0.5f);
				break;
			case "teenager_ScaredLarge_3":
				SetValues(0.2f, 2.5f, 0.5f, 0.4f, 4f, 0.0225f, 0.75f);
				break;
			case "twins_ScaredLarge_1":
				SetValues(0.25f, 0.9f, 1.5f, 0f, 0.25f, 0.025f, 0);
				break;
			case "twins_ScaredLarge_2":
				SetValues(0.85f, 0.175f, 1.2f, 0.1f, 1.9f, 0.015f, 0.5f);
				break;
			case "twins_ScaredLarge_3":
				SetValues(0.8f, 0.175f, 1.2f, 0.1f, 1.9f, 0.12f, 0.5f);
				break;
			case "boy_ScaredLarge_1":
				SetValues(1.5f, 99, 0.7f, 0f, 1f, 0.04f, 0.25f);
				break;
			case "boy_ScaredLarge_2":
				SetValues(3f, 99, 0.6f, 0f, 6.5f, 0.02f, 1f);
				break;
		}
	}

	private void SetValues(float shakeDelay, float shakeDuration, float zoom, float cameraOffsetY, float zoomInTime, float shakeIntensity, float darknessTime)
	{
		this.shakeDelay = shakeDelay;
		this.shakeDuration = shakeDuration;
		this.zoom = zoom;
		this.cameraOffsetY = cameraOffsetY;
		// Every zoom silences the music. Reset fades it back to the stored default volume.
		KillMusic();
		this.zoomInTime = zoomInTime;
		this.shakeIntensity = shakeIntensity;
		this.darknessTime = darknessTime;
	}

	private void KillMusic()
	{
		musicPlayer.volume = 0;
	}

	void Zoom(Vector3 newPos, float zoom, bool shake)
	{
		// Places the main camera at the target for a moment so the viewport corners show where the
		// view would fall.
		Camera.main.transform.position = newPos;
		Camera.main.orthographicSize = zoom;

		// Shifts the target by how far the view would overrun a bound. For example, if the left
		// edge would sit at -4.5 and screenBounds.x is -4, newPos.x moves right by 0.5.
		if (Camera.main.ViewportToWorldPoint(Vector3.zero).x < screenBounds.x)
		{
			newPos.x = Camera.main.transform.position.x + screenBounds.x - Camera.main.ViewportToWorldPoint(Vector3.zero).x;
		}
		else if (Camera.main.ViewportToWorldPoint(Vector3.one).x > rightCameraEdge)
		{
			newPos.x = Camera.main.transform.position.x + rightCameraEdge - Camera.main.ViewportToWorldPoint(Vector3.one).x;
		}
		if (Camera.main.ViewportToWorldPoint(Vector3.zero).y < screenBottom)
		{
			newPos.y = Camera.main.transform.position.y + screenBottom - Camera.main.ViewportToWorldPoint(Vector3.zero).y;
		}
		else if (Camera.main.ViewportToWorldPoint(Vector3.one).y > screenBounds.y)
		{
			newPos.y = Camera.main.transform.position.y + screenBounds.y - Camera.main.ViewportToWorldPoint(Vector3.one).y;
		}
		// Puts the camera back before the lerps start, so the main camera eases out from the
		// default position and size.
		Camera.main.transform.position = defaultPosition;
		Camera.main.orthographicSize = defaultOrthographicSize;
		// Reset's ResetShake puts the cameras here before easing back, also after a zoom without a shake.
		originPosition = newPos;

		if (shake)
		{
			// Starts before LerpPosition. Shake adds its noise around lerpPosition, which
			// LerpPosition updates each frame.
			StartCoroutine("Shake", newPos);
		}


		lerpTime = zoomInTime;
		StartCoroutine("LerpPosition", newPos);
		StartCoroutine("LerpZoom", zoom);
		if (darknessTime > 0)
		{
			// Darkens the room to 0 over darknessTime and hides the objects tagged "HideOnScare".
			// ResetLighting undoes both after a reset.
			RoomsHandler.GetCurrentRoom().LerpLightingEffect(0, darknessTime);
			StartCoroutine(ToggleHideObjects(0, true));
		}
	}

	IEnumerator ToggleHideObjects(float waitTime, bool hide)
	{
		yield return new WaitForSeconds(waitTime);
		if (hide)
		{
			// Each renderer's earlier enabled state is kept, so unhiding re-enables only those
			// that were on before. A second hide before the unhide keeps the states of the first.
			if (rendererDictionary == null)
				rendererDictionary = new Dictionary<Renderer, bool>();
			GameObject[] GOs = GameObject.FindGameObjectsWithTag("HideOnScare"); // Get all GOs
			foreach (GameObject GO in GOs) {
				Renderer[] rends = GO.GetComponentsInChildren<Renderer>(); // Find all of their renderers including children
				foreach (Renderer rend in rends) {
					if (!rendererDictionary.ContainsKey(rend))
						rendererDictionary.Add(rend, rend.enabled);
					rend.enabled = false;  // Set them off
				}
			}
		}
		else
		{
			foreach (KeyValuePair<Renderer, bool> KVP in rendererDictionary)
			{
				if (rendererDictionary[KVP.Key])
				{
					KVP.Key.enabled = true;
				}
			}
			rendererDictionary.Clear();
		}
	}

	static Vector3 GetVictimCenter()
	{
		GameObject victim = GameObject.FindWithTag("Victim");
		CBArea scareArea = GetCBAreaForTransform("ScareArea", victim.transform);
		return scareArea.GetCenter();
	}

	float GetCameraWidth()
	{
		// World width of the orthographic view. For example, size 2 at aspect 1.5 gives 2 × 2 ×
		// 1.5 = 6 units.
		return 2f * Camera.main.orthographicSize * Camera.main.aspect;
	}

	IEnumerator LerpPosition(Vector3 destination)
	{
		// Each camera's start position is captured once, with z forced to the default depth, so
		// the ease interpolates from fixed endpoints.
		Vector3[] startPositions = new Vector3[cameras.Count];
		for (int i = 0; i < startPositions.Length; i ++)
		{
			Vector3 lerpStartPosition = cameras[i].transform.position;
			lerpStartPosition.z = defaultPosition.z;
			startPositions[i] = lerpStartPosition;
		}
		float currentLerpValue = 0f;
		float startTime = Time.time;
		while (currentLerpValue < 1)
		{
			float elapsedTime = Time.time - startTime;
			// The eased progress is capped at 1, so the loop ends on the exact destination.
			currentLerpValue = (float)Cubic.EaseOut(elapsedTime, 0, 1, lerpTime);
			currentLerpValue = Mathf.Min(1, currentLerpValue);
			for (int i = 0; i < cameras.Count; i ++)
			{
				cameras[i].transform.position = Vector3.Lerp(startPositions[i], destination, currentLerpValue);
				// Holds the position of the last camera in the list, which is the main camera.
				// Shake reads it as its centre.
				lerpPosition = cameras[i].transform.position;
			}
			yield return null;
		}
	}

	IEnumerator LerpZoom(float endValue)
	{
		float[] startSizes = new float[cameras.Count];
		for (int i = 0; i < startSizes.Length; i ++)
		{
			startSizes[i] = cameras[i].camera.orthographicSize;
		}
		float currentLerpValue = 0f;
		float startTime = Time.time;
		while (currentLerpValue < 1)
		{
			float elapsedTime = Time.time - startTime;
			currentLerpValue = (float)Cubic.EaseOut(elapsedTime, 0, 1, lerpTime);
			currentLerpValue = Mathf.Min(1, currentLerpValue);
			for (int i = 0; i < cameras.Count; i ++)
			{
				cameras[i].camera.orthographicSize = Mathf.Lerp(startSizes[i], endValue, currentLerpValue);
			}
			yield return null;
		}
		// Signals listen readiness only on a return to size 2. The StairsEast reset to size 4 does
		// not set it.
		if (endValue == defaultOrthographicSize)
		{
			GhostContainer.listenReady = true;
		}
	}

	IEnumerator Shake(Vector3 endPosition)
	{
		originPosition = endPosition;
		originRotation = Camera.main.transform.rotation;
		shakeDecay = 0.005f;
		yield return new WaitForSeconds(shakeDelay);
		// A duration of 0 skips the shake entirely. Animations given 99 keep shaking until Reset
		// stops all coroutines.
		if (shakeDuration == 0f)
		{
			yield break;
		}
		while (shakeDuration > 0f)
		{
			Vector3 newPosition = lerpPosition + Random.insideUnitSphere * shakeIntensity;
			// The roll offset is a fifth of the intensity. For example, intensity 0.1 gives a
			// value between -0.02 and 0.02, added straight to the quaternion's z component.
			float newRotation = Random.Range(-shakeIntensity, shakeIntensity)*0.2f;
			foreach (GameObject cameraGameObject in cameras)
			{
				cameraGameObject.transform.position = newPosition;
				cameraGameObject.transform.rotation = new Quaternion(originRotation.x, originRotation.y, originRotation.z + newRotation, originRotation.w);
			}
			shakeDuration -= Time.deltaTime;
			yield return null;
		}
		ResetShake();
	}

	void ResetShake()
	{
		// Restores the no-shake marker and zero intensity, so the next zoom starts calm unless
		// SetValues changes them.
		shakeDuration = 99;
		shakeIntensity = 0;
		foreach (GameObject cameraGameObject in cameras)
		{
			cameraGameObject.transform.position = originPosition;
			cameraGameObject.transform.rotation = originRotation;
		}
	}

	IEnumerator Flash()
	{
		// Darkens the room, flares it to 3 and then fades back to 0, over 0.05 s, 0.05 s and 0.15
		// s.
		RoomsHandler.GetCurrentRoom().LerpLightingEffect(0, 0.05f);
		yield return new WaitForSeconds(0.05f);
		RoomsHandler.GetCurrentRoom().LerpLightingEffect(3f, 0.05f);
		yield return new WaitForSeconds(0.05f);
		RoomsHandler.GetCurrentRoom().LerpLightingEffect(0f, 0.15f);
	}

	void ResetDelayed(Transform ignore, float delay)
	{
		// Resets after three quarters of the given delay. For example, a delay of 2 s resets after
		// 1.5 s.
		StartCoroutine(ResetDelayedCoroutine(delay * 0.75f));
	}

	public void Reset()
	{
		VirtualTouch.inputBusy = false;
		// ResetShake runs first because StopAllCoroutines may cut off a shake before it returns
		// the cameras to originPosition.
		ResetShake();
		lerpTime = zoomOutTime;
		// Also stops any zoom-in lerp, shake or pending delayed reset, so only the zoom-out
		// coroutines below stay running.
		StopAllCoroutines();
		StartCoroutine("LerpPosition", defaultPosition);
		if (RoomsHandler.CurrentRoomName() != "StairsEast")
		{
			StartCoroutine("LerpZoom", defaultOrthographicSize);
		}
		else
		{
			StartCoroutine("LerpZoom",4);
		}
		StartCoroutine("LerpAudioVolume", defaultVolume);
		Messenger.Broadcast("ZoomReset");
		if (darknessTime > 0)
		{
			// Starts brightening so that it ends as the 0.5 s zoom-out ends. For example,
			// darknessTime 0.25 waits 0.25 s and then brightens over 0.25 s, while darknessTime
			// 0.75 starts at once.
			StartCoroutine("ResetLighting", Mathf.Max(0, zoomOutTime - darknessTime));
		}
	}

	IEnumerator ResetLighting(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		RoomsHandler.GetCurrentRoom().LerpLightingEffect(1f, darknessTime);
		StartCoroutine(ToggleHideObjects(0, false));
	}

	IEnumerator LerpAudioVolume(float endValue)
	{
		float currentLerpValue = 0f;
		while (currentLerpValue < 1)
		{
			// Progress rises linearly over lerpTime. Each frame lerps from the current volume, so
			// the fade moves quickly at first and lands on the end value when progress reaches 1.
			currentLerpValue += (1/lerpTime) * Time.deltaTime;
			musicPlayer.volume = Mathf.Lerp(musicPlayer.volume, endValue, currentLerpValue);
			yield return null;
		}
	}

	IEnumerator ResetDelayedCoroutine(float delay)
	{
		// Waits, then performs the same full reset as the "StartRunningOut" message.
		yield return new WaitForSeconds(delay);
		Reset();
	}
}
