/*
 * Jitters this object's local rotation around the rotation captured in Start. Shake sets
 * ShakePower to ShakeIntensity. On each unpaused frame all four quaternion components are offset
 * by up to ±ShakePower×Scale, and ShakePower drops by ShakeDecay per second. When it reaches zero
 * the rotation snaps back. Pausing cancels any shake at once.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    /// <summary>
    /// Power lost per second; with the defaults (0.2 intensity, 0.3 decay) a shake lasts about 0.67
    /// seconds.
    /// </summary>
    public float ShakeDecay = 0.3f;

    // Amplitude of the shake. A larger value shakes the camera harder.
    public float ShakeIntensity = 0.2f;

    public float Scale = 0.2f;

    private Quaternion OriginRotation;

    private float ShakePower;

    public void Start()
    {
        OriginRotation = transform.localRotation;
    }

    public void Shake()
    {
        ShakePower = ShakeIntensity;
    }

    void Update()
    {
        if (GameMaster.instance && GameMaster.instance.IsPaused())
        {
            transform.localRotation = OriginRotation;
            ShakePower = 0.0f;
        }

        if (ShakePower > 0)
        {
            transform.localRotation = new Quaternion(OriginRotation.x + Random.Range(-ShakePower, ShakePower) * Scale,
                                                       OriginRotation.y + Random.Range(-ShakePower, ShakePower) * Scale,
                                                       OriginRotation.z + Random.Range(-ShakePower, ShakePower) * Scale,
                                                       OriginRotation.w + Random.Range(-ShakePower, ShakePower) * Scale);
            ShakePower -= ShakeDecay * Time.deltaTime;

            if (ShakePower <= 0.0f)
            {
                transform.localRotation = OriginRotation;
            }
        }
    }
}
