/*
 * Fires one projectile per request. Fire only raises a flag, and the next Update plays a random
 * shot sound, clones the prefab at SourceObj, copies this launcher's damage onto the clone and
 * pushes it forward.
 */
using UnityEngine;

public class GunProjectiles : MonoBehaviour 
{
	public float Speed = 20.0f;
	public float MaxDistance = 50.0f;
	public float DamageAmount = 50.0f;

	public Transform SourceObj;
	public Transform ProjectilePrefab;

	public AudioClip[] ShootSFX;

	private AudioSource OneShotSFX;
	private bool HasFired = false;
	
	// Use this for initialization
	void Start () 
	{
		OneShotSFX = GetComponent<AudioSource>();
	}
	
	public void FireBazookoid()
	{
		this.Fire ();
	}

	public void Fire()
	{
		// Several Fire calls within one frame collapse into a single shot.
		this.HasFired = true;
	}

	// Update is called once per frame
	void Update () 
	{
		if (HasFired)
		{
			// Integer Random.Range excludes its upper bound, so any clip in ShootSFX can be
			// chosen.
			OneShotSFX.clip = ShootSFX[Random.Range(0, ShootSFX.Length)];
			OneShotSFX.Play();

			Transform clone = Instantiate(ProjectilePrefab, SourceObj.position, SourceObj.rotation);
			GunProjectile proj = clone.GetComponent<GunProjectile>();
			proj.DamageAmount = this.DamageAmount;
			Rigidbody r = clone.GetComponent<Rigidbody>();
			r.AddForce( SourceObj.forward * Speed );

			HasFired = false;
		}
	}
}
