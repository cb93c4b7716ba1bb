/*
 * Runs one stage of the pod game. Start loads the stage's time limit and target distance. Update
 * then measures forward travel from the pod's starting z, drives the distance meter and countdown,
 * and ends the stage when the pod covers the distance, time runs out or health reaches zero. Wave
 * objects report pickups and hits through the static instance, and these feed health, the energy
 * count and random character speech. HasEnded stops all further progress and result screens.
 */
using UnityEngine;
using UnityEngine.UI;

public class PodRemoteLogic : MonoBehaviour {
	public static PodRemoteLogic instance { get; private set; }
	
	[System.Serializable]
	public class StageDefinition {
		public float TimeLimit;
		public int DistanceToTravel;
	}
	public int StageIndex;
	public StageDefinition[] StageDefs;
		
	public int NumSpeeches = 5;
	public float ScoreTimeLeftMax = 15f;
	public float IntroTime = 2f;
	
	public int SpeechChanceDamaged = 50;
	public int SpeechChanceGeneral = 10;
	
	public CharacterTextBox TextBox;
	public ThemeDefinitions ThemeDefs;

	public Transform Tutorial;
	public Text TimerText;
	public float DeltaDistance = 0f;
	public Transform InitialAsteroids;

	public Animation HUDAnims;
	public DistanceMeter DistMeter;

	private float DistanceTravelled = 0f;
	private float IntroTimer = 0f;	
	
	public float StopPodScalar = 0.1f;
	public float HitDamageAmount = 10f;
	const float kStartHealth = 100f;
	
	public float Health = kStartHealth;
	public HealthHUD HUDHealth;
	public SlideController Pod;
	public CameraShake CameraShakeObj;
	
	private int LastDamageText = -1;
	private int LastGeneralText = -1;
	
	private float TimeLimit;
	private float DistanceToTravel;
	
	private float StartPodZ;
		
	private bool Started = false;
	private bool HasEnded = false;
	
	private float Timer;
	private DamageMaterial DamageMat;
	private int CollectEnergyCount;
	
	private WaveManager WaveMan;
	
	public void RegisterEnergyCollect(Transform trans) {
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.CollectEnergy);

		CollectEnergyCount++;
		HUDHealth.UpdateEnergy(CollectEnergyCount);
		
		if (TextBox != null) {
			// Random.Range with ints excludes 100, so a SpeechChanceGeneral of 10 speaks on 10 of
			// the 100 possible values.
			int val = Random.Range(0, 100);
			if (val < SpeechChanceGeneral) {
				// If a line is already showing, the roll is spent and the speech cycle does not
				// advance.
				if (!TextBox.IsNonblockingActivated()) {				
					// Starts at -1, so names run General1 to GeneralNumSpeeches and then wrap back
					// to General1.
					LastGeneralText++;
					if (LastGeneralText >= NumSpeeches) {
						LastGeneralText = 0;
					}
					
					string name = "General" + (LastGeneralText + 1);
					TextBox.StartNonBlockingSequence(name, 0.25f);
				}
			}
		}
	}	
	
	public void RegisterHealthCollect(Transform trans) {
	}
	
	public void RegisterHit(Transform trans) {
		ApplyDamage(HitDamageAmount);
		CameraShakeObj.Shake();
		ExplosionManager.instance.DoExplosion (trans);

		if (TextBox != null) {
			int val = Random.Range(0, 100);
			// Same cycle as the energy speech, over Damaged1 to DamagedNumSpeeches.
			if (val < SpeechChanceDamaged) {
				if (!TextBox.IsNonblockingActivated()) {				
					LastDamageText++;
					if (LastDamageText >= NumSpeeches) {
						LastDamageText = 0;
					}
					
					string name = "Damaged" + (LastDamageText + 1);
					TextBox.StartNonBlockingSequence(name, 0.25f);
				}
			}
		}
	}
	
	public void ApplyDamage(float amount) {
		Health -= amount;
		// Health clamps at zero, and PlayerDied only acts once, so further hits after death do not
		// reshow the failed screen.
		if (Health <= 0f) {
			Health = 0f;
			PlayerDied();
		}

		DamageMat.TakeDamage(amount);
		// The slow-down scales with the damage; a hit of 10 with StopPodScalar 0.1 slows the pod
		// by 1.
		Pod.SlowPod(amount * StopPodScalar);
		HUDHealth.UpdateHealth((int)Health);
	}
	
	void Awake () {
		// Set in Awake so wave objects can read the instance in their own Start.
		instance = this;
	}
	
	void Start () {
		ThemeDefs.SetRandomSpaceBox();

		WaveMan = GetComponent<WaveManager>();

		// A running EpisodeManager overrides the inspector StageIndex, which must then be a valid
		// index into StageDefs.
		if (EpisodeManager.instance) {
			StageIndex = EpisodeManager.instance.StageIndex;
		}
		
		StageDefinition stage = StageDefs[StageIndex];
		TimeLimit = stage.TimeLimit;
		DistanceToTravel = stage.DistanceToTravel;
			
		WaveMan.DifficultyIndex = StageIndex;
		
		
		// Only the first stage plays the Intro sequence, and IntroTimer holds Update off for
		// IntroTime seconds.
		if (StageIndex == 0) {
			IntroTimer = IntroTime;
			TextBox.StartSequence("Intro", 1f);
		}
		
		DamageMat = GetComponent<DamageMaterial>();

		Timer = TimeLimit;
		
		HUDHealth.StartHealth(100);
		
		// Baseline for all distance measurement; travel is the pod's z minus this value.
		StartPodZ = Pod.transform.position.z;
		
		if (StageIndex > 0) {
			Tutorial.gameObject.SetActive(false);
		}
	}
	
	void DoIntro() {
		HUDAnims.Play("PodIntro");
	}
	
	void Update () {
		// While the intro runs, nothing is measured or timed.
		if (IntroTimer > 0f) {
			IntroTimer -= Time.deltaTime;
		
			return;
		}
	
		if (HasEnded) {
			// Zeroing DeltaDistance freezes the distance-based timeouts of wave objects once the
			// stage is over.
			DeltaDistance = 0f;
			return;
		}

		float zDiff = Pod.transform.position.z - StartPodZ;
		// The first frame with forward movement plays the HUD intro and skips measuring, so the
		// countdown only starts once the pod moves.
		if (!Started && zDiff > 0f) {
			DoIntro ();
			Started = true;
		}
		else {
			// Travel since the last frame, read by wave objects; for example, z going from 12 to
			// 12.5 past the start gives 0.5.
			DeltaDistance = (zDiff - DistanceTravelled);
			DistanceTravelled = zDiff;
			DistMeter.SetProgress(DistanceTravelled / DistanceToTravel);

			CheckForWinCondition();
			
			Timer -= Time.deltaTime;
			if (Timer <= 0) {
				PlayerDied();
			}
			
			if (Health <= 0f) {
				PlayerDied();
			}
			
			TimerText.text = ((int)Timer).ToString();
		}
		
		// Once travel passes 40 units, the starting asteroid field is switched off.
		if (InitialAsteroids && DistanceTravelled > 40f) {
			InitialAsteroids.gameObject.SetActive(false);
		}
	}
	
	void PlayerDied() {
		// This guard means that damage, timeout and zero health on the same or later frames show
		// the failed screen only once.
		if (!HasEnded) {
			GameMaster.instance.ShowFailedScreen();
			HasEnded = true;
		}
	}
	
	void CheckForWinCondition() {
		if (!HasEnded) {
			bool hasWon = false;
			
			if (DistanceTravelled >= DistanceToTravel) {
				hasWon = true;
			}
	
			if (hasWon) {
				Debug.Log ("Player Won!");

			
				// Without a GameMaster the win is only logged and HasEnded stays false, so the
				// check runs again next frame.
				if (GameMaster.instance) {
					float score = CalculateScore();
					GameDefinitions.EpisodeGameDefinition subGame = EpisodeManager.instance.GetCurrentSubGame();
					ScoreManager.instance.SetGameScores(subGame, EpisodeManager.instance.StageIndex, score, CollectEnergyCount);
					CommonGameLogic.instance.ShowResultsScreen();
					HasEnded = true;
				}
			}
		}
	}
	
	/// <summary>
	/// The score is 0.1 for finishing, plus up to 0.5 for health, plus up to 0.4 for time left
	/// capped at ScoreTimeLeftMax. For example, health 60 and 20 seconds left with a cap of 15
	/// gives 0.1 + 0.3 + 0.4 = 0.8.
	/// </summary>
	float CalculateScore () {
		float totalScore = 0.0f;
		totalScore += 0.1f;		// awarded compelting the goal
		
		totalScore += Health/(kStartHealth) * 0.5f;
		float timeScore = Timer;
		if (timeScore > ScoreTimeLeftMax)
			timeScore = ScoreTimeLeftMax;
			
		timeScore /= ScoreTimeLeftMax;
		
		if (timeScore > 0f) {			
			totalScore += timeScore * 0.4f;
		}

		return totalScore;
	}
}
