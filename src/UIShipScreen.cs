/*
 * Sets up the ship hub on Start. It clears play-again mode, loads saved game data, shows the
 * episode name and randomizes the space backdrop. It shows the tutorial unless "CompletedTutorial"
 * holds a positive value. Once the tutorial is done, any pending database message is shown a
 * single time. Update refreshes the episode name only when the episode index changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShipScreen : MonoBehaviour
{
	public Transform LeaderbaordsIcon;
	public Transform KrytenTutorial;
	public ThemeDefinitions ThemeDefs;
	public Text EpisodeName;

	bool DoneTutorial;

	int EpisodeIndex = -1;

	// Use this for initialization
	void Start ()
	{
		EpisodeManager ep = EpisodeManager.instance;
		if (ep != null)
		{
			ep.PlayAgainMode = false;
			ScoreManager.instance.LoadGameData();
			UpdateEpisodeInfo();
		}

		ThemeDefs.SetRandomSpaceBox();

		string keyval = "CompletedTutorial";
		if (PlayerPrefs.HasKey(keyval))
		{
			// A missing key leaves DoneTutorial false, so the tutorial shows on first run.
			DoneTutorial = PlayerPrefs.GetInt(keyval)>0;
		}

		if (!DoneTutorial)
		{
			KrytenTutorial.gameObject.SetActive(true);
		}
		else
		{
			KrytenTutorial.gameObject.SetActive(false);

		}

		if (DoneTutorial && DatabaseInterface.instance.PendingMessage)
		{
			MessageScreenLogic.Type screenype = MessageScreenLogic.Type.Normal;
			string message = DatabaseInterface.instance.DBMessage;
			// The exact text "Update" opens the message in app-update mode, and any other text
			// opens normally. PendingMessage is then cleared so the message appears only once.
			if (message=="Update")
			{
				screenype = MessageScreenLogic.Type.AppUpdate;
			}
			GameMaster.instance.ShowMessageScreen(message, screenype);
			DatabaseInterface.instance.PendingMessage = false;
		}

		LeaderbaordsIcon.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateEpisodeInfo();
	}

	void UpdateEpisodeInfo()
	{
		EpisodeManager ep = EpisodeManager.instance;
		// EpisodeIndex starts at -1, so the first call always fills the name.
		if (ep != null && ep.EpisodeIndex != EpisodeIndex)
		{
			EpisodeDefs.EpisodeDefinition epd = ep.GetCurrentEpisodeDef();
			EpisodeName.text = epd.EpisodeName.ToUpper();
			EpisodeIndex = ep.EpisodeIndex;
		}
	}

	public void OnPressedPlay()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		EpisodeManager.instance.ContinueGame();
	}

	public void OnPressedLeadboards()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		Leaderboards.instance.ShowLeaderboards();
	}
}
