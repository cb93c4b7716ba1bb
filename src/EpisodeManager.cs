/*
 * Drives play through episodes, tracking the current episode, sequence step, dialog line and
 * subgame stage, and turning each step into a scene load. ContinueGame starts whichever step
 * SequenceIndex names. ProgressMission advances a stage or a step, rolls into the next episode at
 * the end, then calls ContinueGame and saves. Unlock state and saved positions live in
 * ScoreManager. The singleton is set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class EpisodeManager : MonoBehaviour {


	public bool							UnlockEverything = false;

	public EpisodeDefs					Episodes;
	public CharacterDefinitions			Characters;
	public GameDefinitions				Games;
	
	public ThemeDefinitions				ThemeDefs;
	public int							EpisodeIndex = 0;
	public int							SequenceIndex = 0;
	public int							DialogIndex = 0;
	public int							StageIndex = 0;
	public int							EpisodesUnlocked = 0;

	public bool							PlayAgainMode;

	public bool							CheckBackgroundImage;


	/// <summary>
	/// One slot per episode, indexed by episode index and filled in Awake. Both lists must be built
	/// before any call that takes an episode index.
	/// </summary>
	public List<int>					EpisodeGamesUnlocked = new List<int>();
	public List<int>					EpisodeGamesUnlockedOverride = new List<int>();

	private EpisodeDefs.EpisodeSequence	CurrentEpisodeSeq;

	private GameDefinitions.EpisodeGameDefinition CurrentSubGame;

	

	public static EpisodeManager instance
	{
		get;
		private set;
	}


	public int GetNumEpisodes()
	{
		return Episodes.Episodes.Count;
	}
	/// <summary>
	/// Resumes at the sequence index ScoreManager saved for that episode, and restarts the dialog
	/// and stage counters.
	/// </summary>
	public void SelectEpisode(int index)
	{
		EpisodeIndex = index;
		SequenceIndex = ScoreManager.instance.EpisodeSequenceIndices[index];
		DialogIndex = 0;
		StageIndex = 0;

		ThemeDefs.SetRandomSpaceBox();
	}

	public EpisodeDefs.EpisodeDefinition GetCurrentEpisodeDef()
	{
		return Episodes.Episodes[EpisodeIndex];
	}

	/// <summary>
	/// Only ever raises EpisodesUnlocked. Raising it above 0 also records the previous episode as
	/// finished: unlocking 2 over 1 finishes episode 1, while unlocking 1 again changes nothing.
	/// The save and the message screen happen on every call.
	/// </summary>
	public void UnlockEpisode(int index)
	{
		if (EpisodesUnlocked < index)
		{
			EpisodesUnlocked = index;
			if (index > 0)
			{
				ScoreManager.instance.FinishedTheEpisode(index - 1, false);
			}
		}
		if ( TabScreen.instance )
		{
			SelectEpisode(index);
			TabScreen.instance.RefreshEpisodes();
		}

		ScoreManager.instance.SaveGameData();
		GameMaster.instance.ShowMessageScreen("EPISODE " + (index + 1) + " UNLOCKED.\nWOULD YOU LIKE TO PLAY IT NOW?", MessageScreenLogic.Type.PurchasedEpisode);
	}

	public bool IsEpisodeUnlocked(int index)
	{
		if(UnlockEverything)
		{
			return true;
		}
		return ScoreManager.instance.IsEpisodeUnlocked(index);
	}


	private EpisodeDefs.EpisodeSequence GetCurrentEpisodeSeq()
	{
		return Episodes.GetEpisodeSequence(EpisodeIndex, SequenceIndex);
	}

	public CommonDefs.Location GetCurrentLocation()
	{
		return CurrentEpisodeSeq.DialogueSeq.Background;
	}
	
	public GameDefinitions.EpisodeGameDefinition GetCurrentSubGame()
	{
		return CurrentSubGame;
	}

	/// <summary>
	/// Searches forward from the current SequenceIndex, including that step itself. If no cutscene
	/// remains, state and scene stay unchanged, but data is still saved.
	/// </summary>
	public void GotoNextCutscene()
	{
		EpisodeDefs.EpisodeDefinition episodeDef = Episodes.Episodes[EpisodeIndex];


		for (int i = SequenceIndex; i < episodeDef.Sequences.Count; i++)
		{
			if ( episodeDef.Sequences[i].Type == EpisodeDefs.SequenceType.Cutscene)
			{
				SequenceIndex = i;
				CurrentEpisodeSeq = GetCurrentEpisodeSeq();
				DialogIndex = 0;
				StartCutscene();

				break;
			}
		}

		ScoreManager.instance.SaveGameData();
	}

	/// <summary>
	/// With UnlockEverything, the count is every subgame step in the episode. Otherwise it counts
	/// subgame steps before the saved sequence index, with a minimum of 1 and never below the
	/// override. Example: saved index 3 over Cutscene, SubGame, SubGame gives 2, and saved index 0
	/// gives 1.
	/// </summary>
	public void CalculateUnlockedGames(int epIndex)
	{

		EpisodeDefs.EpisodeDefinition episodeDef = Episodes.Episodes[epIndex];

		if (UnlockEverything)
		{
			int totalGames = 0;
			for (int x = 0; x < Episodes.Episodes[epIndex].Sequences.Count; x++)
			{
				if(episodeDef.Sequences[x].Type ==  EpisodeDefs.SequenceType.SubGame )
					totalGames += 1;
			}
			EpisodeGamesUnlocked[epIndex] =  totalGames;
		}
		else
		{
			int subGameCount = 0;
			int gamesUnlocked = ScoreManager.instance.EpisodeSequenceIndices[epIndex];
			for (int i = 0; i < gamesUnlocked; i++)
			{
				if ( i < Episodes.Episodes[epIndex].Sequences.Count)
				{
					if (episodeDef.Sequences[i].Type ==  EpisodeDefs.SequenceType.SubGame )
						subGameCount += 1;
				}
			}
			if ( subGameCount == 0 ) subGameCount = 1;
			EpisodeGamesUnlocked[epIndex] = Mathf.Max(subGameCount, EpisodeGamesUnlockedOverride[epIndex]); 
		}
	}

	/// <summary>
	/// Picks the first subgame step in the current episode with the same subgame and content. If
	/// none matches, the current step and subgame are left as they were.
	/// </summary>
	public void MatchEpisodeSeqWithGame(GameDefinitions.EpisodeGameDefinition gameDef)
	{
		int index = 0;
		foreach ( EpisodeDefs.EpisodeSequence seq in Episodes.Episodes[EpisodeIndex].Sequences)
		{
			if ( seq.Type == EpisodeDefs.SequenceType.SubGame && seq.SubGame == gameDef.SubGameType && seq.Content == gameDef.SubGameContent)
			{
				CurrentEpisodeSeq = seq;
				CurrentSubGame = gameDef;
				SequenceIndex = index;
				break;
			}
			index++;
		}
	}
	
	// Use this for initialization
	void Awake () {

		EpisodeGamesUnlocked.Clear();
		
		for (int i = 0; i < Episodes.Episodes.Count; i++)
		{
			EpisodeGamesUnlocked.Add(0);
			EpisodeGamesUnlockedOverride.Add(0);
		}
		
		
		instance = this;
	}

	void Start()
	{
		// Loads the step named by the current indices; GetCurrentLocation and the dialog calls
		// read this field.
		CurrentEpisodeSeq = GetCurrentEpisodeSeq();
	}

	public bool HasValidDialog()
	{
		int numDialogs = Episodes.GetDialogSequenceLength(CurrentEpisodeSeq);
		if (DialogIndex < numDialogs)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Past the last episode, the index clamps to the final one, which then restarts at sequence 0.
	/// </summary>
	private void StartNextEpisode()
	{
		EpisodeIndex++;
		SequenceIndex = 0;
		DialogIndex = 0;
		StageIndex = 0;

		if (EpisodeIndex >= Episodes.Episodes.Count)
		{
			EpisodeIndex = Episodes.Episodes.Count - 1;
		}
	}

	public void ContinueGame()
	{
		CurrentEpisodeSeq = GetCurrentEpisodeSeq();
		switch (CurrentEpisodeSeq.Type)
		{
		case EpisodeDefs.SequenceType.Cutscene:
			DialogIndex = 0;
			StartCutscene();
			break;
		case EpisodeDefs.SequenceType.SubGame:
			StartSubgame(CurrentEpisodeSeq.SubGame, CurrentEpisodeSeq.Content);

			break;
		case EpisodeDefs.SequenceType.AnimatedSequence:
			StartAnimatedSequence(CurrentEpisodeSeq.AnimatedSequenceSceneName);
			break;
		}
	}

	/// <summary>
	/// For a subgame step, each call completes one stage; the step only advances after NumStages
	/// stages. Example: with NumStages 3, StageIndex 2 becomes 3 and the step ends. In
	/// PlayAgainMode, the same game restarts at stage 0 and false is returned; otherwise the result
	/// is true.
	/// </summary>
	public bool ProgressMission()
	{
		bool result = true;

		CurrentEpisodeSeq = GetCurrentEpisodeSeq();
		if (CurrentEpisodeSeq.Type == EpisodeDefs.SequenceType.SubGame)
		{
			GameDefinitions.EpisodeGameDefinition gameDef = Games.GetSubgame(CurrentEpisodeSeq.SubGame, CurrentEpisodeSeq.Content);
			StageIndex++;
			if (StageIndex >= gameDef.NumStages)
			{
				if (PlayAgainMode)
				{
					ScoreManager.instance.SaveGameData();
					StageIndex = 0;
					GameMaster.instance.StartGame();
					return false;
				}
				SequenceIndex++;
				
				StageIndex = 0;
				// Finishing the last step records the episode as finished and stores Count - 1 as
				// its override, then moves to the next episode's first step.
				if (SequenceIndex >= Episodes.Episodes[EpisodeIndex].Sequences.Count)
				{
					EpisodeGamesUnlockedOverride[EpisodeIndex] = Episodes.Episodes[EpisodeIndex].Sequences.Count - 1;
					ScoreManager.instance.FinishedTheEpisode(EpisodeIndex, true);
					StartNextEpisode();
				}
				CurrentEpisodeSeq = GetCurrentEpisodeSeq();
			}
		}
		else
		{
			SequenceIndex++;

			StageIndex = 0;
			if (SequenceIndex >= Episodes.Episodes[EpisodeIndex].Sequences.Count)
			{
				EpisodeGamesUnlockedOverride[EpisodeIndex] = Episodes.Episodes[EpisodeIndex].Sequences.Count - 1;
				ScoreManager.instance.FinishedTheEpisode(EpisodeIndex, true);
				StartNextEpisode();
			}
			CurrentEpisodeSeq = GetCurrentEpisodeSeq();
		}


		Debug.Log("ProgessMission to " + CurrentEpisodeSeq.Type);

		ContinueGame();

		ScoreManager.instance.SaveGameData();

		return result;
	}

	/// <summary>
	/// Loads the cutscene scene only when it is not already active; otherwise it sets
	/// CheckBackgroundImage instead of reloading.
	/// </summary>
	private void StartCutscene()
	{
		if (SceneManager.GetActiveScene().name != Episodes.CutsceneSceneName)
		{
			GameMaster.LoadScene(Episodes.CutsceneSceneName);
		}
		
		else //already in the cutscene
		{
			CheckBackgroundImage = true;
		}
	}

	/// <summary>
	/// NumGames grows on every start, even one that goes straight to ProgressMission. With
	/// StagesAreDifferentScenes, the one-based stage number is appended to the scene name:
	/// StageIndex 1 of "Level" loads "Level2".
	/// </summary>
	private void StartSubgame(CommonDefs.EpisodeSubGame type, CommonDefs.EpisodeGameContent content)
	{
		ScoreManager.instance.NumGames += 1;

		CurrentSubGame = Games.GetSubgame(type, content);
		Debug.Log("Stage Index " + StageIndex + " Game Stages " + CurrentSubGame.NumStages );
		// StageIndex 0 always loads a scene, so a game with NumStages 0 still opens once.
		if ( StageIndex != 0 && StageIndex >= CurrentSubGame.NumStages )
		{
			Debug.Log("Completed all stages, progress with mission ");
			ProgressMission();
		}
		else
		{
			Debug.Log("subgame " + CurrentSubGame.StagesAreDifferentScenes);
			string sceneName = CurrentSubGame.SceneName;
			if (CurrentSubGame.NumStages > 0 && CurrentSubGame.StagesAreDifferentScenes)
			{
				sceneName += "" + (StageIndex + 1);
			}

			GameMaster.LoadScene(sceneName);
		}
	}

	private void StartAnimatedSequence(string sceneName)
	{
		GameMaster.LoadScene(sceneName);
	}


	public EpisodeDefs.DialogueText ProgressDialog(out bool Completed)
	{
		Completed = false;
		EpisodeDefs.DialogueText text = Episodes.GetDialogText(CurrentEpisodeSeq, DialogIndex);
		DialogIndex++;
		int numDialogs = Episodes.GetDialogSequenceLength(CurrentEpisodeSeq);
		if (DialogIndex >= numDialogs)
		{
			Completed = true;
		}

		return text;
	}
	
	
	
	public Sprite GetCharacterSprite(CommonDefs.CharacterName name, int variation)
	{
		return Characters.GetCharacterSprite(name, variation);
	}
}
