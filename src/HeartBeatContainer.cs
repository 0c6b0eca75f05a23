/*
 * Plays or stops the attached audio source on StartHeartBeat and StopHeartBeat messages, listening
 * only while enabled.
 */
using UnityEngine;
using IxneTro;

public class HeartBeatContainer : Container {

	void OnEnable(){
		Messenger.AddListener("StartHeartBeat", StartHeartBeat);
		Messenger.AddListener("StopHeartBeat", StopHeartBeat);
	}

	void OnDisable(){
		RemoveListener("StartHeartBeat", StartHeartBeat);
		RemoveListener("StopHeartBeat", StopHeartBeat);
	}

	void StartHeartBeat(){
		audio.Play();
	}

	void StopHeartBeat(){
		if(this == null)
			return;
		audio.Stop();
	}
}
