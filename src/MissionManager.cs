/*
 * Drives a mission as a chain of cutscene states. It starts with a mission start, then gives each
 * subgame a start dialog, its scene and a result dialog, then ends with a mission result and a
 * summary. ProgressMission first moves CurrentCutsceneType to the next state, then runs that
 * state's action. Those actions pick dialogs from Dialogs or load a subgame scene through Games.
 * The chosen dialog is then read line by line through HasValidDialog and ProgressDialog. Awake
 * makes this the shared instance and starts a random mission, so dialog state is ready before any
 * other caller asks.
 */
using UnityEngine;

public class MissionManager : MonoBehaviour {

	public MissionDefinitions		Missions;
	public DialogDefinitions		Dialogs;
	public GameDefinitions     		Games;
	public int						CurrentMissionIndex;
	/// <summary>
	/// Position in the current mission's SubgameSequence; after each result it equals the number of
	/// subgames finished.
	/// </summary>
	public int						CurrentSubGameIndex;
	public DialogDefinitions.DialogDef	CurrentDialog;
	public int					    DialogIndex;
	/// <summary>
	/// Next line to hand out from CurrentDialog.TextSequence; reset to 0 whenever a new dialog is
	/// chosen.
	/// </summary>
	public int						DialogSequenceIndex;
	public CommonDefs.CutsceneType	CurrentCutsceneType;

	public static MissionManager instance {get; private set;}

	public MissionDefinitions.MissionDefinition GetCurrentMissionDef() {
		return Missions.MissionDefs[CurrentMissionIndex];
	}

    public void StartNextMission() {
        // Missions are picked at random, not in order, and MissionDefs must hold at least one
        // entry.
        CurrentMissionIndex = UnityEngine.Random.Range(0, Missions.MissionDefs.Length);
		CurrentSubGameIndex = 0;
		CurrentCutsceneType = CommonDefs.CutsceneType.MissionStart;
		MissionDefinitions.MissionDefinition mission = GetCurrentMissionDef();
		DialogIndex = Dialogs.GetRandomDialogIndex(mission.MissionTag,CurrentCutsceneType);
		CurrentDialog = Dialogs.GetDialogDefinition(DialogIndex,CurrentCutsceneType);
		DialogSequenceIndex = 0;
    }

	/// <summary>
	/// Returns false only when entering the summary state, where GameMaster.StartGame takes over;
	/// every other step returns true.
	/// </summary>
	public bool ProgressMission() {
        bool StartGame = true;
        MissionDefinitions.MissionDefinition mission = GetCurrentMissionDef();

		Debug.Log ("ProgessMission from " + CurrentCutsceneType);
		switch(CurrentCutsceneType) {
			case CommonDefs.CutsceneType.MissionStart:
				CurrentCutsceneType = CommonDefs.CutsceneType.SubgameStart;
                break;
			case CommonDefs.CutsceneType.SubgameStart:
				CurrentCutsceneType = CommonDefs.CutsceneType.Subgame;
                break;
			case CommonDefs.CutsceneType.Subgame:
				CurrentCutsceneType = CommonDefs.CutsceneType.SubgameResult;
                break;
			case CommonDefs.CutsceneType.SubgameResult:
				// For example, with three subgames the index reaches 3 after the third result, so
				// the mission result follows instead of another subgame start.
				if (CurrentSubGameIndex >= mission.SubgameSequence.Length)
				{
					CurrentCutsceneType = CommonDefs.CutsceneType.MissionResult;
				}
				else
				{
					CurrentCutsceneType = CommonDefs.CutsceneType.SubgameStart;
				}
                break;
			case CommonDefs.CutsceneType.MissionResult:
				CurrentCutsceneType = CommonDefs.CutsceneType.TaldaRiaSummary;
                break;
			case CommonDefs.CutsceneType.TaldaRiaSummary:
                StartNextMission();
				break;

		}

		//Execute

		switch(CurrentCutsceneType) {
			// Reached only after leaving the summary state, whose transition already called
			// StartNextMission; this call picks a mission and start dialog afresh.
			case CommonDefs.CutsceneType.MissionStart:
                StartNextMission();
			break;
			
			case CommonDefs.CutsceneType.SubgameStart:
			{
				MissionDefinitions.SubgameDefinition subgame = mission.SubgameSequence[CurrentSubGameIndex];
				DialogIndex = Dialogs.GetRandomStartGameDialogIndex(subgame.Type,subgame.Category);
				CurrentDialog = Dialogs.GetDialogDefinition(DialogIndex,CurrentCutsceneType);
				DialogSequenceIndex = 0;
				break;
			}
			case CommonDefs.CutsceneType.Subgame:
			{
				MissionDefinitions.SubgameDefinition subgame = mission.SubgameSequence[CurrentSubGameIndex];
				StartSubgame(subgame.Type,subgame.Category);
				break;
			}
			case CommonDefs.CutsceneType.SubgameResult:
			{
				MissionDefinitions.SubgameDefinition subgame = mission.SubgameSequence[CurrentSubGameIndex];
				DialogIndex = Dialogs.GetRandomGameResultsDialogIndex(subgame.Type,subgame.Category);
				CurrentDialog = Dialogs.GetDialogDefinition(DialogIndex,CurrentCutsceneType);
				DialogSequenceIndex = 0;
				// Advanced after the result dialog is chosen, so the next call out of
				// SubgameResult compares the finished count with the sequence length.
				CurrentSubGameIndex++;
				break;
			}
			case CommonDefs.CutsceneType.MissionResult:
				DialogIndex = Dialogs.GetRandomDialogIndex(mission.MissionTag,CurrentCutsceneType);
				CurrentDialog = Dialogs.GetDialogDefinition(DialogIndex,CurrentCutsceneType);
				DialogSequenceIndex = 0;
			break;
				
			case CommonDefs.CutsceneType.TaldaRiaSummary:
                // The next mission is set up at once, so the state left behind is MissionStart
                // rather than TaldaRiaSummary.
                GameMaster.instance.StartGame();
                StartNextMission();

                StartGame = false;
                break;

		}
        Debug.Log("ProgessMission to " + CurrentCutsceneType + " Retval " + StartGame);
        return StartGame;

	}

	/// <summary>
	/// True while at least one line of the current dialog has not been handed out.
	/// </summary>
	public bool HasValidDialog() {
        if (DialogSequenceIndex < CurrentDialog.TextSequence.Length)
        {
            return true;
        }
        return false;
	}

	/// <summary>
	/// Returns the current line and advances. Completed is set when that line was the last one.
	/// Calling it after HasValidDialog turns false indexes past the end of the array.
	/// </summary>
	public DialogDefinitions.DialogText ProgressDialog(out bool Completed) {
		Completed = false;
		DialogDefinitions.DialogText Retval = CurrentDialog.TextSequence[DialogSequenceIndex];
		DialogSequenceIndex++;
        if (DialogSequenceIndex >= CurrentDialog.TextSequence.Length) { 
			Completed = true;
		}
		return Retval;
	}

	public Sprite GetCharacterSprite(CommonDefs.CharacterName name, int variation) {
		return Dialogs.GetCharacterSprite(name,variation);
	}

	private void StartSubgame(CommonDefs.SubGameType type,CommonDefs.SubGameCategory category) {
		// Finds the scene for this type and category and loads it by name.
		GameMaster.LoadScene(Games.GetSubgame(type,category).SceneName);
	}

	void Awake() {
		instance = this;
		StartNextMission ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
