/*
 * Drives car sounds and optional flare scaling. Accelerating and braking play one-shot clips on
 * the object's own AudioSource, and a looping engine source follows speed in pitch and volume. The
 * loop stops while the game master reports a pause and restarts once on unpause, with WasPaused
 * tracking the change. Start must run before the Set methods, since it fetches the one-shot
 * source.
 */
using UnityEngine;

public class CarAudio : MonoBehaviour
{
	public AudioClip Breaking;
	public AudioClip Accelerating;
	public AudioClip Skidding;
	public AudioSource Loop;
	public float PitchSpeed = 0.1f;
	public float VolScale = 0.1f;
	public float FlareScale = 0.1f;
    public bool ScaleFlares;
    public Transform[] Flares;
    bool WasPaused;
	private AudioSource OneShotSFX;

	public void SetAccelerating()
	{
        // Accelerating never cuts off a one-shot that is already playing, whereas braking always
        // restarts the source.
        if (!OneShotSFX.isPlaying)
        {
		    OneShotSFX.clip = Accelerating;	
		    OneShotSFX.Play();
        }
	}

	public void SetBreaking()
	{
		OneShotSFX.clip = Breaking;
		OneShotSFX.Play();
	}

	public void SetSkidding()
	{

	}

	public void SetVelocity(float speed)
	{
		// Speed 10 with the default scales gives pitch 0.8 + 1 = 1.8 and volume 0.2 + 1 = 1.2.
		Loop.pitch = 0.8f + (speed * PitchSpeed);
		Loop.volume = 0.2f + (speed * VolScale);
        if (ScaleFlares)
        {
            // Flare size is clamped to 0..1. Speed 5 with FlareScale 0.1 gives a uniform scale of
            // 0.5.
            float newFlareScale = speed * FlareScale;
            if (newFlareScale < 0f)
                newFlareScale = 0f;
            else if(newFlareScale > 1f)
                newFlareScale = 1f;

            foreach (Transform t in Flares)
                t.localScale = new Vector3(newFlareScale, newFlareScale, newFlareScale);
        }
        
	}

    void Update()
    {
        if (GameMaster.instance)
        {
            if (GameMaster.instance.IsPaused())
            {
                WasPaused = true;
                Loop.Stop();
            }
            else if (WasPaused)
            {
                Loop.Play();
                WasPaused = false;
            }
        }
    }

	// Use this for initialization
	private void Start ()
	{
		OneShotSFX = GetComponent<AudioSource>();

	}

}
