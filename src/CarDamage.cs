/*
 * Handles collisions for the player's car. It plays a big or small hit sound by impact speed and
 * damages a struck NPC or enemy. It damages the player in proportion to impact speed and plays the
 * explosion clip once health is at or below zero. Nothing happens while PlayerLogic is unset.
 */
using UnityEngine;

public class CarDamage : MonoBehaviour
{
	public TaldaRiaThirdPersonController PlayerLogic;
	public AudioClip[] HitBig;
	public AudioClip[] HitSmall;
	public AudioClip Explode;
	public float DamageMultiplier = 0.05f;
	public float NPCSelfDamage = 15f;
	private AudioSource OneShots;


	// Use this for initialization
	void Start ()
	{
		OneShots = GetComponent<AudioSource>();

	}

	void OnCollisionEnter(Collision collision)
	{
		if(PlayerLogic == null)
		{
			return;
		}


		OneShots.volume = 0.3f;
		// An impact speed above 9 picks a big hit sound, above 3 a small one, and anything slower
		// plays nothing.
		if(collision.relativeVelocity.magnitude > 9f)
		{
			OneShots.clip = HitBig[Random.Range(0, HitBig.Length)];
			OneShots.Play();
		}
		else if(collision.relativeVelocity.magnitude > 3f)
		{
			OneShots.clip = HitSmall[Random.Range(0, HitSmall.Length)];
			OneShots.Play();
		}

        if (collision.gameObject.CompareTag("NPC") || collision.gameObject.CompareTag("Enemy"))
        {
            Debug.Log("Hit NPC...");

            // A struck NPC or Enemy must carry the controller. It takes 100 damage, and hitting an
            // NPC also costs the player NPCSelfDamage.
            TaldaRiaThirdPersonController enemy = collision.transform.GetComponent<TaldaRiaThirdPersonController>();
            enemy.HitCharacter(Vector3.zero, 100f);
			if(collision.gameObject.CompareTag("NPC"))
			{
            	PlayerLogic.HitCharacter(Vector3.zero, NPCSelfDamage);
			}
        }

        // An impact of 20 with multiplier 0.05 costs 1 health, on top of any NPC penalty.
        PlayerLogic.HitCharacter(Vector3.zero, collision.relativeVelocity.magnitude * DamageMultiplier);

		if(PlayerLogic.m_Health <= 0f)
		{
			OneShots.volume = 1f;
			OneShots.clip = Explode;
			OneShots.Play();
		}
	}
}
