/*
 * Matches this camera's orthographic size and position to the main camera whenever Resize Camera
 * is broadcast.
 */
using UnityEngine;

public class CameraContainer : Container 
{
	void OnEnable()
	{
		myTransform = GetComponent<Transform>();
		Messenger.AddListener("Resize Camera", Resize);
	}
	
	void OnDisable()
	{
		RemoveListener("Resize Camera", Resize);
	}
	
	void Resize()
	{		
		camera.orthographicSize = Camera.main.orthographicSize;
		myTransform.position = Camera.main.transform.position;
	}
}
