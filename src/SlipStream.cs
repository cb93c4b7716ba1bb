/*
 * Runs one slip-stream stage. It reads the stage's wave count and wave timing, passes them to the
 * WaveManager, and tracks health, energy pickups and completed waves. Spawned objects report
 * collisions through the Register methods. Reaching the target wave count ends the stage with a
 * score, and health reaching zero shows the fail screen. HasEnded lets only the first of these
 * endings take effect. Update sways this object's rotation with two sine waves.
 */
using UnityEngine;

public class SlipStream : MonoBehaviour
{
    [System.Serializable]
    public class StageDefinition
    {
        public float TimeBetweenWaves;
        public int WavesToComplete;
    }

    public int StageIndex = 0;
    public StageDefinition[] StageDefs;
    public float CurveScalar = 4.0f;
    public float OffsetRange = 0.3f;
    public float RotationSpeed1 = 0.2f;
    public float RotationPower1 = 40;
    public float RotationSpeed2 = 0.34f;
    public float RotationPower2 = 40;
    public ThemeDefinitions ThemeDefs;
    public SlipStreamDefinitions Definitions;
    public DistanceMeter DistanceHUD;
    public int NumWavesToComplete = 5;
    public Transform Tutorial;
    public ShipLeftRightControl StarBug;
    public Transform StartNode;
    public Transform EndNode;
    public HealthHUD HUDHealth;
    public int HealthPickupAmount = 5;
    public AudioClip ExplosionSFX;
    public AudioClip CollectEnergySFX;
    public ParticleSystem ExplosionParticles;
    public CameraShake CameraShakeObj;

    private AudioSource OneShotSFX;
    private int Health = 100;
    private WaveManager WaveMan;
    private float RotateDelta1;
    private float RotateDelta2;
    private int CollectCount;
    private int WavesComplete;
    private bool HasEnded;

    /// <summary>
    /// Set in Awake so other objects can reach the running stage from their Start. A later instance
    /// replaces it.
    /// </summary>
    public static SlipStream instance { get; private set; }

    public int GetHealth()
    {
        return Health;
    }

    /// <summary>
    /// Returns true when this wave finished the stage. Progress is shown as a fraction, so 3 of 5
    /// waves gives 0.6.
    /// </summary>
    public bool RegisterWaveCompleted()
    {
        WavesComplete++;
        DistanceHUD.SetProgress((float)WavesComplete / (float)NumWavesToComplete);

        if (WavesComplete >= NumWavesToComplete)
        {
            WinConditionComplete();
            return true;
        }
        return false;
    }

    private void WinConditionComplete()
    {
        // Without a GameMaster no win is recorded, though the progress display still fills.
        if (!HasEnded && GameMaster.instance)
        {
            float score = CalculateScore();

            GameDefinitions.EpisodeGameDefinition EpGame = EpisodeManager.instance.GetCurrentSubGame();
            ScoreManager.instance.SetGameScores(EpGame, EpisodeManager.instance.StageIndex, score, CollectCount);
            GameMaster.instance.ShowResultsScreen();

            HasEnded = true;
        }
    }

    /// <summary>
    /// The score is 0.1 for finishing plus up to 0.9 for health, so ending at 60 health gives 0.1 +
    /// 0.54 = 0.64.
    /// </summary>
    private float CalculateScore()
    {
        float finalScore = 0.0f;

        finalScore += 0.1f;
        finalScore += ((float)Health / 100.0f) * 0.9f;

        return finalScore;
    }

    private void PlayerDied()
    {
        if (!HasEnded)
        {
            GameMaster.instance.ShowFailedScreen();
            HasEnded = true;
        }
    }

    public void RegisterEnergyCollect(Transform trans)
    {
        CollectCount++;
        HUDHealth.UpdateEnergy(CollectCount);
        OneShotSFX.clip = CollectEnergySFX;
        OneShotSFX.Play();
    }

    public void RegisterHealthCollect(Transform trans)
    {
        // Health is capped at 100, while the energy count has no cap.
        Health += HealthPickupAmount;
        if (Health > 100)
        {
            Health = 100;
        }
        HUDHealth.UpdateHealth(Health);
        UIAudioManager.PlayUIAudio(UIAudioManager.UISound.HealthPickup);
    }

    public void RegisterHit(Transform trans)
    {
        // Each hit costs a fixed 10 health whatever was hit, and health stops at 0. The particles
        // are moved to the hit object, cleared and replayed so that back-to-back hits restart the
        // burst.
        Health -= 10;
        if (Health < 0)
        {
            Health = 0;
        }
        HUDHealth.UpdateHealth(Health);
        ExplosionParticles.transform.position = trans.position;
        CameraShakeObj.Shake();
        ExplosionParticles.Clear();
        ExplosionParticles.Play();
        OneShotSFX.clip = ExplosionSFX;
        OneShotSFX.Play();

        if (Health <= 0)
        {
            PlayerDied();
        }
    }

    // Use this for initialization
    void Awake () {
        instance = this;
        OneShotSFX = GetComponent<AudioSource>();
    }

    /// <summary>
    /// The stage index comes from the episode when one exists; otherwise the serialized StageIndex
    /// is used. Either way it must be a valid index into StageDefs.
    /// </summary>
    void Start()
    {
        ThemeDefs.SetRandomSpaceBox();
        Health = 100;
        HUDHealth.StartHealth(Health);
        WaveMan = GetComponent<WaveManager>();
        if (EpisodeManager.instance)
        {
            StageIndex = EpisodeManager.instance.StageIndex;
        }
        StageDefinition StageDef = StageDefs[StageIndex];
        NumWavesToComplete = StageDef.WavesToComplete;
        WaveMan.WaveWaitTime = StageDef.TimeBetweenWaves;
        WaveMan.DifficultyIndex = StageIndex;

        // The tutorial stays visible only on the first stage.
        if (StageIndex > 0)
        {
            Tutorial.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // Two sines with separate speeds and powers tilt the pitch around 90 degrees and the yaw
        // around 0. With the defaults each swings up to ±40 degrees.
        float a1 = Mathf.Sin(RotateDelta1) * RotationPower1;
        float a2 = Mathf.Sin(RotateDelta2) * RotationPower2;
        Quaternion rot = Quaternion.Euler(new Vector3(90 + a2, a1, 0) );
        this.transform.rotation = rot;

        RotateDelta1 += Time.deltaTime * RotationSpeed1;
        RotateDelta2 += Time.deltaTime * RotationSpeed2;
    }
}
