using UnityEngine;

/// <summary>
/// On a child of a lure that has no AudioSource of its own: holds the lure's sounds, which the lure
/// stops through TurnOffAudio when it switches.
/// </summary>
public class CalterelEvents : MonoBehaviour {

	public void TurnOffAudio() {
		foreach (AudioSource source in GetComponentsInChildren<AudioSource>()) {
			if (source.isPlaying) {
				source.Stop();
			}
		}
	}
}
