/*
 * Runs one free-flight session as a scene-wide singleton. Energy pickups, health pickups and hits
 * reported by other objects adjust the counters and ship health and drive the HUD, while Update
 * counts unpaused play time and checks for a win. HookUpCommonVariables wires the wave spawner,
 * ship follow target, camera shake and time objective, but does nothing unless a WaveManager sits
 * on the same object. A run ends once, through the fail screen at zero health or the results
 * screen with a score.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeFlyLogic : MonoBehaviour 
{
	private const int kShipHealthFull = 100;

	public static FreeFlyLogic instance { get; private set; }
	void Awake()
	{
		instance = this;
		OneShotSounds = GetComponent<AudioSource>();
	} 

	public ThemeDefinitions ThemeDefs;

	public Transform StarBug;
	public Vector3 StarbugStartOffset;
	
	public int MaxEnergyCollect = 250;		// max energy before auto-win
	
	public AudioSource Explosion;
	
	public int HealthPickupAmount = 5;
	
	public float TimeObjective = 0f;

	public int AsteroidDamageAmount = 10;

	public ParticleSystem ExplosionParticles;

	public float CameraHeightOffset = 1.5f;
	public float CameraRotation = 10.0f;

	public CameraShake CameraShakeObj;

	public HealthHUD HUDHealth;

	public Text CollectCounterText;
	
	private AudioSource OneShotSounds;
	private bool CompletedAllScanPoints = false;
	private bool HasEnded = false;
	private int ShipHealth;
	private float TimePlayed = 0f;
	private int HitCount = 0;
	private int CollectEnergyCount = 0;
	private WaveManager WaveMan;

	void PlaySound(AudioClip clip)
	{
		OneShotSounds.clip = clip;
		OneShotSounds.Play();
	}
	
	// Use this for initialization
	void Start () 
	{
		ThemeDefs.SetRandomSpaceBox();

		// Health starts full and the HUD is seeded with the same value, so later UpdateHealth
		// calls are measured against it.
		ShipHealth = kShipHealthFull;
		HUDHealth.StartHealth(ShipHealth);

	}
	
	// Update is called once per frame
	void Update () 
	{
		if (GameMaster.instance && GameMaster.instance.IsPaused())
		{
			return;
		}

		if (HasEnded)
		{
			return;
		}
		
		TimePlayed += Time.deltaTime;
		
		CheckForWinCondition();
	}

	public void HookUpCommonVariables(
		Transform spawnParent, 
		Jacovone.PathMagic path, 
		StarbugGunnerDefinitions gunnerDef, 
		Transform StarbugOffset, 
		CameraShake shake, 
		float timeObjective)
	{
		WaveMan = this.gameObject.GetComponent<WaveManager>();
		if (WaveMan)
		{
			WaveMan.SpawnParent = spawnParent;
			WaveMan.Path = path;
			WaveMan.GunnerDefinitions = gunnerDef;

			{
				SmoothFollow smooth = StarBug.gameObject.GetComponent<SmoothFollow>();
				if (smooth)
				{
					smooth.Target = StarbugOffset;
				}
			}

			CameraShakeObj = shake;
			TimeObjective = timeObjective;
		}
	}

	public void RegisterEnergyCollect(Transform trans)
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.CollectEnergy);
		CollectEnergyCount++;
		CollectCounterText.text = "ENERGY " + CollectEnergyCount;

		// Reaching MaxEnergyCollect stops further energy spawns; the count keeps rising with later
		// pickups, and each of them repeats the stop call.
		if (CollectEnergyCount >= MaxEnergyCollect)
		{
			WaveMan.StopEnergySpawns();
		}
		
		HUDHealth.UpdateEnergy(CollectEnergyCount);
	}

	public int GetShipHealth()
	{
		return this.ShipHealth;
	}

	public void RegisterHealthCollect(Transform trans)
	{
		ShipHealth += this.HealthPickupAmount;
		// Caps health at full: with 98 health and a pickup of 5, health becomes 100 rather than
		// 103.
		if (ShipHealth >= kShipHealthFull)
		{
			ShipHealth = kShipHealthFull;
		}

		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.HealthPickup);

		HUDHealth.UpdateHealth(ShipHealth);
	}

	public void RegisterHit(Transform trans)
	{
		this.HitCount++;

		ShipHealth -= AsteroidDamageAmount;

		// Health is clamped to 0 before the HUD update, so the HUD never shows a negative value;
		// PlayerDied shows the fail screen only once.
		if (ShipHealth <= 0)
		{
			ShipHealth = 0;
			PlayerDied();
		}

		HUDHealth.UpdateHealth(ShipHealth);

		// The shared explosion effect is moved to the hit position, and Clear before Play restarts
		// it even if a previous burst is still showing.
		ExplosionParticles.transform.position = trans.position;
		CameraShakeObj.Shake();
		ExplosionParticles.Clear();
		ExplosionParticles.Play();
		Explosion.Play();
	}

	void PlayerDied()
	{
		if (!HasEnded)
		{
			CommonGameLogic.instance.ShowFailScreen();
			HasEnded = true;
		}
	}

	void CheckForWinCondition()
	{
		if (!HasEnded)
		{
			bool gameEnded = false;
			
			// A positive TimeObjective makes surviving that long the only way to win; otherwise
			// the win waits on CompletedAllScanPoints.
			if (TimeObjective > 0f)
			{
				if (TimePlayed >= TimeObjective)
				{
					gameEnded = true;
				}
			}
			else if (CompletedAllScanPoints)
			{
				gameEnded = true;
			}
			
			if (gameEnded)
			{
				Debug.Log("Player Won!");
				
				// Without a GameMaster the win is only logged and HasEnded stays false, so this
				// check repeats every frame.
				if (GameMaster.instance)
				{
					float score = CalculateScore();				
					GameDefinitions.EpisodeGameDefinition game = EpisodeManager.instance.GetCurrentSubGame();
					ScoreManager.instance.SetGameScores(game, EpisodeManager.instance.StageIndex, score, CollectEnergyCount);
					
					CommonGameLogic.instance.ShowResultsScreen();
					HasEnded = true;
				}
			}
		}
	}

	float CalculateScore()
	{
		float score = 0.0f;
		score += 0.1f; // complete story
		// Score is 0.1 for finishing plus up to 0.9 scaled by remaining health: 60 health gives
		// 0.1 + 0.6 * 0.9 = 0.64.
		float v = (float)ShipHealth / kShipHealthFull;
		score += v * 0.9f; // health

		return score;
	}

}
