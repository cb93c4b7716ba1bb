/*
 * A fired projectile that destroys itself after TimeOut seconds or on its first qualifying trigger
 * contact. It passes DamageAmount to a player or enemy character it touches and reports player
 * hits to GunnerLogic.
 */
using UnityEngine;

public class GunProjectile : MonoBehaviour 
{
	public float TimeOut = 3.0f;
	public float DamageAmount = 5.0f;

	private float Timer;
	// Use this for initialization
	void Start () 
	{
		Timer = TimeOut;
	}

	// Update is called once per frame
	void Update () 
	{
		Timer -= Time.deltaTime;
		if (Timer <= 0.0f)
		{
			Destroy(this.gameObject);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Other projectiles and trigger volumes are passed through so the shot keeps flying; any
		// other collider, tagged or not, consumes it.
		if (other.CompareTag("Projectile"))
		{
			return;
		}
		if (other.CompareTag("Trigger"))
		{
			return;
		}

		if (other.CompareTag("Player"))
		{
			// Self Hit
			TaldaRiaThirdPersonController player = other.GetComponent<TaldaRiaThirdPersonController>();
			if (player)
			{
				player.HitCharacter(Vector3.zero, DamageAmount);
			}

			GunnerLogic game = GunnerLogic.instance;
			if (game)
			{
				game.RegisterHit(this.transform);
			}
		}
		else if (other.CompareTag("Enemy"))
		{
			// Opponent hit
			TaldaRiaThirdPersonController enemy = other.GetComponent<TaldaRiaThirdPersonController>();
			if (enemy)
			{
				enemy.HitCharacter(Vector3.zero, DamageAmount);
			}
		}

		Destroy(this.gameObject);
	}
}
