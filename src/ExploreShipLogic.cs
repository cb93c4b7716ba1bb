/*
 * Runs one exploration level as a scene singleton that spawners and pickups report to. It counts
 * spawned and killed enemies and collected energy, keeps the health HUD in step with the player,
 * and ends the level once. Reaching the exit scores the run and shows results, while health
 * reaching zero shows the failure screen; HasEnded lets only the first of these happen.
 */
using UnityEngine;

public class ExploreShipLogic : MonoBehaviour
{
	public ThemeDefinitions ThemeDefs;
	public int HealthPickupAmount = 5;

	public bool HasEnded;
	public HealthHUD HUDHealth;

	public TaldaRiaThirdPersonController Player;
	public Transform CameraPivot;
	public SimpleCam CameraLogic;
	public DistanceMeter DistanceHUD;

	/// <summary>
	/// Starts at 0, so the first Update with nonzero health pushes the initial value to the HUD.
	/// </summary>
	private float LastHealth;

	private int EnemiesKilled;
	private int EnemiesSpawned;
	private int CollectedEnergy;

	private bool IsUsingEyeball;

	/// <summary>
	/// Set in Awake; the last instance to wake replaces any earlier one.
	/// </summary>
	public static ExploreShipLogic instance { get; private set; }

	public void SetDistanceTravelled(float dist)
	{
		DistanceHUD.SetProgress (dist);
	}

	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		ThemeDefs.SetRandomSpaceBox ();

		HUDHealth.StartHealth ((int)Player.m_Health);
	}

	public void SetUseEyeball(bool onOff)
	{
		HUDHealth.UseEyeball (onOff);
		IsUsingEyeball = onOff;
	}

	public void SetCameraTargetRotation(Quaternion rotation)
	{
		CameraLogic.TargetRotation = rotation;
	}

	public void ReachedExit()
	{
		if(!HasEnded)
		{
			HasEnded = true;

			// Without a GameMaster, reaching the exit only sets HasEnded.
			if(GameMaster.instance)
			{
				float score = CalculateScore ();

				GameDefinitions.EpisodeGameDefinition game = EpisodeManager.instance.GetCurrentSubGame ();
				ScoreManager.instance.SetGameScores (game, EpisodeManager.instance.StageIndex, score, CollectedEnergy);

				GameMaster.instance.ShowResultsScreen ();
			}

		}
	}

	public void RegisterEnemyKilled()
	{
		EnemiesKilled++;
	}

	public void RegisterEnemySpawned()
	{
		EnemiesSpawned++;
	}

	public void RegisterCollectEnergy()
	{
		CollectedEnergy++;
		HUDHealth.UpdateEnergy (CollectedEnergy);

		UIAudioManager.PlayUIAudio (UIAudioManager.UISound.CollectEnergy);
	}

	public void RegisterCollectHealth()
	{
		Player.m_Health += HealthPickupAmount;

		// Health from pickups is capped at 100.
		if(Player.m_Health >= 100.0f)
		{
			Player.m_Health = 100.0f;
		}

		UIAudioManager.PlayUIAudio (UIAudioManager.UISound.HealthPickup);
	}

	/// <summary>
	/// The base is 0.1, health contributes up to 0.6, and the kill ratio up to 0.3. For example, 50
	/// health with 3 of 4 kills gives 0.1 + 0.3 + 0.225 = 0.625. With no attackers spawned, health
	/// carries 0.9, so full health scores 1.0.
	/// </summary>
	float CalculateScore()
	{
		float score = 0;

		score += 0.1f;

		if(EnemiesSpawned > 0)
		{
			score += (Player.m_Health / 100.0f) * 0.6f;

			float enemykillratio = (float)EnemiesKilled / (float)EnemiesSpawned;
			score += enemykillratio * 0.3f;
		}
		else
		{
			score += (Player.m_Health / 100.0f) * 0.9f;
		}

		return score;
	}

	// Update is called once per frame
	void Update () {

		// The HUD and death check run only when health changes from the last frame.
		if(Player.m_Health != LastHealth)
		{
			HUDHealth.UpdateHealth ((int)Player.m_Health);
			LastHealth = Player.m_Health;

			if(Player.m_Health <= 0)
			{
				PlayerDied ();
			}
		}

	}

	void PlayerDied()
	{		
		if(!HasEnded && GameMaster.instance)
		{
			GameMaster.instance.ShowFailedScreen ();
			HasEnded = true;
		}
	}
}
