/*
 * Turns physics collisions into damage on a linked pod and plays a matching one-shot sound through
 * the attached AudioSource. Damage is the collision's relative speed times DamageScalar, and when
 * the pod's health reaches zero the explosion plays instead of any hit sound.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class RigidbodyDamageController : MonoBehaviour
{
    public PodRemoteLogic PodGameLogic;
    public float DamageScalar = 0.5f;

    public HealthHUD HUDHealth;

    public AudioClip[]  HitBig;
    public AudioClip[]  HitSmall;
    public AudioClip    Explode;

    AudioSource OneShots;


    // Use this for initialization
    void Start()
    {
        OneShots = GetComponent<AudioSource>();
    }

    void Update()
    {
    }

    void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Collision Vel: " + collision.relativeVelocity.magnitude);

        if (PodGameLogic != null)
        {
            PodGameLogic.ApplyDamage(collision.relativeVelocity.magnitude * DamageScalar);
            if (PodGameLogic.Health <= 0)
            {
                OneShots.volume = 1f;
                OneShots.clip = Explode;
                OneShots.Play();
                // The hit sounds below share the source, so they would cut the explosion.
                return;
            }
        }

        OneShots.volume = 0.3f;
        // Speed above 9 picks a random big hit, above 3 a random small hit, and 3 or less plays
        // nothing; for example, speed 10 with scalar 0.5 deals 5 damage and plays a big hit.
        if (collision.relativeVelocity.magnitude > 9f)
        {
            OneShots.clip = HitBig[Random.Range(0, HitBig.Length)];
            OneShots.Play();
        }
        else if (collision.relativeVelocity.magnitude > 3f)
        {
            OneShots.clip = HitSmall[Random.Range(0, HitSmall.Length)];
            OneShots.Play();
        }
    }
}
