/*
 * Plays one-shot UI sound effects, each picked by a UISound value, through a single AudioSource on
 * the SFX mixer group. The static PlayUIAudio does nothing when no instance has woken, so callers
 * need no null check. ignoreListenerPause lets these sounds keep playing while AudioListener is
 * paused.
 */
using UnityEngine;

public class UIAudioManager : MonoBehaviour
{
	public enum UISound
	{
		Soft,
		Hard,
		Back,
		Expand,
		FoldOut,
		FoldIn,
		TapEnergy,
		CollectEnergy,
		HealthPickup
	};

	public AudioClip SFXSoft;
	public AudioClip SFXHard;
	public AudioClip SFXBack;
	public AudioClip SFXExpand;
	public AudioClip SFXFoldOut;
	public AudioClip SFXFoldIn;
	public AudioClip TappedEnergySFX;
	public AudioClip CollectEnergySFX;
	public AudioClip CollectHealthSFX;

	AudioSource Source;

	public static UIAudioManager instance { get; private set; }

	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start()
	{
		// Source is only created here, so PlaySound relies on Start having run.
		Source = HelperFunctions.CreateAudioSource(gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
		Source.ignoreListenerPause = true;
	}

	public static void PlayUIAudio(UISound soundID)
	{
		if (instance)
		{
			instance.PlaySound(soundID);
		} 
	}

	public void PlaySound(UISound soundID)
	{
		// Each enum value maps to exactly one clip field. A value without a case plays nothing.
		switch(soundID)
		{
			case UISound.Soft:
				Source.PlayOneShot(SFXSoft);
				break;
			case UISound.Hard:
				Source.PlayOneShot(SFXHard);
				break;
			case UISound.Back:
				Source.PlayOneShot(SFXBack);
				break;
			case UISound.Expand:
				Source.PlayOneShot(SFXExpand);
				break;
			case UISound.FoldOut:
				Source.PlayOneShot(SFXFoldOut);
				break;
			case UISound.FoldIn:
				Source.PlayOneShot(SFXFoldIn);
				break;
			case UISound.TapEnergy:
				Source.PlayOneShot(TappedEnergySFX);
				break;
			case UISound.CollectEnergy:
				Source.PlayOneShot(CollectEnergySFX);
				break;
			case UISound.HealthPickup:
				Source.PlayOneShot(CollectHealthSFX);
				break;
		}
	}
}
