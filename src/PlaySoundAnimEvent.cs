/*
 * Plays ClipToPlay on the object's AudioSource, if it has one.
 */
using UnityEngine;

public class PlaySoundAnimEvent : MonoBehaviour
{
	public AudioClip ClipToPlay;

	public void PlayAudioClip()
	{
		if(audio != null)
		{
			audio.clip = ClipToPlay;
			audio.Play();
		}
	}
}
