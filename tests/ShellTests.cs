/*
 * Tests the game's shell on the engine host: server log-on replies, the ship screen, the tab
 * screen and episode progression. Boot builds the Main scene with a second episode, an extra
 * animated sequence and a tab screen prefab, registers a ShipScreen scene to be built on demand,
 * and waits for the logo scene. Tests then call EpisodeManager, ScoreManager, DatabaseInterface
 * and GameMaster directly, wait for scene changes through Until, and check saved preferences, the
 * last server query, message texts and opened URLs. Load and Progress wrap the common step of
 * asking for a scene and waiting until it is active.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 4 to 7: server log-on, ship screen, tab screen, episode progression.</summary>
public class ShellTests : EngineTest
{
	/// <summary>
	/// These shorthands read the singleton on every use, so they follow the new instances after
	/// EngineHost.Reset.
	/// </summary>
	static EpisodeManager EM { get { return EpisodeManager.instance; } }
	static ScoreManager SM { get { return ScoreManager.instance; } }

	// The first scene with a second episode (two single-scene games) and an animated sequence ending the first,
	// a message screen and a tab screen with their parts, and a ship screen.
	static void Boot(int stages = 2)
	{
		EngineHost.BuildScene("Main", () =>
		{
			FirstScene.Build();
			var em = Object.FindObjectOfType<EpisodeManager>();
			// stages sets how many stages the first episode's game has; its stages load as
			// separate scenes Gunner1, Gunner2 and so on.
			em.Games.EpisodeGames[0].NumStages = stages;
			// An animated Outro sequence is appended so that finishing episode one plays a scene
			// before episode two.
			em.Episodes.Episodes[0].Sequences.Add(new EpisodeDefs.EpisodeSequence { Type = EpisodeDefs.SequenceType.AnimatedSequence, AnimatedSequenceSceneName = "Outro" });
			var games = new System.Collections.Generic.List<EpisodeDefs.EpisodeSequence>();
			foreach (var content in new[] { CommonDefs.EpisodeGameContent.RimmerHostage, CommonDefs.EpisodeGameContent.SurfToTwentica })
			{
				games.Add(new EpisodeDefs.EpisodeSequence { Type = EpisodeDefs.SequenceType.SubGame, SubGame = CommonDefs.EpisodeSubGame.Gunner, Content = content });
				// Each added game is a single stage in one scene named after its content, so the
				// scenes are RimmerHostage and SurfToTwentica.
				em.Games.EpisodeGames = em.Games.EpisodeGames.Append(new GameDefinitions.EpisodeGameDefinition { SubGameType = CommonDefs.EpisodeSubGame.Gunner, SubGameContent = content, SceneName = content.ToString(), NumStages = 1, StagesAreDifferentScenes = false }).ToArray();
			}
			em.Episodes.Episodes.Add(new EpisodeDefs.EpisodeDefinition { EpisodeName = "Episode Two", Sequences = games });
			// Episode one's games start at index 0 in EpisodeGames, and episode two's at index 1,
			// the first appended game.
			em.Games.EpisodeGameStartIndex = new[] { 0, 1 };
			em.ThemeDefs.SpaceBoxes = new ThemeDefinitions.SpaceBoxDefinition[3];
			var master = Object.FindObjectOfType<GameMaster>();
			master.TabScreenPrefab = TabPrefab(em.Games).transform;
			// ShipScreen is registered rather than built, so it is created only when a test loads
			// that scene.
			EngineHost.RegisterScene("ShipScreen", () => ShipScreen(em.ThemeDefs));
		});
		// Boot returns once start-up has moved on to the logo scene.
		Until(() => Scene() == "StartupLogos");
	}

	static T Prefab<T>(string name) where T : Component
	{
		// The object is made inactive before it is registered and given components, so the
		// template's own components do not start running.
		var go = new GameObject(name);
		go.SetActive(false);
		EngineHost.MakePrefab(go);
		return go.AddComponent<T>();
	}

	static Transform Part(Transform parent, string name) { return Make<Transform>(name, parent); }

	/// <summary>
	/// Each button is an Image with a Button and one child Text named by label. Scores later finds
	/// the texts named "Score".
	/// </summary>
	static Button Btn(Transform parent, string name, string label = "Text")
	{
		var b = Make<Image>(name, parent).gameObject.AddComponent<Button>();
		Make<Text>(label, b.transform);
		return b;
	}

	static TabScreen TabPrefab(GameDefinitions games)
	{
		var t = Prefab<TabScreen>("TabScreen");
		Transform r = t.transform;
		t.Games = games;
		t.Profile = Part(r, "Profile").gameObject;
		t.Episodes = Part(r, "Episodes").gameObject;
		t.Collections = Part(r, "Collections").gameObject;
		t.UnlockEpisode = Part(r, "Unlock").gameObject;
		t.UnlockEpisodeText = Make<Text>("UnlockText", t.UnlockEpisode.transform);
		t.LeaderboardsIcon = Part(r, "Icon");
		t.CollectionList = Part(r, "List");
		// Three collection items, each holding a "Got" image, make the collection total 3.
		for (int i = 0; i < 3; i++)
			Make<Image>("Got", Btn(t.CollectionList, "Item").transform);
		t.CollectedText = Make<Text>("Collected", r);
		t.ProfilePic = Make<Image>("Pic", r);
		t.SpaceMilesScore = Make<Text>("Miles", r);
		t.EnergyScore = Make<Text>("Energy", r);
		t.PlayerID = Make<Text>("ID", r);
		t.FacebookText = Make<Text>("FB", r);
		t.GamesScroller = Make<ScrollRect>("Scroller", r);
		t.EpisodeButtons = Part(r, "EpisodeButtons");
		t.EpisodeChapterButtons = new Transform[2];
		for (int e = 0; e < 2; e++)
		{
			Btn(t.EpisodeButtons, "Ep" + e);
			t.EpisodeChapterButtons[e] = Part(t.GamesScroller.transform, "Chapter" + e);
			// Episode e gets e + 1 game buttons, matching one game in episode one and two in
			// episode two.
			for (int g = 0; g <= e; g++)
				Btn(t.EpisodeChapterButtons[e], "Game" + g, "Score");
		}
		t.ProfileButton = Btn(r, "ProfileButton");
		t.EpisodeButton = Btn(r, "EpisodeButton");
		t.CollectionsButton = Btn(r, "CollectionsButton");
		t.ProfileButtonText = t.ProfileButton.GetComponentInChildren<Text>(true);
		t.EpisodeButtonText = t.EpisodeButton.GetComponentInChildren<Text>(true);
		t.CollectionsButtonText = t.CollectionsButton.GetComponentInChildren<Text>(true);
		t.SelectedButtonBackground = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		return t;
	}

	// The ship screen: its episode name, leaderboards icon and Kryten's one-line tutorial.
	static void ShipScreen(ThemeDefinitions themes)
	{
		var ship = Make<UIShipScreen>("ShipScreen");
		ship.ThemeDefs = themes;
		ship.EpisodeName = Make<Text>("EpisodeName", ship.transform);
		ship.LeaderbaordsIcon = Part(ship.transform, "Icon");
		var tut = Make<TutorialKrytenLogic>("KrytenTutorial", ship.transform);
		ship.KrytenTutorial = tut.transform;
		tut.TextBox = Make<SpeechBox>("Speech", tut.transform);
		tut.TextBox.TheText = Make<Text>("Text", tut.TextBox.transform);
		// One AudioSource serves for both the typing and the skipping sounds.
		tut.TextBox.TextTyping = tut.TextBox.TextSkipped = tut.TextBox.gameObject.AddComponent<AudioSource>();
		tut.TutTexts = new[] { new TutorialKrytenLogic.TutorialText { Text = "Hello." } };
	}

	static string Scene() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }

	/// <summary>
	/// Loads the scene and waits until it is active, then runs one more frame so the new scene's
	/// objects get a frame to run.
	/// </summary>
	static void Load(string scene)
	{
		GameMaster.LoadScene(scene);
		Until(() => Scene() == scene);
		EngineHost.RunFrame();
	}

	/// <summary>
	/// The reply is set before LogOn, and one frame is run so that it is applied before the test
	/// reads the results.
	/// </summary>
	static void LogOn(string reply)
	{
		GameServerStandIn.Reply = reply;
		DatabaseInterface.instance.LogOn();
		EngineHost.RunFrame();
	}

	static MessageScreenLogic Message() { return Object.FindObjectOfType<MessageScreenLogic>(); }
	static UIShipScreen Ship() { return Object.FindObjectOfType<UIShipScreen>(); }
	static TabScreen Tab() { return GameMaster.instance.GetTabScreen(); }
	/// <summary>
	/// Reads the Score texts under one episode's chapter, in child order; a locked game shows
	/// LOCKED.
	/// </summary>
	static string[] Scores(int episode) { return Tab().EpisodeChapterButtons[episode].GetComponentsInChildren<Text>().Where(t => t.name == "Score").Select(t => t.text).ToArray(); }

	[Fact]
	public void LogOnSendsStateAndAppliesEachReplyKey()
	{
		// Both platform users and a Facebook login are set up so the first query carries their ids
		// and the email.
		Social.SetLocalUser("Dave", "G42");
		Facebook.Unity.FB.SetLocalUser("fb9", "Dave L", "dave@example.com");
		Boot();
		SocialHandler.instance.FacebookLogin();
		LogOn("playerID=7,message=Hello,predac=100,bartle=60,wrent1=2,wrent2=1");
		var q = GameServerStandIn.LastQuery;
		var db = DatabaseInterface.instance;
		// On the first log-on playerID is still "0" and numPlays is "1".
		Assert.Equal(("0", db.UniqueID, "Dave", "G42", "fb9", "dave@example.com", "1"), (q["playerID"], q["uniqueID"], q["userName"], q["GCID"], q["fbID"], q["email"], q["numPlays"]));
		Assert.Equal((7, "Hello", true, true), (db.PlayerID, db.DBMessage, db.PendingMessage, db.PendingChange));
		Assert.Equal((100f, 60, 1), (SM.TotalScore, SM.TotalEnergy, SM.ShipLevel));
		Assert.Equal(new[] { 2, 1 }, EM.EpisodeGamesUnlockedOverride);
		// For the second reply the test expects TotalScore 510 from gromp=500 and predac=10
		// together, TotalEnergy 7 from finog and ShipLevel 0. The first episode's override stays
		// at 2 even though wrent1=1.
		LogOn("gromp=500,predac=10,finog=7,wrent1=1");
		q = GameServerStandIn.LastQuery;
		// This query sends the playerID, score and energy that the first reply set.
		Assert.Equal(("7", "100", "60"), (q["playerID"], q["score"], q["energy"]));
		Assert.Equal((510f, 7, 0, 2), (SM.TotalScore, SM.TotalEnergy, SM.ShipLevel, EM.EpisodeGamesUnlockedOverride[0]));
		Assert.Empty(EngineHost.Exceptions);

		// A new run reads back what the replies changed.
		PlayerPrefs.Reload();
		EngineHost.Reset();
		Boot();
		Assert.Equal((7, 510f, 2, 1), (SM.TotalEnergy, SM.TotalScore, EM.EpisodeGamesUnlockedOverride[0], EM.EpisodeGamesUnlockedOverride[1]));
	}

	[Theory]
	[InlineData(null, "503 Service Unavailable")]
	[InlineData("", null)]
	[InlineData("hello,score=5,playerID", null)]
	[InlineData("playerID=seven", null)]
	public void LogOnFailedEmptyOrMalformedReplyChangesNothing(string reply, string error)
	{
		Boot();
		// A null reply with an error set is a failed request. The other rows are an empty reply,
		// bare words mixed with one pair, and a non-numeric playerID.
		GameServerStandIn.Error = error;
		LogOn(reply);
		var db = DatabaseInterface.instance;
		Assert.Equal((0, false, false, 0f, 0), (db.PlayerID, db.PendingMessage, db.PendingChange, SM.TotalScore, SM.TotalEnergy));
		// The WWW Error line is logged only when the request failed.
		Assert.Equal(error != null, Debug.Lines.Contains("WWW Error: " + error));
	}

	[Fact]
	public void ShipScreenFirstRunTutorialThenServerMessageAndPlayContinues()
	{
		Boot();
		LogOn("message=Update");
		// The log-on message is held as pending while the first-run tutorial plays, so no message
		// screen is shown yet.
		Load("ShipScreen");
		var tutorial = Ship().KrytenTutorial.GetComponent<TutorialKrytenLogic>();
		Assert.True(tutorial.gameObject.activeSelf && Message() == null);
		Assert.Equal("EPISODE ONE", Ship().EpisodeName.text);
		// Waits until the tutorial saves its completion flag.
		Until(() => PlayerPrefs.GetInt("CompletedTutorial") == 1);
		Assert.Equal("Hello.", tutorial.TextBox.SpeechText);

		GameMaster.instance.StartGame();
		Until(() => Message() != null);
		Assert.False(Ship().KrytenTutorial.gameObject.activeSelf || DatabaseInterface.instance.PendingMessage);
		// The server text "Update" is replaced by a fixed notice, and pressing OK on it opens the
		// store page.
		Assert.Equal("GREAT NEWS! THERE'S A NEW UPDATE AVAILABLE TO DOWNLOAD.", Message().Message.text);
		Message().OnPressedOK();
		Assert.Equal("market://details?id=uk.co.fenromex.rdxi", Application.OpenedURLs.Last());
		Ship().OnPressedLeadboards();
		Assert.Equal(1, Social.LeaderboardUIShown);
		Ship().OnPressedPlay();
		Until(() => Scene() == "BasicCutscene");
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ShipScreenWithSaveShowsSavedEpisodeAndPlainMessage()
	{
		// Saved state: tutorial done, second episode current, first episode finished, three plays.
		// Save and Reload let Boot read it as an earlier run would have left it.
		PlayerPrefs.SetInt("CompletedTutorial", 1);
		PlayerPrefs.SetInt("EpisodeIndex", 1);
		PlayerPrefs.SetInt("FinishedEpisode1", 1);
		PlayerPrefs.SetInt("NumPlays", 3);
		PlayerPrefs.Save();
		PlayerPrefs.Reload();
		Boot();
		// With the tutorial done, a plain server message shows as soon as the ship screen loads,
		// and this run raises NumPlays from 3 to 4.
		LogOn("message=Hello Dave");
		Load("ShipScreen");
		Assert.Equal("EPISODE TWO", Ship().EpisodeName.text);
		Assert.Equal("Hello Dave", Message().Message.text);
		Assert.Equal(4, SM.NumPlays);
		// Episode two holds only games, so Play goes straight to its first game's scene.
		Ship().OnPressedPlay();
		Until(() => Scene() == "RimmerHostage");
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TabScreenPausesAndEachPanelAndButtonActs()
	{
		Facebook.Unity.FB.SetLocalUser("fb9", "Dave L", "dave@example.com");
		Boot();
		LogOn("playerID=7");
		Load("ShipScreen");
		// Stage 0 at performance 0.5 and one collected item produce the score and the COLLECTIONS
		// 1/3 checked below.
		SM.SetGameScores(EM.Games.EpisodeGames[0], 0, 0.5f, 3);
		SM.CollectItem(1);
		// Pressing the tab button pauses at once and sets time scale 0; the screen itself appears
		// on the next frame.
		var button = Make<TabButton>();
		button.OnTabPressed();
		Assert.Equal((true, 0f), (GameMaster.instance.IsPaused(), Time.timeScale));
		EngineHost.RunFrame();
		TabScreen tab = Tab();
		Assert.True(tab.Episodes.activeSelf && !tab.Profile.activeSelf && !tab.Collections.activeSelf);
		Assert.Equal(new[] { "1250" }, Scores(0));
		Assert.Equal(("7", "COLLECTIONS 1/3", "FACEBOOK LOGIN"), (tab.PlayerID.text, tab.CollectedText.text, tab.FacebookText.text));

		// Episode two is still locked, so selecting it shows the unlock panel without changing
		// EpisodeIndex. The purchase fails because no payment was set up.
		tab.OnSelectEpisode(1);
		Assert.True(tab.UnlockEpisode.activeSelf);
		Assert.Equal("COMPLETE EPISODE 1: EPISODE ONE TO UNLOCK THIS EPISODE", tab.UnlockEpisodeText.text);
		Assert.Equal(0, EM.EpisodeIndex);
		tab.OnUnlockEpisode();
		Assert.StartsWith("PURCHASE FAILED", Message().Message.text);
		Message().OnPressedCancel();

		tab.OnPressedProfile();
		// The Facebook login takes a frame before the button text switches to logout.
		tab.OnFacebookLogin();
		EngineHost.RunFrame();
		Assert.Equal("FACEBOOK LOGOUT", tab.FacebookText.text);
		tab.OnPressedCollections();
		Assert.True(tab.Collections.activeSelf && !tab.Episodes.activeSelf);
		// Terms, rating and report each open one URL, so the report's mailto link is the third.
		tab.OnTermsConditions();
		tab.OnRateGame();
		tab.OnReportProblem();
		Assert.Equal(3, Application.OpenedURLs.Count);
		Assert.StartsWith("mailto:", Application.OpenedURLs[2]);
		tab.OnLeaderboards();
		Assert.Equal(1, Social.LeaderboardUIShown);
		tab.OnRestorePurchases();
		tab.OnPressedLeaveGame();
		Assert.Equal("ARE YOU SURE YOU WANT TO EXIT THE GAME?", Message().Message.text);
		Message().OnPressedOK();
		Assert.True(Application.QuitRequested);

		// Exit unpauses, restores time scale 1 and removes the tab screen after a frame.
		tab.OnPressedExit();
		EngineHost.RunFrame();
		Assert.Equal((false, 1f), (GameMaster.instance.IsPaused(), Time.timeScale));
		Assert.Null(Tab());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TabScreenInGameUnlockLeaveAndProgress()
	{
		Boot();
		// Episode one is continued so that the tab screen opens in game rather than on the ship
		// screen.
		EM.ContinueGame();
		Until(() => Scene() == "BasicCutscene");
		GameMaster.instance.ToggleTabScreen();
		EngineHost.RunFrame();
		Tab().OnSelectEpisode(1);
		// PayNextPurchase makes the next unlock purchase succeed.
		UnityEngine.Purchasing.StandInStore.PayNextPurchase = true;
		Tab().OnUnlockEpisode();
		Assert.Equal("EPISODE 2 UNLOCKED.\nWOULD YOU LIKE TO PLAY IT NOW?", Message().Message.text);
		Assert.False(Tab().UnlockEpisode.activeSelf);
		// After the unlock, episode two's first game shows score 0 and its second is still LOCKED.
		Assert.Equal(new[] { "0", "LOCKED" }, Scores(1));
		Message().OnPressedCancel();
		EngineHost.RunFrame();
		Tab().OnSelectEpisode(0);
		// In game, leaving asks about going back to the main menu instead of exiting the app.
		Tab().OnPressedLeaveGame();
		Assert.Equal("ARE YOU SURE YOU WANT TO GO BACK TO THE MAIN MENU?", Message().Message.text);
		Message().OnPressedCancel();
		EngineHost.RunFrame();
		TabScreen tab = Tab();
		// After two Progress presses the test expects sequence 1, no pause and Gunner1 loading.
		tab.OnPressedProgress();
		tab.OnPressedProgress();
		Assert.Equal((1, false), (EM.SequenceIndex, GameMaster.instance.IsPaused()));
		Until(() => Scene() == "Gunner1");
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TabScreenOpenedMidStageKeepsTheStage()
	{
		// With three stages, Gunner2 is reached as StageIndex 1 before the tab screen opens.
		Boot(3);
		EM.ContinueGame();
		Until(() => Scene() == "BasicCutscene");
		Progress("Gunner1");
		Progress("Gunner2");
		GameMaster.instance.ToggleTabScreen();
		EngineHost.RunFrame();
		Tab().OnPressedExit();
		EngineHost.RunFrame();
		// The score is stored for the current stage, which must still be 1 after the tab screen
		// has opened and closed; the results screen then moves on to Gunner3.
		SM.SetGameScores(EM.GetCurrentSubGame(), EM.StageIndex, 0.6f, 3);
		GameMaster.instance.ShowResultsScreen();
		Until(() => Scene() == "Gunner3");
		Assert.Equal(1000, SM.GameScores.Single(s => s.Stage == 1).PerformanceScore);
		Assert.Empty(EngineHost.Exceptions);
	}

	static void Progress(string scene)
	{
		// Asks the episode manager for the next step and waits until the named scene is active.
		EM.ProgressMission();
		Until(() => Scene() == scene);
	}

	[Fact]
	public void EpisodeRunsThroughCutsceneStagesAnimationIntoTheNext()
	{
		Boot();
		Assert.False(EM.IsEpisodeUnlocked(1));
		EM.ContinueGame();
		Until(() => Scene() == "BasicCutscene");
		Assert.Equal(CommonDefs.Location.Starbug, EM.GetCurrentLocation());
		bool done;
		// Episode one opens with a two-line cutscene: done is false after the first line and true
		// after the last.
		Assert.Equal(("Where are we?", CommonDefs.CharacterName.Lister), (EM.ProgressDialog(out done).Text, EM.Episodes.Episodes[0].Sequences[0].DialogueSeq.TextSequence[0].Character));
		Assert.True(!done && EM.HasValidDialog());
		Assert.Equal("Deep space, sir.", EM.ProgressDialog(out done).Text);
		Assert.True(done && !EM.HasValidDialog());
		Progress("Gunner1");
		Progress("Gunner2");
		// Reaching Gunner2 counts one game unlocked in episode one.
		Assert.Equal((1, 1), (EM.StageIndex, EM.EpisodeGamesUnlocked[0]));
		Progress("Outro");
		// After the last stage the Outro plays at sequence 2, which is saved as Ep1_SequenceIndex.
		Assert.Equal((2, 0, 2), (EM.SequenceIndex, EM.StageIndex, PlayerPrefs.GetInt("Ep1_SequenceIndex")));
		Progress("RimmerHostage");
		// Finishing the outro completes episode one and moves to episode two at sequence 0. It
		// also sets episode one's override to 2 and resets its saved sequence index.
		Assert.Equal((1, 0, 2), (EM.EpisodeIndex, EM.SequenceIndex, EM.EpisodeGamesUnlockedOverride[0]));
		Assert.True(SM.HasEpisodeBeenCompleted(0) && EM.IsEpisodeUnlocked(1));
		Assert.Equal(0, PlayerPrefs.GetInt("Ep1_SequenceIndex"));
		Progress("SurfToTwentica");
		Assert.Equal(1, EM.EpisodeGamesUnlocked[1]);
		// NumGames reaches 4 after the four game scenes Gunner1, Gunner2, RimmerHostage and
		// SurfToTwentica.
		Assert.Equal(4, SM.NumGames);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PlayAgainReplaysAGameAndKeepsTheStory()
	{
		Boot();
		Load("ShipScreen");
		GameMaster.instance.ToggleTabScreen();
		EngineHost.RunFrame();
		// StartGame from the tab screen replays game 0 in play-again mode and unpauses.
		Tab().StartGame(0);
		Until(() => Scene() == "Gunner1");
		Assert.True(EM.PlayAgainMode && !GameMaster.instance.IsPaused());
		Progress("Gunner2");
		// At the end of a replay ProgressMission returns false and goes back to the ship screen.
		// The story is left at sequence 0 and nothing is saved for it.
		Assert.False(EM.ProgressMission());
		Until(() => Scene() == "ShipScreen");
		EngineHost.RunFrame();
		Assert.Equal((false, 0, 0), (EM.PlayAgainMode, EM.SequenceIndex, PlayerPrefs.GetInt("Ep1_SequenceIndex")));
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// The rows cover episode two, whose two sequences are both games. Sequence 0 unlocks one game,
	/// and an out-of-range sequence 5 still unlocks one. Sequence 1 with override 2 unlocks two.
	/// UnlockEverything unlocks two and is the only row that unlocks the episode itself.
	/// </summary>
	[Theory]
	[InlineData(0, 0, false, 1, false)]
	[InlineData(5, 0, false, 1, false)]
	[InlineData(1, 2, false, 2, false)]
	[InlineData(0, 0, true, 2, true)]
	public void UnlockedGameCountsFromSavedProgress(int sequence, int overrideCount, bool everything, int games, bool unlocked)
	{
		Boot();
		PlayerPrefs.SetInt("Ep2_SequenceIndex", sequence);
		PlayerPrefs.SetInt("GamesOverride2", overrideCount);
		EM.UnlockEverything = everything;
		// LoadGameData rereads the preferences set just above, since Boot has already loaded the
		// earlier values.
		SM.LoadGameData();
		Assert.Equal((games, unlocked), (EM.EpisodeGamesUnlocked[1], EM.IsEpisodeUnlocked(1)));
	}
}
