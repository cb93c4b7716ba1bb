/*
 * Runs one gunner session as a scene-wide singleton, tracking ship health, collected energy, scans
 * and guns to destroy. Other objects report hits, pickups, destroyed asteroids, scan requests and
 * the exit through public methods. These update the HUD, play sounds, may start a character speech
 * line and feed the win check that Update runs each unpaused frame. Only one scan runs at a time,
 * a hit cancels any scan in progress, and the run ends once, through the fail screen at zero
 * health or the results screen with a score.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunnerLogic : MonoBehaviour 
{
	private const int kShipHealthFull = 100;

	public static GunnerLogic instance { get; private set; }
	void Awake()
	{
		instance = this;
		
		// In Space mode the scanning HUD and laser start hidden; StartScanning shows them again
		// when a scan begins.
		if (Type == GameType.Space)
		{
			ScanningHUD.gameObject.SetActive(false);
			ScanLaser.gameObject.SetActive(false);
		}
		
		OneShotSounds = GetComponent<AudioSource>();
		
		if (StarBug != null)
		{
			StarbugAnimator = StarBug.GetComponent<Animator>();
		}
		
		// Rotate camera
		{
			// Adds CameraRotation degrees to the main camera's pitch once, on wake; Start
			// separately raises the camera by CameraHeightOffset.
			Vector3 angle = Camera.main.transform.localRotation.eulerAngles;
			angle.x += CameraRotation;
			Camera.main.transform.localRotation = Quaternion.Euler(angle);
		}
	}

	public enum GameType
	{
		Space,
		EndlessEnvironment,
	}
	
	public GameType Type;

	public ThemeDefinitions ThemeDefs;

	public Transform StarBug;
	public Vector3 StarbugStartOffset;
	public OnRailsShooter OnRailsShooterObj;

	public int MaxEnergyCollect = 250;		// max energy before auto-win

	public AudioSource Explosion;

	public int HealthPickupAmount = 5;
	
	public float TimeObjective = 0f;

	public int AsteroidDamageAmount = 10;

	public CharacterTextBox SpeechBox;
	public int SpeechRand = 20;
	public int NumSpeeches = 5;

	public LineRenderer ScanLaser;

	public ParticleSystem ExplosionParticles;

	public float CameraHeightOffset = 1.5f;
	public float CameraRotation = 10.0f;

	public CameraShake CameraShakeObj;

	public HealthHUD HUDHealth;
	public GunHUD[] GunHUDs;

	public AudioClip ScanStartSFX;
	public AudioClip ScanSuccessSFX;
	public AudioClip ScanFailSFX;

	public Transform ScanningHUD;
	public Text ScanningText;
	public Image ScanningFill;
	public Animation ScanningAnims;

	private AudioSource OneShotSounds;
	private ScanningPoint CurrentScanningPoint = null;
	private bool CompletedAllScanPoints = false;
	private bool HasEnded = false;
	int GunsDestroyed = 0;
	int NumGunsToDestroy = 0;
	private Animator StarbugAnimator;
	private int ShipHealth;
	private float TimePlayed = 0f;
	/// <summary>
	/// Seconds left before the Starbug hit animation flags are cleared; zero means no hit is
	/// showing.
	/// </summary>
	private float HitTimer = 0f;
	private int HitCount = 0;
	private int CollectEnergyCount = 0;
	/// <summary>
	/// Seconds left on the running scan; a value above zero means a scan is in progress, and new
	/// StartScanning calls are ignored.
	/// </summary>
	private float ScanTimer = 0f;
	private float CurrentScanTime = 0f;
	private int SuccessfulScans = 0;
	private int TotalScans = 0;
	/// <summary>
	/// Index of the last speech line played, shared by asteroid, energy and damage lines; starting
	/// at -1 makes the first line chosen number 1.
	/// </summary>
	private int LastSpeechRand = -1;

	private WaveManager WaveMan;

	/// <summary>
	/// Hands out the next gun HUD in GunHUDs order and counts it toward the guns-destroyed win; the
	/// number of calls must stay within GunHUDs.Length.
	/// </summary>
	public GunHUD RegisterGunToDestroy()
	{
		GunHUD gui = GunHUDs[NumGunsToDestroy];
		NumGunsToDestroy++;
		gui.gameObject.SetActive(true);
		return gui;
	}

	public void GunDestroyed()
	{
		GunsDestroyed++;
	}

	public void ReachedExit()
	{
		CompletedAllScanPoints = true;
	}

	void PlaySound(AudioClip clip)
	{
		OneShotSounds.clip = clip;
		OneShotSounds.Play();
	}

	// Use this for initialization
	void Start () 
	{
		ThemeDefs.SetRandomSpaceBox();

		TotalScans = 0;
		SuccessfulScans = 0;

		ShipHealth = kShipHealthFull;
		HUDHealth.StartHealth(ShipHealth);

		if (StarBug != null)
		{
			// Places the Starbug at a fixed offset from the camera before the camera height is
			// raised below.
			StarBug.transform.position = Camera.main.transform.position + StarbugStartOffset;
		}

		// camera height
		{
			Vector3 pos = Camera.main.transform.localPosition;
			pos.y += CameraHeightOffset;
			Camera.main.transform.localPosition = pos;
		}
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

		if (HitTimer > 0.0f)
		{
			HitTimer -= Time.deltaTime;
			if (HitTimer <= 0.0f)
			{
				if (StarbugAnimator != null)
				{
					StarbugAnimator.SetBool("HitLeft", false);
					StarbugAnimator.SetBool("HitRight", false);
				}
			}
		}

		// Scan progress runs only in Space mode, using the point that StartScanning stored.
		if ((Type == GameType.Space) && (ScanTimer > 0.0f))
		{
			ScanLaser.SetPosition(0, StarBug.transform.position);
			ScanLaser.SetPosition(1, CurrentScanningPoint.transform.position);

			ScanTimer -= Time.deltaTime;
			if (ScanTimer <= 0.0f)
			{
				ScanTimer = 0.0f;
				CurrentScanningPoint.ScanningComplete();
				ScanLaser.gameObject.SetActive(false);

				ScanningText.text = "Scan Complete...";
				ScanningAnims.clip = ScanningAnims.GetClip("ScanningComplete");
				ScanningAnims.Play();

				PlaySound(ScanSuccessSFX);
				// ScanningPointManager reports whether this scan was the last one, and its answer
				// overwrites CompletedAllScanPoints.
				CompletedAllScanPoints = ScanningPointManager.instance.ScanComplete();

				this.SuccessfulScans++;
				this.TotalScans++;
			}

			// The fill shows the elapsed fraction: a 2-second scan with 0.5 seconds left shows
			// 0.75, and on completion ScanTimer is 0, so it shows 1.
			ScanningFill.fillAmount = 1.0f - (ScanTimer / CurrentScanTime);
		}

		CheckForWinCondition();
	}

	public void CancelScanning()
	{
		// Only a scan actually in progress counts as failed, so calls with nothing running leave
		// TotalScans unchanged.
		if ((CurrentScanningPoint != null) && CurrentScanningPoint.IsScanning)
		{
			ScanLaser.gameObject.SetActive(false);
			CurrentScanningPoint.CancelScan();
			ScanTimer = 0.0f;

			PlaySound(ScanFailSFX);

			ScanningText.text = "Scan Failed...";
			ScanningAnims.clip = ScanningAnims.GetClip("ScanningFailed");
			ScanningAnims.Play();

			this.TotalScans++;
		}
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

			// SmoothFollow is wired on the current StarBug before an OnRailsShooter may replace
			// StarBug below.
			if (StarBug != null)
			{
				SmoothFollow smooth = StarBug.gameObject.GetComponent<SmoothFollow>();
				if (smooth)
				{
					smooth.Target = StarbugOffset;
				}
			}

			CameraShakeObj = shake;
			TimeObjective = timeObjective;

			// With an on-rails shooter, the path moves that shooter, and StarBug becomes its
			// Starbug; pickups that fly to the ship afterwards target this replacement.
			if (OnRailsShooterObj != null)
			{
				path.Target = OnRailsShooterObj.transform;
				StarBug = OnRailsShooterObj.Starbug;
			}
		}
	}

	public void RegisterAsteroidDestroyed()
	{
		if (this.SpeechBox != null)
		{
			// Integer Random.Range gives 0 to 99, so a SpeechRand of 20 plays a line on about 20%
			// of calls.
			int rand = Random.Range(0, 100);
			if (rand < SpeechRand)
			{
				if (!this.SpeechBox.IsNonblockingActivated())
				{
					// Asteroid lines cycle through the speech box's own sequence count, while
					// energy and damage lines cycle through NumSpeeches; all three share
					// LastSpeechRand.
					int numSpeech = this.SpeechBox.GetNumSpeechSequences();
					LastSpeechRand++;
					if (LastSpeechRand >= numSpeech)
					{
						LastSpeechRand = 0;
					}

					string speechText = "HitAsteroids" + (LastSpeechRand + 1);
					Debug.Log("Speechbox " + speechText);

					this.SpeechBox.StartNonBlockingSequence(speechText, 0f);
				}
			}
		}
	}

	public void RegisterEnergyCollect(Transform trans)
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.CollectEnergy);

		CollectEnergyCount++;

		// Reaching MaxEnergyCollect stops energy spawns; each later pickup repeats the stop call.
		if (CollectEnergyCount >= MaxEnergyCollect)
		{
			WaveMan.StopEnergySpawns();
		}

		HUDHealth.UpdateEnergy(CollectEnergyCount);

		if (this.SpeechBox != null)
		{
			int rand = Random.Range(0, 100);
			if (rand < SpeechRand)
			{
				if (!this.SpeechBox.IsNonblockingActivated())
				{
					LastSpeechRand++;
					if (LastSpeechRand >= NumSpeeches)
					{
						LastSpeechRand = 0;
					}
					
					string speechText = "General" + (LastSpeechRand + 1);
					
					this.SpeechBox.StartNonBlockingSequence(speechText, 0f);
				}
			}
		}
	}

	public int GetShipHealth()
	{
		return this.ShipHealth;
	}

	public void RegisterHealthCollect(Transform trans)
	{
		ShipHealth += this.HealthPickupAmount;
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

		// Health is clamped at 0 for the HUD, and PlayerDied shows the fail screen only once.
		if (ShipHealth <= 0)
		{
			ShipHealth = 0;
			PlayerDied();
		}

		HUDHealth.UpdateHealth(ShipHealth);

		ExplosionParticles.transform.position = trans.position;
		CameraShakeObj.Shake();
		ExplosionParticles.Clear();
		ExplosionParticles.Play();
		Explosion.Play();

		// Every hit aborts a running scan and counts it as failed.
		CancelScanning();

		// Only the HitLeft flag is raised; Update clears both hit flags after 0.25 seconds.
		if (StarbugAnimator != null)
		{
			StarbugAnimator.SetBool("HitLeft", true);
			HitTimer = 0.25f;
		}

		if (this.SpeechBox != null)
		{
			int rand = Random.Range(0, 100);
			if (rand < SpeechRand)
			{
				if (!this.SpeechBox.IsNonblockingActivated())
				{
					LastSpeechRand++;
					if (LastSpeechRand >= NumSpeeches)
					{
						LastSpeechRand = 0;
					}
					
					string speechText = "Damage" + (LastSpeechRand + 1);
					
					this.SpeechBox.StartNonBlockingSequence(speechText, 0.25f);
				}
			}
		}
	}

	public void StartScanning(float scanTime, ScanningPoint point)
	{
		// A request made while a scan is running is dropped, and the first scan's point and
		// duration are kept.
		if (ScanTimer <= 0.0f)
		{
			ScanLaser.gameObject.SetActive(true);
			CurrentScanningPoint = point;
			ScanningHUD.gameObject.SetActive(true);
			ScanTimer = scanTime;
			CurrentScanTime = scanTime;

			PlaySound(ScanStartSFX);
			ScanningFill.fillAmount = 0f;
			ScanningText.text = "Scanning...";
			ScanningAnims.clip = ScanningAnims.GetClip("ScanningStarted");
			ScanningAnims.Play();
		}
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
			
			// A positive TimeObjective makes time the only way to win. Otherwise the exit or
			// finished scans win first, then destroying every registered gun, which needs at least
			// one registration.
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
			else if ((NumGunsToDestroy > 0) && (GunsDestroyed >= NumGunsToDestroy))
			{
				// All guns are used and they're all destroyed
				gameEnded = true;
			}
			
			if (gameEnded)
			{
				Debug.Log("Player Won!");
				
				// Without a GameMaster the win is only logged and HasEnded stays false, so the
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

		// Score is 0.1 for finishing, up to 0.5 from health and up to 0.4 from scan success: 80
		// health and 3 of 4 scans give 0.1 + 0.4 + 0.3 = 0.8.
		float v = (float)ShipHealth / kShipHealthFull;
		score += (v * 0.5f); // health

		if (this.TotalScans > 0)
		{
			v = (float)SuccessfulScans / (float)TotalScans;
			score += (v * 0.4f);
		}
		else
		{
			// With no scans attempted, the full scan share is awarded.
			score += 0.4f;
		}

		return score;
	}

}
