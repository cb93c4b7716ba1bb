/*
 * Runs a timed repair minigame in fixed stages after a blocking intro text box closes. Tap and
 * event callbacks set flags and counters, and Update polls them to advance CurrentStage, revealing
 * the next object and instruction text. SpinnyThingComplete is the only exit from the dial stage.
 * Charging both sides to the stage's shock count wins with a time-based score, while the timer
 * reaching zero fails; HasEnded makes the ending happen once.
 */
using UnityEngine;
using UnityEngine.UI;

public class FixKrytenLogic : MonoBehaviour
{
	public int StageIndex;

	[System.Serializable]
	public class StageDefinition
	{
		public float TimeLimit;
		public int NumNippleShocks;
		public float RedBarSpeed;
	}

	public StageDefinition[] StageDefs;

	/// <summary>
	/// 
	/// 1.LiftFlaps
	/// 2.ClampRed
	/// 3.ClampBlack
	/// 4.SpinDial
	/// 5.NippleShocks
	/// 6.Conclusion
	/// </summary>
	public enum Stages{LiftFlaps, ClampRed, ClampBlack, SpinnyThing, NippleShocks, Conclusion};

	public AudioSource OneShotSFX;
	public AudioClip FlapUp;
	public AudioClip ClampLeft;
	public AudioClip ClampRight;
	public AudioClip BurstChargeLeft;
	public AudioClip BurstChargeRight;

	public CharacterTextBox TextBox;
	public Transform InstructionBox;

	public SpinDotLogic SpinnyThing;
	public NippleCharger Charger;

	public Transform LeftFlap;
	public Transform RightFlap;
	public Transform RedClamp;
	public Transform BlackClamp;
	public Text InstructionText;
	public Text TimerText;

	public Transform LeftDots;
	public Transform RightDots;

	private bool HasStarted;

	private int NumNippleShocks = 6;
	private float TimeLimit = 60.0f;
	private float RedBarSpeed = 1.0f;

	public string[] InstructionalTexts;
	private Stages CurrentStage;

	private Animation LeftFlapAnim;
	private Animation RightFlapAnim;

	private bool LeftFlapOpened;
	private bool RightFlapOpened;

	/// <summary>
	/// Each side's count also serves as the index of the next dot to hide. Charges beyond the
	/// number of dots still count toward the win.
	/// </summary>
	private int NumLeftCharges;
	private int NumRightCharges;

	/// <summary>
	/// Counts clamp calls regardless of index: the first plays ClampLeft and later ones ClampRight.
	/// Update needs 1 to move past ClampRed and 2 to move past ClampBlack.
	/// </summary>
	private int Clamped;

	private float Timer;

	private bool HasEnded;

	public ParticleSystem LeftFlash;
	public ParticleSystem RightFlash;

	private System.Collections.Generic.List<Transform> LeftDotList = new System.Collections.Generic.List<Transform>();
	private System.Collections.Generic.List<Transform> RightDotList = new System.Collections.Generic.List<Transform>();

	public void OnChargeLeft()
	{
		if(NumLeftCharges < LeftDotList.Count)
		{
			LeftDotList[NumLeftCharges].gameObject.SetActive (false);
		}

		if(LeftFlash)
		{
			// Stopping before Play restarts the flash even if the previous one is still running.
			LeftFlash.Stop ();
			LeftFlash.Play ();
		}

		OneShotSFX.clip = BurstChargeLeft;
		OneShotSFX.Play ();

		NumLeftCharges++;
	}

	public void OnChargeRight()
	{
		if(NumRightCharges < RightDotList.Count)
		{
			RightDotList[NumRightCharges].gameObject.SetActive (false);
		}

		if(RightFlash)
		{
			RightFlash.Stop ();
			RightFlash.Play ();
		}

		OneShotSFX.clip = BurstChargeRight;
		OneShotSFX.Play ();

		NumRightCharges++;
	}

	public void OnTappedLeftFlap()
	{
		if(!LeftFlapOpened)
		{
			OneShotSFX.clip = FlapUp;
			OneShotSFX.Play ();
			LeftFlapAnim.Play ();
			LeftFlapOpened = true;
		}
	}

	public void OnTappedRightFlap()
	{
		if(!RightFlapOpened)
		{
			OneShotSFX.clip = FlapUp;
			OneShotSFX.Play ();
			RightFlapAnim.Play ();
			RightFlapOpened = true;
		}
	}

	public void ClampedNipple(int index)
	{
		Clamped++;

		if(Clamped == 1)
		{
			OneShotSFX.clip = ClampLeft;
		}
		else
		{
			OneShotSFX.clip = ClampRight;
		}

		OneShotSFX.Play ();
	}

	/// <summary>
	/// Called from outside; it opens the charger and switches straight to the shock stage.
	/// </summary>
	public void SpinnyThingComplete()
	{
		Charger.gameObject.SetActive (true);

		InstructionText.text = InstructionalTexts [(int)Stages.NippleShocks];
		CurrentStage = Stages.NippleShocks;

		OneShotSFX.clip = BurstChargeLeft;
		OneShotSFX.Play ();
	}

	/// <summary>
	/// Later-stage objects start hidden and are shown as each stage is reached.
	/// </summary>
	void Awake()
	{
		SpinnyThing.gameObject.SetActive (false);
		Charger.gameObject.SetActive (false);

		LeftFlapAnim = LeftFlap.GetComponent<Animation> ();
		RightFlapAnim = RightFlap.GetComponent<Animation> ();

		RedClamp.gameObject.SetActive (false);
		BlackClamp.gameObject.SetActive (false);
	}

	// Use this for initialization
	void Start () {	

		if(EpisodeManager.instance)
		{
			StageIndex = EpisodeManager.instance.StageIndex;
		}

		// StageIndex must be a valid index into StageDefs; a value from EpisodeManager overrides
		// the inspector value.
		Timer = StageDefs [StageIndex].TimeLimit;
		TimeLimit = StageDefs [StageIndex].TimeLimit;
		NumNippleShocks = StageDefs [StageIndex].NumNippleShocks;
		RedBarSpeed = StageDefs [StageIndex].RedBarSpeed;

		CurrentStage = Stages.LiftFlaps;
		InstructionText.text = InstructionalTexts [(int)CurrentStage];

		bool skipFirst = true;
		// GetComponentsInChildren includes the parent's own Transform first, which is skipped.
		// Nested descendants are collected as dots too.
		foreach(Transform t in LeftDots.GetComponentsInChildren<Transform>())
		{
			if(skipFirst)
			{
				skipFirst = false;
			}
			else
			{
				LeftDotList.Add (t);
			}
		}

		skipFirst = true;
		foreach(Transform t in RightDots.GetComponentsInChildren<Transform>())
		{
			if(skipFirst)
			{
				skipFirst = false;
			}
			else
			{
				RightDotList.Add (t);
			}
		}

		InstructionBox.gameObject.SetActive (false);

		TextBox.StartSequence (StageIndex, 1.0f, CharacterTextBox.Type.Blocking);
	}

	// Update is called once per frame
	void Update () {

		// While the intro text box is active, neither the stages nor the timer advance.
		if(!HasStarted)
		{
			if(!TextBox.IsActivated ())
			{
				HasStarted = true;
				InstructionBox.gameObject.SetActive (true);
			}

			// Early out, so nothing elsee happens
			return;
		}

		// At most one stage advances per frame, and a stage's condition is checked on the frame
		// after the previous stage is set.
		switch(CurrentStage)
		{
		case Stages.LiftFlaps:
			// flip them up
			if(LeftFlapOpened && RightFlapOpened)
			{
				CurrentStage = Stages.ClampRed;
				InstructionText.text = InstructionalTexts [(int)CurrentStage];

				RedClamp.gameObject.SetActive (true);
			}
			break;
		case Stages.ClampRed:
			if(Clamped > 0)
			{
				CurrentStage = Stages.ClampBlack;
				InstructionText.text = InstructionalTexts [(int)CurrentStage];

				BlackClamp.gameObject.SetActive (true);
			}
			break;
		case Stages.ClampBlack:
			// clamp it
			if(Clamped >= 2)
			{
				SpinnyThing.gameObject.SetActive (true);
				CurrentStage = Stages.SpinnyThing;
				InstructionText.text = InstructionalTexts [(int)CurrentStage];
			}
			break;
		case Stages.SpinnyThing:

			// wait for event to change the phase
			break;
		case Stages.NippleShocks:

			CheckWinCondition ();

			break;
		}

		// The timer keeps running in every stage after the intro, including after a win;
		// PlayerDied's HasEnded check keeps the failure to one call.
		Timer -= Time.deltaTime;
		if(Timer <= 0.0f)
		{
			
			PlayerDied ();
		}

		// F2 keeps two decimals, so 12.3456 shows as 12.35.
		TimerText.text = Timer.ToString ("F2");
	}

	void PlayerDied()
	{		
		if(!HasEnded)
		{
			GameMaster.instance.ShowFailedScreen ();
			HasEnded = true;
		}
	}

	void CheckWinCondition()
	{
		if(NumLeftCharges >= NumNippleShocks && NumRightCharges >= NumNippleShocks)
		{
			// Success
			if(!HasEnded && GameMaster.instance)
			{
				float score = CalculateScore ();

				Debug.Log ("We won!");

				GameDefinitions.EpisodeGameDefinition game = EpisodeManager.instance.GetCurrentSubGame ();
				// The energy value passed is both sides' required charges, for example 12 for 6
				// shocks.
				ScoreManager.instance.SetGameScores (game, EpisodeManager.instance.StageIndex, score, NumNippleShocks * 2);

				GameMaster.instance.ShowResultsScreen ();
				HasEnded = true;
			}
		}
	}

	/// <summary>
	/// The base is 0.3, plus up to 0.7 for time left. For example, 30 seconds left of 60 gives 0.3
	/// + 0.35 = 0.65.
	/// </summary>
	float CalculateScore()
	{
		float score = 0;

		score += 0.3f;

		score += (Timer / TimeLimit) * 0.7f;

		return score;
	}
}
