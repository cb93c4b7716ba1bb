/*
 * Keeps one persistent controller alive across scene loads that sends scene changes through a
 * ScreenFader and owns the overlay screens (tab, results, failed, upgrade, message, tutorial).
 * Each overlay is created from its prefab only while its handle is empty, so a second show call
 * does nothing. Pausing sets Time.timeScale to 0 and back to 1. The tab, results and failed
 * screens pause when shown and unpause when hidden. CurrentSceneName records the last faded load
 * so RestartCurrentGame can reload it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameMaster : MonoBehaviour
{
	public Transform TabScreenPrefab;
	public Transform TutorialBoxPrefab;
	public Transform ResultsPrefab;
	public Transform FailedPrefab;
	public Transform UpgradeScreenPrefab;
	public Transform MessageScreenPrefab;

	public int VersionNum = 1;

	Transform TabScreen;
	Transform Tutorial;
	Transform Results;
	Transform FailedScreen;
	Transform UpgradeScreen;
	Transform MessageScreen;

	TabScreen TheTabScreenObj;

	ScreenFader FadeLoader;

	ScoreHUD CurrentScoreHUD;

	bool GamePaused;
	string CurrentSceneName;



	/// <summary>
	/// Set in Awake, so the most recently woken GameMaster is the one used. The static helpers
	/// check it before forwarding.
	/// </summary>
	public static GameMaster instance { get; private set; }
	
	// Static Functions

	public static void LoadScene(string name)
	{
		if (instance)
		{
			instance.LoadTheScene(name);
		}
	}

	public static void LoadSceneAdditive(string name)
	{
		if (instance)
		{
			instance.LoadTheSceneAdditive(name);
		}
		else
		{
			SceneManager.LoadScene(name, LoadSceneMode.Additive);
		}
	}

	// REgular Fns

	// Use this for initialization
	void Awake()
	{
		instance = this;
		// DontDestroyOnLoad keeps this object and its screen handles across scene changes. A
		// ScreenFader must already exist, because LoadTheScene uses FadeLoader straight away
		// below.
		DontDestroyOnLoad(transform.gameObject);

		FadeLoader = FindObjectOfType<ScreenFader>();

		LoadTheScene("StartupLogos");
	}

	// Use this for initialization
	void Start ()
	{
		SocialHandler.instance.Initialise();
	}

	public void SkipCurrentGame()
	{
		EpisodeManager.instance.GotoNextCutscene();
	}

	public void PauseGame(bool onOff)
	{
		// Repeated calls with the current state are no-ops, so the time scale is only written when
		// the state actually changes.
		if (GamePaused != onOff)
		{
			if (onOff)
			{
				Time.timeScale = 0f;
			}
			else
			{
				Time.timeScale = 1f;
			}
			GamePaused = onOff;
		}
	}

	public bool IsPaused()
	{
		return GamePaused;
	}

	public void SetScoreHUD(ScoreHUD hud)
	{
		CurrentScoreHUD = hud;
	}

	public void UpdateScoreHUD()
	{
		if (CurrentScoreHUD!=null)
		{
			CurrentScoreHUD.UpdateScores();
		}
	}

	public void EndCurrentSubGame()
	{

	}

	public void ToggleTabScreen()
	{
		// Unity's bool test on a Transform also treats a destroyed object as false, so this acts
		// as a null check here.
		if (TabScreen)
		{
			HideTabScreen();
		}
		else
		{
			ShowTabScreen();
		}
	}

	public void ShowTabScreen()
	{
		if (TabScreen==null)
		{
			UIAudioManager.PlayUIAudio(UIAudioManager.UISound.FoldOut);

			PauseGame(true);
			TabScreen = Instantiate(TabScreenPrefab);
			TabScreen.gameObject.SetActive(true);
			// Cached for GetTabScreen, which returns null again once the tab screen is hidden.
			TheTabScreenObj = TabScreen.GetComponent<TabScreen>();
		}
	}

	public void HideTabScreen()
	{
		if (TabScreen)
		{
			UIAudioManager.PlayUIAudio(UIAudioManager.UISound.FoldIn);

			PauseGame(false);
			Destroy(TabScreen.gameObject);
			TheTabScreenObj = null;
		}
	}

	public TabScreen GetTabScreen()
	{
		return TheTabScreenObj;
	}

	public void ShowResultsScreen()
	{
		if (Results==null)
		{
			GameDefinitions.EpisodeGameDefinition def = EpisodeManager.instance.GetCurrentSubGame();

			Debug.Log("Stage Index"+EpisodeManager.instance.StageIndex);
			// All the stages are actually done in one big result at the end.
			if ((EpisodeManager.instance.StageIndex+1) >= def.NumStages)
			{
				PauseGame(true);
				Results = Instantiate(ResultsPrefab);
				Results.gameObject.SetActive(true);
			}
			else
			{
				// Progress game and go straight to next game bypassing the cutscene
				EpisodeManager.instance.ProgressMission();
				EndCurrentSubGame();
			}
		}
	}

	public void HideResultsScreen()
	{
		if (Results)
		{
			PauseGame(false);
			Destroy(Results.gameObject);
		}
	}

	public void ShowUpgradeScreen()
	{
		if (UpgradeScreen==null)
		{
			UpgradeScreen = Instantiate(UpgradeScreenPrefab);
			UpgradeScreen.gameObject.SetActive(true);
		}
	}

	// Triggered when app can be updated 
	public void ShowMessageScreen(string message, MessageScreenLogic.Type type)
	{
		// While a message screen is open, a new message and type are ignored rather than replacing
		// the shown one.
		if (MessageScreen==null)
		{
			MessageScreen = Instantiate(MessageScreenPrefab);
			MessageScreenLogic logic = MessageScreen.GetComponent<MessageScreenLogic>();
			logic.SetScreen(message, type);
			MessageScreen.gameObject.SetActive(true);
		}
	}

	public void HideMessageScreen()
	{
		if (MessageScreen)
		{
			Destroy(MessageScreen.gameObject);
		}
	}

	public void HideUpgradeScreen()
	{
		if (UpgradeScreen)
		{
			Destroy(UpgradeScreen.gameObject);
		}
	}

	public void ShowFailedScreen()
	{
		if (FailedScreen==null)
		{
			PauseGame(true);
			FailedScreen = Instantiate(FailedPrefab);
			FailedScreen.gameObject.SetActive(true);
		}
	}

	public void HideFailedScreen()
	{
		if (FailedScreen)
		{
			PauseGame(false);
			Destroy(FailedScreen.gameObject);
		}
	}

	public void RestartCurrentGame()
	{
		// Unpausing first keeps the reloaded scene from starting with timeScale 0.
		PauseGame(false);

		LoadTheScene(CurrentSceneName);
	}


	public void LoadTheScene(string name)
	{
		// The name is recorded before fading so a restart reloads it. Additive loads don't touch
		// it.
		CurrentSceneName = name;
		FadeLoader.LoadScene(name);
	}

	public void LoadTheSceneAdditive(string name)
	{
		SceneManager.LoadScene(name, LoadSceneMode.Additive);
	}

	public void StartGame()
	{
		PauseGame(false);
		LoadTheScene("ShipScreen");
	}
	
	public void ShowTutorialBox(string text, float time)
	{
		// Text and time only apply when a new box is made. If the prefab has no TutorialBox, the
		// box appears without text.
		if (Tutorial == null)
		{
			Tutorial = Instantiate(TutorialBoxPrefab);
			Tutorial.gameObject.SetActive(true);
			TutorialBox tut = Tutorial.GetComponent<TutorialBox>();
			if (tut)
			{
				tut.SetTutorialText(text, time);
			}
		}
	}

}
