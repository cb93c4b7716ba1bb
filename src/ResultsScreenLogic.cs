/*
 * Runs the results screen as a timed sequence. Start fills in the scores and the starting totals,
 * then Update waits, counts the new points into the total, counts the collected energy into its
 * total, and finally may open the upgrade screen. The timers use unscaled time, so the sequence
 * also runs while the game's time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultsScreenLogic : MonoBehaviour {

	public enum Stage
	{
		WaitAnim,
		CountPoints,
		CountEnergy,
		Ready
	};
	
	public Text EnergyCollected;
	public Text TotalEnergy;
	public Text Performance;
	public Text ShipLevelBonus;
	public Text TotalScore;
	public Text BestScore;
	public Text SmegPoints;
	public Text TotalSmegPoints;
	
	public float WaitTime = 3.5f;
	public float CountTime = 0.5f;
	public float SFXTime = 0.1f;
	AudioSource CounterSFX;
	int PointsToAdd = 0;
	int EnergyToAdd = 0;
	private ScoreManager.GameStageScore CurrentScores;
	
	/// <summary>
	/// Makes OnPressedExit act once: repeated presses neither progress the mission twice nor end
	/// the sub-game twice.
	/// </summary>
	private bool isExisting = false;
	public void OnPressedExit()
	{
		if(!isExisting)
		{
			UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
			if(EpisodeManager.instance)
			{
				EpisodeManager.instance.ProgressMission();
			}
			if(GameMaster.instance)
			{
				GameMaster.instance.EndCurrentSubGame();
				GameMaster.instance.HideResultsScreen();			
			}
			isExisting = true;
		}
	}
	
	// Use this for initialization
	void Start () 
	{	
		isExisting = false;
		ResultsStage = Stage.WaitAnim;
		Timer = WaitTime;
		CounterSFX = GetComponent<AudioSource>();
		ScoreManager ScoreMan = ScoreManager.instance;
		if(ScoreMan != null)
		{
			
			CurrentScores = ScoreMan.AllStagesScore();
			GameMaster.instance.UpdateScoreHUD();
			Performance.text = CurrentScores.PerformanceScore.ToString();
			int shipBonus = (int)(ScoreMan.GetShipLevelBonus() * 100);
			ShipLevelBonus.text = "+" + shipBonus.ToString() + "%";
			TotalScore.text = "" + CurrentScores.CurrentScore;
			BestScore.text = "" + CurrentScores.PreviousBestScore;
			
			
			// Only points above the previous best are counted in. For example, scoring 1200
			// against a best of 1000 adds 200, while a lower score adds 0 and hides that label.
			PointsToAdd = Mathf.Max(0, CurrentScores.CurrentScore - CurrentScores.PreviousBestScore);			
			if(PointsToAdd > 0)
			{
				SmegPoints.text = "+" + 0;
			}
			else
			{
				SmegPoints.gameObject.SetActive(false);
			}

			EnergyToAdd = CurrentScores.EnergyCollected;
			if(EnergyToAdd > 0)
			{
				EnergyCollected.text = "+" + 0;
			}
			else
			{
				EnergyCollected.gameObject.SetActive(false);
			}
			
			// The total starts at its value before this run's gain, clamped at 0, so the count-up
			// in Update finishes at ScoreMan.TotalScore.
			int pts = (int)ScoreMan.TotalScore - PointsToAdd;
			if(pts < 0)
			{
				pts = 0;
			}
			TotalSmegPoints.text = "" + pts;
			
			int elEn = ScoreMan.TotalEnergy - EnergyToAdd;
			if(elEn < 0)
			{
				elEn = 0;
			}
			TotalEnergy.text = "" + elEn;
		
		}
	}
	
	
	Stage ResultsStage = Stage.WaitAnim;
	float Timer;
	float SFXTimer;
	// Update is called once per frame
	void Update () 
	{	
		if(ResultsStage == Stage.WaitAnim)
		{
			// The wait stage simply lets WaitTime elapse before counting begins.
			Timer -= Time.unscaledDeltaTime;
			if(Timer < 0)
			{
				ResultsStage = Stage.CountPoints;
				Timer = CountTime;
			}
		}
		else if (ResultsStage == Stage.CountPoints)
		{
			Timer -= Time.unscaledDeltaTime;
			SFXTimer -=  Time.unscaledDeltaTime;
			// The index runs from 1 down to 0 over CountTime. It is clamped to 0 only inside the
			// counting branch, because overshoot past zero is possible on the last frame.
			float index = (Timer/CountTime);
			
			ScoreManager ScoreMan = ScoreManager.instance;
			if(ScoreMan != null && PointsToAdd > 0)
			{
				if(index < 0)
				{
					index = 0;
				}
				// For example, with PointsToAdd 200, CountTime 0.5 and 0.25 s elapsed, the index
				// is 0.5. The total then shows TotalScore − 100 and the label shows +100.
				int addPts = (int)Mathf.Lerp(0, PointsToAdd, index);
				TotalSmegPoints.text = "" + (ScoreMan.TotalScore - addPts);
				
				int showPoints = (int)Mathf.Lerp(PointsToAdd, 0, index);
				SmegPoints.text = "+" + showPoints;

				if(SFXTimer <= 0)
				{	
					// The pitch falls from 2 toward 1 as the remaining amount empties. The sound
					// replays every SFXTime seconds, not every frame.
					CounterSFX.pitch = 1 + (float)showPoints/(float)PointsToAdd;
					CounterSFX.Play();					
					SFXTimer = SFXTime;
				}
			}
						
			if(Timer <= 0)
			{
				ResultsStage = Stage.CountEnergy;
				Timer = CountTime;				
			}
		}
		else if (ResultsStage == Stage.CountEnergy)
		{
			Timer -= Time.unscaledDeltaTime;
			SFXTimer -=  Time.unscaledDeltaTime;
			float index = (Timer/CountTime);
			
			ScoreManager ScoreMan = ScoreManager.instance;
			if(ScoreMan != null && EnergyToAdd > 0)
			{
				if(index < 0)
				{
					index = 0;
				}
				int addEn = (int)Mathf.Lerp(0, EnergyToAdd, index);
				TotalEnergy.text = "" + (ScoreMan.TotalEnergy - addEn);
				
				int showEnergy = (int)Mathf.Lerp(EnergyToAdd, 0, index);
				EnergyCollected.text = "+" + showEnergy;
				if(SFXTimer <= 0)
				{	
					CounterSFX.pitch = 1 + (float)showEnergy/(float)EnergyToAdd;
					CounterSFX.Play();					
					SFXTimer = SFXTime;
				}
			}
			
			
			if(Timer <= 0)
			{
				ResultsStage = Stage.Ready;
				// Compares the ship level for the energy total before this run with the current
				// ShipLevel. A lower earlier level opens the upgrade screen.
				int newLevel = ScoreMan.CalcShipLevel(ScoreMan.TotalEnergy - EnergyToAdd);
				if(newLevel < ScoreMan.ShipLevel)
				{
					GameMaster.instance.ShowUpgradeScreen();
				}
			}
		}
		
	}
}
