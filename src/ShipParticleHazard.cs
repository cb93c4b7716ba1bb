/*
 * Runs a repeating hazard cycle: a timer switches the effect on every RepeatTime seconds and off
 * once Duration seconds have passed, while a Player-tagged collider inside the trigger takes
 * damage during the on phase. Particles mode plays and stops the ParticleSystem and toggles the
 * Audio object, Object mode toggles Object and restarts its Animation, and Animation mode only
 * flips the active flag.
 */
using UnityEngine;
public class ShipParticleHazard : MonoBehaviour {

    public enum Type {
        Particles,
        Object,
        Animation
    }
    public Type HazardType;
    public Transform Audio;
    public float Duration = 2f;
    public float RepeatTime = 6f;
    public float Damage = 20f;

    public Transform Object;

    private float Timer;
    private bool IsActive;
    private bool PlayerIsInHazard;
    private TaldaRiaThirdPersonController Player = null;
    private Animation Anims;


    private ParticleSystem Particles;

    void Start () {
        if (HazardType == Type.Particles) {
            Particles = GetComponent<ParticleSystem> ();
        } else if (HazardType == Type.Object) {
            if (Object != null) {
                Object.gameObject.SetActive (false);
            }
            Anims = GetComponent<Animation> ();
        }

        // Starting at RepeatTime means that, with the defaults (Duration 2, RepeatTime 6), the
        // first Update switches the hazard on at once instead of after a full wait.
        Timer = RepeatTime;
        IsActive = false;
    }

    void OnEnable () {
        // Resetting here gives the same immediate start each time the object is enabled again.
        Timer = RepeatTime;
    }

    void Update () {
        Timer += Time.deltaTime;
        // Timer counts up from zero after each activation; with the defaults the effect stops at 2
        // seconds and fires again at 6, so it is on for 2 of every 6 seconds.
        if (Timer >= Duration) {
            // deactivate if needed / else ignore
            if (IsActive) {
                IsActive = false;
                switch (HazardType) {
                    case Type.Particles:
                        Particles.Stop ();
                        if (Audio != null) {
                            Audio.gameObject.SetActive (false);
                        }
                        break;
                    case Type.Object:
                        if (Object != null) {
                            Object.gameObject.SetActive (false);
                        }
                        break;
                    case Type.Animation:

                        break;
                }
            }

            // check if we need to activate again
            if (Timer >= RepeatTime) {
                // Activate
                switch (HazardType) {
                    case Type.Particles:
                        Particles.Clear ();
                        Particles.Play ();
                        if (Audio != null) {
                            Audio.gameObject.SetActive (true);
                        }
                        break;
                    case Type.Object:
                        if (Object != null) {
                            Object.gameObject.SetActive (true);
                        }
                        // Even though we could call Play somewhat next time
                        // lets use this, in case we use multiple hazards
                        // so we can easier diffrernciate through the animations
                        if (Anims) {
                            Anims.Rewind ();
                            Anims.Play ();
                        }
                        break;
                    case Type.Animation:

                        break;
                }
                IsActive = true;
                // Zeroing the timer begins the on phase, which the check above ends when Timer
                // reaches Duration.
                Timer = 0f;
            }
        }
        if (IsActive && PlayerIsInHazard) {
            // Damage of 100 or more is applied whole on every frame the player is inside; lower
            // values act as a per-second rate, e.g. Damage 20 at 60 fps deals about 0.33 per
            // frame.
            if (Damage >= 100f) {
                Player.HitCharacter (Vector3.zero, Damage);
            } else {
                Player.HitCharacter (Vector3.zero, Damage * Time.deltaTime);
            }
        }

    }

    void OnTriggerEnter (Collider other) {
        if (other.CompareTag ("Player")) {
            PlayerIsInHazard = true;
            // Player is kept after the exit, so damage depends only on PlayerIsInHazard.
            Player = other.GetComponent<TaldaRiaThirdPersonController> ();
        }
    }
    void OnTriggerExit (Collider other) {
        if (other.CompareTag ("Player")) {
            PlayerIsInHazard = false;
        }

    }
}
