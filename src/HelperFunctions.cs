/*
 * Static helpers that add an AudioSource to a game object and play one clip picked at random from
 * an array.
 */
using UnityEngine;
using UnityEngine.Audio;

public static class HelperFunctions {

	public enum MixerGroup {
		AudioGroup_SFX,
		AudioGroup_Music
	}

	public static AudioSource CreateAudioSource(GameObject gameObj, MixerGroup group) {
		return gameObj.AddComponent<AudioSource>();
	}

	public static void PlayRandomSound(AudioSource audioSource, AudioClip[] clipArray) {
		if(audioSource) {
			// Integer Random.Range excludes its upper bound, so r is always a valid index; the
			// array needs at least one clip.
			int r = Random.Range(0,clipArray.Length);
			audioSource.PlayOneShot(clipArray[r]);
		}
	}
}
