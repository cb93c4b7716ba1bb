/*
 * An enemy gun placement. While it is activated and its target is in range, it fires a projectile
 * every FiringRate seconds, aimed with random error, but only when it is on screen. Activation
 * registers a reticle and, once, a gun HUD. Laser hits trigger an explosion and cost health. At
 * zero health the gun reports its destruction and deactivates for good.
 */
using UnityEngine;

public class EnemyShipProjectiles : MonoBehaviour
{
	public Transform ProjectilePrefab;
	public Transform Target;
    public float Speed = 20f;
	public float FiringRate = 2f;
	public float TriggerRange = 20f;
	public float ProjectileScale = 3f;
	public float RandomAccuracy = 10f;
	public int DamageWhenHit = 5;
	public int Health = 100;
	public bool Activated = true;
	public Transform ExplosionPoint;
	private GunHUD Gunhud;
    private int RecticleHandle;
	private float Timer;
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!Activated)
			return;

		// Without an assigned target, it aims at the gunner's ship.
		if(Target == null && GunnerLogic.instance != null)
		{
			Target = GunnerLogic.instance.StarBug;
		}

		float dist = Vector3.Distance(this.transform.position, Target.position);
		if(dist <= TriggerRange)
		{
			Timer += Time.deltaTime;
			// Timer resets after every attempt, even off screen, so an off-screen gun skips a
			// whole cycle. Leaving range also resets it.
			if(Timer >= FiringRate)
			{
				if(IsOnScreen())
				{
					// The aim point is offset by up to RandomAccuracy units in a random direction.
					Vector3 errorForce = Random.insideUnitSphere * RandomAccuracy;
					this.transform.LookAt(Target.position + errorForce);
					Transform proj = Instantiate(ProjectilePrefab, this.transform.position, this.transform.rotation);
					proj.localScale = new Vector3(ProjectileScale, ProjectileScale, ProjectileScale);
					Rigidbody rb = proj.GetComponent<Rigidbody>();
					rb.AddForce(this.transform.forward * Speed);
				}
				Timer = 0f;
			}
		}
		else
		{
			Timer = 0f;
		}
	}

    public void SetActivated(bool onOff)
    {
        // A gun with no health left can never be reactivated.
        if (onOff && Health <= 0)
            return;

        // The reticle is registered or released only on an actual change, so repeated calls don't
        // register twice.
        if(Activated != onOff)
        {
            Activated = onOff;
            if(onOff)
            {
                 RecticleHandle = ReticleManager.instance.RegisterReticle(this.transform, ReticleManager.ReticleType.GunPlacement);
            }
            else
                ReticleManager.instance.UnregisterReticle(RecticleHandle);

            // The HUD entry is requested only once per gun.
            if(onOff && Gunhud == null)
                Gunhud = GunnerLogic.instance.RegisterGunToDestroy();
        }
    }

	void HitByLaser()
	{
		if(Health > 0)
		{
				ExplosionManager.instance.DoExplosion(ExplosionPoint);
				// Each hit removes DamageWhenHit and health floors at zero. With 100 health and 5
				// per hit, the gun takes 20 hits.
				Health -= DamageWhenHit;
				if(Health <= 0)
				{
					Health = 0;
					GunnerLogic.instance.GunDestroyed();
					SetActivated(false);
				}
				if(Gunhud != null)
				{
					Gunhud.SetHealth(Health);
				}
		}
	}


	bool IsOnScreen()
	{
		// The gun counts as on screen only when it is in front of the camera (z not negative) and
		// within the pixel bounds.
		Vector3 screenPos = Camera.main.WorldToScreenPoint(this.transform.position);
		bool res = true;
		if(screenPos.z < 0f)
		{
			res = false;
		}
		if(screenPos.x < 0 || screenPos.x > Screen.width)
		{
			res = false;
		}
		if(screenPos.y < 0 || screenPos.y  > Screen.height)
		{
			res = false;
		}
		return res;
	}
}
