/*
 * Runs the tabbed menu with profile, episodes and collections panels, only one of which is shown
 * at a time. The matching header button is drawn as selected. The episodes panel highlights the
 * chosen episode. For an unlocked episode it shows that episode's game buttons with scores or a
 * LOCKED label; for a locked one it shows an unlock panel that names the previous episode and can
 * start a purchase. Start fills in the totals, opens the episodes panel and counts collected
 * items. Update follows the social login state and keeps trying to fetch the profile picture. A
 * shared isExisting flag makes the exit and progress actions run once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class TabScreen : MonoBehaviour {
	
	public GameObject Profile;
	public GameObject Episodes;
	public GameObject Collections;
	public GameObject UnlockEpisode;
	public Text UnlockEpisodeText;
	public Transform LeaderboardsIcon;
	public GameDefinitions Games;
	public Transform CollectionList;
	
	public Image ProfilePic;
	public Text SpaceMilesScore;
	public Text EnergyScore;
	public Text PlayerID;
	public Text FacebookText;
	public Text PlayerName;
	
	public ScrollRect GamesScroller;
	public Transform[] EpisodeChapterButtons;
	
	public Transform EpisodeButtons;
	public Transform CollectionItems;
	public Text CollectedText;
	
	public Image FacebookPic;
	public Sprite FacebookPicDefault;
	
	public string FrontendSceneName = "ShipScreen";
	
	public Text[] EpisodeSubtexts;
	
	public Button ProfileButton;
	public Button EpisodeButton;
	public Button CollectionsButton;
	public Text ProfileButtonText;
	public Text EpisodeButtonText;
	public Text CollectionsButtonText;
	public Sprite SelectedButtonBackground;
	public Sprite UnselectedButtonBackground;
	
	// Static singleton property
    public static TabScreen instance { get; private set; }

	bool ShowKeyboard = false;
	TouchScreenKeyboard Keyboard;
	string InputText;
	/// <summary>
	/// Holds the login state seen last frame. Update acts only when the live state differs from it.
	/// </summary>
	bool FBLoggedIn = false;	
	/// <summary>
	/// Stays false until a picture has been assigned, and Update retries every frame while logged
	/// in until then.
	/// </summary>
	bool HasProfilePic = false;
	/// <summary>
	/// Holds the episode the panel shows. RefreshEpisodes redraws it and OnUnlockEpisode buys it.
	/// </summary>
	int SelectedEpisode = 0;
	
	// Use this for initialization
	void Awake () 
	{
		instance = this;
	}

	public void RefreshEpisodes()
	{
		// Redraws only when the episodes panel is visible, so a hidden panel is left alone.
		if(Episodes.activeSelf)
		{
			Debug.Log("Refreshing the episode menu");
			OnSelectEpisode(SelectedEpisode);
		}
	}		
		
	public void OnUnlockEpisode()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		Purchaser.instance.BuyUnlockEpisode(SelectedEpisode);
	}

	public void OnTermsConditions()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		Application.OpenURL("http://broadcaster.example/article/terms-and-conditions/");

	}

	public void OnFacebookLogin()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		SocialHandler.instance.FacebookLogin();
	}
	
	public void OnRateGame()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		SocialHandler.instance.RateTheGame();
	}
	
	public void OnReportProblem()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		SocialHandler.instance.SendReportEmail();
	}
	public void OnRestorePurchases()
	{
		Purchaser.instance.RestorePurchases();
	}
	
	public void OnLeaderboards()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		Leaderboards.instance.ShowLeaderboards();	
	}

	public void OnPressedProfile()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		Profile.SetActive(true);
		Episodes.SetActive(false);
		Collections.SetActive(false);
				
		// Every header button is reset to unselected first, so only this one ends up highlighted.
		UnselectAllButtons();
		ProfileButton.image.sprite = SelectedButtonBackground;
		ProfileButtonText.color = Color.black;
	}

	public void OnPressedEpisodes()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		Profile.SetActive(false);
		Episodes.SetActive(true);
		Collections.SetActive(false);

		UnselectAllButtons();
		EpisodeButton.image.sprite = SelectedButtonBackground;
		EpisodeButtonText.color = Color.black;

		// Opens on the episode the episode manager currently holds, not on the last one browsed.
		int selectedEpisode = EpisodeManager.instance.EpisodeIndex;
		OnSelectEpisode(selectedEpisode);
	}
	
	public void OnSelectEpisode(int index)
	{
		SelectedEpisode = index;				
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		
		// Hides every chapter list first, so that at most the selected episode's list is visible
		// afterwards.
		foreach(Transform tf in EpisodeChapterButtons)
		{
			tf.gameObject.SetActive(false);
		}
		
		bool epUnlocked = EpisodeManager.instance.IsEpisodeUnlocked(index);
		
		// Counts the episode buttons in hierarchy order. A button is highlighted when its position
		// equals the index, so the child order must match episode numbering.
		int count = 0;
		foreach(Button btn in EpisodeButtons.GetComponentsInChildren<Button>())
		{
			Text txt = btn.GetComponentInChildren<Text>();
			if(count == index)
			{
				btn.image.sprite = SelectedButtonBackground;
				txt.color = Color.black;
			}
			else
			{
				btn.image.sprite = UnselectedButtonBackground;
				txt.color = Color.white;
			}
			
			count++;
		}
		
		if(epUnlocked)
		{
			GamesScroller.gameObject.SetActive(true);
			
			// The episode manager is told of the selection only for unlocked episodes other than the
			// current one, so showing the current episode keeps the game's place.
			if(index != EpisodeManager.instance.EpisodeIndex)
			{
				EpisodeManager.instance.SelectEpisode(index);
			}
			UnlockEpisode.SetActive(false);
			
			// Records the browsed episode as current. StartGame relies on this to find the game's
			// global index.
			EpisodeManager.instance.EpisodeIndex = index;
			EpisodeChapterButtons[index].gameObject.SetActive(true);
			Transform ep = EpisodeChapterButtons[index];
			// A value of 1 scrolls the games list back to its top.
			GamesScroller.verticalNormalizedPosition = 1;
			
			bool IsProgressMode = false;
			// Once an episode has been completed, every game button is playable regardless of the
			// unlock count.
			if(ScoreManager.instance.HasEpisodeBeenCompleted(index))
			{
				IsProgressMode = true;
			}
			
			int count2 = 0;
			foreach(Button btn2 in ep.GetComponentsInChildren<Button>())
			{				
				Text scoreText = null;
				// The score label is the first child Text named "Score". A button without one just
				// skips its text.
				foreach(Text txt in btn2.GetComponentsInChildren<Text>())
				{
					if(txt.name =="Score")
					{
						scoreText = txt;
						break;
					}
				}
									
				// For example, with 3 games unlocked, buttons 0–2 become playable and show scores,
				// and buttons 3 onward show LOCKED.
				if(count2 < EpisodeManager.instance.EpisodeGamesUnlocked[index] || IsProgressMode)
				{
					btn2.interactable = true;
					if(scoreText)
					{
						scoreText.text = "" + ScoreManager.instance.GetGameScore(index, count2);
					}
				}
				else
				{
					btn2.interactable = false;
					if(scoreText)
					{
						scoreText.text = "LOCKED";
					}
				}
				
				count2++;
			}
		}
		else
		{
			UnlockEpisode.SetActive(true);
			int selectedEpisode = SelectedEpisode;
			// The index is zero-based, so the previous episode's entry sits at index − 1, while
			// the number shown equals the index. For example, index 2 reads "COMPLETE EPISODE 2: "
			// followed by the name of Episodes[1].
			EpisodeDefs.EpisodeDefinition prevEp = EpisodeManager.instance.Episodes.Episodes[selectedEpisode-1];
			string prevName =  prevEp.EpisodeName.ToUpper();
			UnlockEpisodeText.text = "COMPLETE EPISODE "+ selectedEpisode + ": " + prevName + " TO UNLOCK THIS EPISODE";
		}
	}
	
	public void OnPressedCollections()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		Profile.SetActive(false);
		Episodes.SetActive(false);
		Collections.SetActive(true);
	
		UnselectAllButtons();
		CollectionsButton.image.sprite = SelectedButtonBackground;
		CollectionsButtonText.color = Color.black;
	}
	
	void UnselectAllButtons()
	{
		ProfileButton.image.sprite = UnselectedButtonBackground;
		EpisodeButton.image.sprite = UnselectedButtonBackground;
		CollectionsButton.image.sprite = UnselectedButtonBackground;
		ProfileButtonText.color = Color.white;
		EpisodeButtonText.color = Color.white;
		CollectionsButtonText.color = Color.white;
	}
	
	/// <summary>
	/// Shared by OnPressedExit and OnPressedProgress and checked by OnPressedLeaveGame. Start
	/// clears it each time the screen starts.
	/// </summary>
	bool isExisting = false;
	public void OnPressedExit()
	{
		if(!isExisting)
		{
			if(GameMaster.instance)
			{
				GameMaster.instance.HideTabScreen();
			}
			isExisting = true;
		}
	}
	
	public void OnPressedLeaveGame()
	{
		if(!isExisting && GameMaster.instance)
		{
			// From any scene other than the front end, the confirmation leads back to the main
			// menu. From the front end, it offers to quit. MessageScreenLogic acts on whichever
			// type is chosen.
			if(SceneManager.GetActiveScene().name != FrontendSceneName)
			{
				GameMaster.instance.ShowMessageScreen("ARE YOU SURE YOU WANT TO GO BACK TO THE MAIN MENU?", MessageScreenLogic.Type.MainMenu);
			}
			else
			{
				GameMaster.instance.ShowMessageScreen("ARE YOU SURE YOU WANT TO EXIT THE GAME?", MessageScreenLogic.Type.ExitGame);
			}
		}
	}
	
	public void StartGame(int index)
	{
		// Converts the game's position within the current episode into the global games list. For
		// example, a start index of 5 plus game 2 selects EpisodeGames[7].
		int epIndex = Games.EpisodeGameStartIndex[EpisodeManager.instance.EpisodeIndex] + index;
		GameDefinitions.EpisodeGameDefinition game = Games.EpisodeGames[epIndex];
		
		EpisodeManager.instance.PlayAgainMode = true;
		EpisodeManager.instance.StageIndex = 0;
		string sceneName = game.SceneName;
		if(game.NumStages > 0 && game.StagesAreDifferentScenes)
		{
			// When stages are separate scenes, the first stage's scene name ends in "1", so "Name"
			// becomes "Name1".
			sceneName = sceneName + "1";
		}
		// The tab screen is hidden and the episode sequence matched before the scene load starts.
		GameMaster.instance.HideTabScreen();
		EpisodeManager.instance.MatchEpisodeSeqWithGame(game);
		GameMaster.LoadScene(sceneName);		
				
	}
	
	public void OnPressedProgress()
	{		
		if(!isExisting)
		{
			if(EpisodeManager.instance)
			{
				EpisodeManager.instance.ProgressMission();
			}
			if(GameMaster.instance)
			{
				GameMaster.instance.EndCurrentSubGame();
				GameMaster.instance.HideTabScreen();
			}
			isExisting = true;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Set before OnPressedEpisodes, which reselects the manager's episode anyway.
		SelectedEpisode = EpisodeManager.instance.EpisodeIndex;
		
		if(ScoreManager.instance)
		{
			SpaceMilesScore.text = "" + ((int)ScoreManager.instance.TotalScore);
			EnergyScore.text = "" + ScoreManager.instance.TotalEnergy;
		}
		
		LeaderboardsIcon.gameObject.SetActive(false);
		
		isExisting = false;
		OnPressedEpisodes();
		
		if(SocialHandler.instance.IsFBLoggedIn())
		{
			FacebookText.text = "FACEBOOK LOGOUT";
			// If the picture is not ready yet this returns false, and Update keeps retrying.
			HasProfilePic = SocialHandler.instance.AsignProfilePic(ProfilePic);
		}
		else
		{			
			FacebookText.text = "FACEBOOK LOGIN";
		}
		
		PlayerID.text = "" + DatabaseInterface.instance.PlayerID;
		
		//Set up the collections backgrounds
		int count = 0;
		int unlocked = 0;
		// Each collection button's position is taken as its item index.
		foreach(Button btn in CollectionList.GetComponentsInChildren<Button>())
		{			
			Image[] images = btn.GetComponentsInChildren<Image>();
			bool collected = false;
			collected = ScoreManager.instance.HasCollectedItem(count);			
			if(collected)
			{
				// The second Image found in the button's hierarchy marks a collected item.
				images[1].gameObject.SetActive(true);
				unlocked++;
			}
			else
			{
				images[1].gameObject.SetActive(false);
			}
			count++;
		}
		// For example, 5 collected out of 12 buttons reads "COLLECTIONS 5/12".
		CollectedText.text = "COLLECTIONS " + unlocked + "/" + count;						
	}
	
	// Update is called once per frame
	void Update () 
	{
		//Set the profile pic fetched from Facebook
		bool fbIn = SocialHandler.instance.IsFBLoggedIn();
		if(FBLoggedIn != fbIn)
		{
			if(fbIn)
			{
				FacebookText.text = "FACEBOOK LOGOUT";			
			}
			else
			{
				FacebookPic.sprite = FacebookPicDefault;
				FacebookText.text = "FACEBOOK LOGIN";
				// The next login fetches the picture again.
				HasProfilePic = false;
			}
			FBLoggedIn = fbIn;
		}
		
		// Retries every frame until the picture is assigned.
		if(fbIn && !HasProfilePic)
		{
			HasProfilePic = SocialHandler.instance.AsignProfilePic(ProfilePic);
		}
	}
}
