/*
 * Drives one flying asteroid, energy or health object from Spawn until it is collected, destroyed
 * or times out. Spawn places it and resets its grow-in and timeout; Update moves it along its
 * velocity, spins asteroids and scales the object up from zero. A laser hit pulls a pickup toward
 * the Starbug for collection or wears an asteroid down, and ship contact reports a pickup or hit
 * to GunnerLogic. KillObject deactivates the object when an EndlessEnvironment exists and destroys
 * it otherwise.
 */
using UnityEngine;

// For energy or randomly flying ship
public class GunnerObject : MonoBehaviour 
{
	public Transform ExplosionParticles;

	public float RotationSpeed = 150.0f;
	public float ScaleUpSpeed = 0.5f;
	public float NumHits = 1.0f;
	public float FlyToTime = 0.5f;

	private float Timer = 0f;
	private float Speed = 0.5f;
	private float Scale = 1.0f;
	private WaveManager.WaveType Type = WaveManager.WaveType.Asteroid;
	private Vector3 StartPos;
	private Vector3 Velocity;
	private Vector3 RandomRotation;
	private GunnerLogic GameLogic;
	private DamageMaterial DamageMat;
	private Transform FlyTowardsTarget;
	private Vector3 FlyTowardsStartPos;
	private float FlyTowardsTimer = 0f;
	private bool Spawned = false;
	private float ScaleTimer = 0f;
	private int ReticleHandle = 0;
	private bool FlyTowards = false;

	// Use this for initialization
	void Start () 
	{
		// Each axis spins at a random rate between 0 and RotationSpeed degrees per second.
		RandomRotation = new Vector3(Random.value, Random.value, Random.value) * RotationSpeed;
		DamageMat = GetComponent<DamageMaterial>();
		GameLogic = GunnerLogic.instance;
	}

	/// <summary>
	/// Objects can be spawned again, alive or after being killed and deactivated, so an asteroid's
	/// reticle is registered only on its first spawn after it was made or killed.
	/// </summary>
	public void Spawn(GunnerLogic gameLogic, WaveManager.WaveType type, Vector3 start, Vector3 direction, float speed, float timeOut, float scale)
	{
		this.GameLogic = gameLogic;
		Type = type;
		Speed = speed;
		StartPos = start;
		Velocity = direction;
		Timer = timeOut;

		transform.position = StartPos;
		transform.localScale = Vector3.zero;
		ScaleTimer = 0f;
		Scale = scale;
		
		if (!Spawned && (Type == WaveManager.WaveType.Asteroid))
		{
			ReticleHandle = ReticleManager.instance.RegisterReticle(this.transform, ReticleManager.ReticleType.Normal);
		}
		Spawned = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (FlyTowards)
		{
			FlyTowardsTimer -= Time.deltaTime;
			if (FlyTowardsTimer <= 0.0f)
			{
				FlyTowardsTimer = 0.0f;
			}

			// f is the elapsed fraction of FlyToTime: with FlyToTime 0.5 and 0.2 seconds left, f
			// is 0.6. Clamping the timer at zero lets f reach exactly 1, which triggers
			// collection.
			float f = 1.0f - (FlyTowardsTimer / FlyToTime);
			this.transform.position = Vector3.Lerp(FlyTowardsStartPos, FlyTowardsTarget.position, f);
			
			// Collected on arrival at the target.
			if (f >= 1f)
			{
				if (Type == WaveManager.WaveType.Energy)
				{
					GameLogic.RegisterEnergyCollect(this.transform);
				}
				else if (Type == WaveManager.WaveType.Health)
				{
					GameLogic.RegisterHealthCollect(this.transform);
				}

				KillObject();
				FlyTowards = false;
			}
		}

		// This runs after the fly-towards lerp, so while Spawned is set, drift along Velocity is
		// still added on top of the lerped position.
		if (Spawned)
		{
			float step = Speed * Time.deltaTime;
			transform.position += Velocity * step;
			
			if (Type == WaveManager.WaveType.Asteroid)
			{
				transform.Rotate(RandomRotation * Time.deltaTime);
			}
			
			// A timeout of -1 disables expiry.
			if (Timer != -1f)
			{
				Timer -= Time.deltaTime;
				if (Timer <= 0f)
				{
					KillObject();
				}
			}
			

			// Scale size
			if (ScaleTimer >= 0f)
			{
				// Grows linearly from zero to Scale over ScaleUpSpeed seconds, then sets
				// ScaleTimer to -1 to stop; with ScaleUpSpeed 0.5, the object is half size a
				// quarter-second in.
				ScaleTimer += Time.deltaTime;
				if (ScaleTimer >= ScaleUpSpeed)
				{
					ScaleTimer = -1f;
					transform.localScale = Vector3.one * Scale;
				}
				else
				{
					transform.localScale = Vector3.one * Scale * (ScaleTimer / ScaleUpSpeed);
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			switch (Type)
			{
				case WaveManager.WaveType.Energy:
					GameLogic.RegisterEnergyCollect(this.transform);
					break;
				case WaveManager.WaveType.Health:
					GameLogic.RegisterHealthCollect(this.transform);
					break;
				// Any type other than energy or health, asteroids included, counts as a hit on the
				// ship.
				default:
					GameLogic.RegisterHit(this.transform);
					break;
			}
			
			KillObject();
		}
	}

	void HitByLaser()
	{
		if ((Type == WaveManager.WaveType.Energy) || (Type == WaveManager.WaveType.Health))
		{
			UIAudioManager.PlayUIAudio(UIAudioManager.UISound.TapEnergy);

			// Move towards player instead
			FlyTowardsTarget = GunnerLogic.instance.StarBug;
			FlyTowards = true;
			FlyTowardsTimer = FlyToTime;
			FlyTowardsStartPos = transform.position;
		}
		else
		{
			// NumHits counts the laser hits left; each hit before the last only applies damage to
			// the material.
			NumHits--;
			if (NumHits <= 0.0f)
			{
				ExplosionManager.instance.DoExplosion(this.transform);
				KillObject();

				if (GameLogic != null)
				{
					GameLogic.RegisterAsteroidDestroyed();
				}
			}
			else
			{
				DamageMat.TakeDamage(10);
			}
		}
	}
	
	public void KillObject()
	{
		// Only asteroids hold a reticle and clear Spawned, so their next Spawn registers a fresh
		// reticle; other types keep Spawned set.
		if (Type == WaveManager.WaveType.Asteroid)
		{
			if (ReticleManager.instance)
			{
				ReticleManager.instance.UnregisterReticle(ReticleHandle);
			}
			Spawned = false;
		}
		
		if (EndlessEnvironment.instance != null)
		{
			// Too many spawning off-screen - deactivate
			this.gameObject.SetActive(false);
		}
		else
		{
			Destroy(this.gameObject);
		}
	}
}
