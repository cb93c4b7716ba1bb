/*
 * Runs a scanning stage: it tracks ship health, energy and health pickups and asteroid hits, and
 * drives one timed scan at a time with a laser and HUD. Level setup calls HookUpCommonVariables to
 * hand WaveManager its spawn parent, path and gunners, and to set the camera shake and time
 * objective. Each unpaused frame advances the scan timer and checks for a win. On a win, health
 * and scan success become a 0 to 1 score passed to ScoreManager.SetGameScores. Health reaching
 * zero shows the fail screen, and HasEnded then freezes Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Jacovone;

public class ShipScan : MonoBehaviour
{
    public ThemeDefinitions ThemeDefs;

    public float CameraHeightOffset = 1.5f;

    public float CameraRotation = 10.0f;

    public Transform StarBug;

    public Vector3 StarbugStartOffset;

    public AudioSource Explosion;

    public AudioClip ScanStartSFX;

    public AudioClip ScanSuccessSFX;

    public AudioClip ScanFailSFX;

    public Transform ScanningHUD;

    public Text ScanningText;

    public Image ScanningFill;

    public Animation ScanningAnims;

    private AudioSource OneShotSounds;

    public float TimeObjective;

    public int MaxEnergyCollect = 250;

    public int HealthPickupAmount = 5;

    public int AsteroidDamageAmount = 10;

	public float LightmapScale = 2.0f;

    public LineRenderer ScanLaser;

    public ParticleSystem ExplosionParticles;

    public CameraShake CameraShakeObj;

    public HealthHUD HUDHealth;

    public Text CollectCounterText;

    private ScanningPoint CurrentScanningPoint;

    /// <summary>
    /// Set from ScanningPointManager after each completed scan; it decides a win only when
    /// TimeObjective is 0 or less.
    /// </summary>
    private bool CompletedAllScanPoints;

    /// <summary>
    /// Once true, Update does nothing and neither end screen can be shown again.
    /// </summary>
    private bool HasEnded;

    private int ShipHealth;

    private float TimePlayed;

    private int HitCount;

    private int CollectEnergyCount;

    private float ScanTimer;

    private float CurrentScanTime;

    private int SuccessfulScans;

    private int TotalScans;

    WaveManager WaveMan;

    private const int kShipHealthFull = 100;

    public Transform ExponoidShip;

    public static ShipScan instance
    {
        get;
        private set;
    }

	/// <summary>
	/// Hides the scan HUD and laser until StartScanning, and needs an AudioSource on this object
	/// for PlaySound.
	/// </summary>
	void Awake()
	{
		instance = this;
        OneShotSounds = GetComponent<AudioSource>();
        ScanningHUD.gameObject.SetActive(false);
        ScanLaser.gameObject.SetActive(false);
	}

    /// <summary>
    /// All sounds share one source, so a new sound cuts off the previous one.
    /// </summary>
    void PlaySound(AudioClip clip)
    {
        OneShotSounds.clip = clip;
        OneShotSounds.Play();
    }

    private void Start()
    {
        ThemeDefs.SetRandomSpaceBox();

        ShipHealth = kShipHealthFull;
        HUDHealth.StartHealth(ShipHealth);       
    }

    // Update is called once per frame
    void Update()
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
        

        // A ScanTimer above zero means a scan is running; the laser is re-aimed every frame
        // because both the ship and the point move.
        if (ScanTimer > 0.0f)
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
                CompletedAllScanPoints = ScanningPointManager.instance.ScanComplete();

                SuccessfulScans++;
                TotalScans++;
            }

            // A 4 second scan with 1 second left gives 0.75; at completion the timer is 0, so the
            // bar fills.
            float FillRatio = 1.0f - (ScanTimer / CurrentScanTime);
            ScanningFill.fillAmount = FillRatio;
        }

        CheckForWinCondition();

    }

    /// <summary>
    /// Only a running scan can fail. A failed scan counts in TotalScans but not in SuccessfulScans,
    /// which lowers the scan share of the score.
    /// </summary>
    public void CancelScanning()
    {
        if( CurrentScanningPoint != null && CurrentScanningPoint.IsScanning)
        {
            ScanLaser.gameObject.SetActive(false);

            CurrentScanningPoint.CancelScan();
            ScanTimer = 0.0f;
            PlaySound(ScanFailSFX);
            ScanningText.text = "Scan Failed...";
            ScanningAnims.clip = ScanningAnims.GetClip("ScanningFailed");
            ScanningAnims.Play();
            TotalScans++;
        }
    }

    public void HookUpCommonVariables(Transform spawnParent, PathMagic path, StarbugGunnerDefinitions gunnerDef, 
                                        Transform StarbugOffset, CameraShake shake, float timeObjective)
    {
        // Every assignment, including the shake and the time objective, happens only when a
        // WaveManager is on this object.
        WaveMan = gameObject.GetComponent<WaveManager>();
        if (WaveMan)
        {
            WaveMan.SpawnParent = spawnParent;
            WaveMan.Path = path;
            WaveMan.GunnerDefinitions = gunnerDef;

            SmoothFollow follow = StarBug.gameObject.GetComponent<SmoothFollow>();
            if (follow)
            {
                follow.Target = StarbugOffset;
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

        // From this count on, no new energy spawns.
        if (CollectEnergyCount >= MaxEnergyCollect)
        {
            WaveMan.StopEnergySpawns();
        }

        HUDHealth.UpdateEnergy(CollectEnergyCount);
    }

    public int GetShipHealth()
    {
        return ShipHealth;
    }

    public void RegisterHealthCollect(Transform trans)
    {
        ShipHealth += HealthPickupAmount;

        // Capped at full health: 97 + 5 gives 100.
        if (ShipHealth >= kShipHealthFull)
        {
            ShipHealth = kShipHealthFull;
        }

        UIAudioManager.PlayUIAudio(UIAudioManager.UISound.HealthPickup);
        HUDHealth.UpdateHealth(ShipHealth);
    }

    public void RegisterHit(Transform trans)
    {
        HitCount++;

        ShipHealth -= AsteroidDamageAmount;
        if (ShipHealth <= 0) {
            ShipHealth = 0;
            // PlayerDied ignores repeat calls, so further hits at zero health show no second fail
            // screen.
            PlayerDied();
        }        

        HUDHealth.UpdateHealth(ShipHealth);

        ExplosionParticles.transform.position = trans.position;
        CameraShakeObj.Shake();
        ExplosionParticles.Clear();
        ExplosionParticles.Play();
        Explosion.Play();
    }

    /// <summary>
    /// Ignored while another scan is running.
    /// </summary>
    public void StartScanning(float scanTime, ScanningPoint point)
    {
        if (ScanTimer <= 0.0f)
        {
            ScanLaser.gameObject.SetActive(true);
            CurrentScanningPoint = point;
            ScanningHUD.gameObject.SetActive(true);
            ScanTimer = scanTime;
            CurrentScanTime = scanTime;
            PlaySound(ScanStartSFX);
            ScanningFill.fillAmount = 0.0f;

            ScanningText.text = "Scanning...";
            ScanningAnims.clip = ScanningAnims.GetClip("ScanningStarted");
            ScanningAnims.Play();
        }
    }

    private void PlayerDied()
    {
        if (!HasEnded)
        {
            CommonGameLogic.instance.ShowFailScreen();
            HasEnded = true;
        }
    }

    private void CheckForWinCondition()
    {
        if (!HasEnded)
        {
            bool PlayerWon = false;
            // time objective is optional since the exponoid is not always behind you.
            if (TimeObjective > 0.0f)
            {
                if (TimePlayed >= TimeObjective)
                {
                    PlayerWon = true;
                }
            }
            else if (CompletedAllScanPoints)
            {
                PlayerWon = true;
            }
            

            if (PlayerWon)
            {
                Debug.Log("Player Won!");
                if (GameMaster.instance)
                {
                    // Scoring and ending happen only when a GameMaster exists.
                    float PerformanceScore = CalculateScore();

                    GameDefinitions.EpisodeGameDefinition game = EpisodeManager.instance.GetCurrentSubGame();
                    // Stage energy is passed on; SetGameScores adds it to the total only on the
                    // game's last stage.
                    ScoreManager.instance.SetGameScores(game, EpisodeManager.instance.StageIndex, PerformanceScore, CollectEnergyCount);
                    CommonGameLogic.instance.ShowResultsScreen();
                    HasEnded = true;
                    
                }
            }
        }
    }

    /// <summary>
    /// For example, 60 health and 3 of 4 scans give 0.1 + 0.3 + 0.3 = 0.7. With no scans attempted
    /// the full 0.4 is given, so the maximum is 1.0.
    /// </summary>
    private float CalculateScore()
    {
        float Score = 0.0f;

        // 10% of the score is given for completing the stage
        Score += 0.1f;

        // 50% of the score is the health left after stage is complete
        Score += ((float)ShipHealth / kShipHealthFull) * 0.5f;

        // 40% of the score is how many scans were successful
        if (TotalScans > 0)
        {
            Score += ((float)SuccessfulScans / (float)TotalScans) * 0.4f;
        }
        else 
        {
            Score += 0.4f;
        }

        return Score;
    }


	public void LightmapShip()
	{
	}

}
