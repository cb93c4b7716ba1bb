/*
 * Tests social login and leaderboards, localised text, UI and in-level audio, and mission dialogue
 * flow, all run on the engine host that EngineTest provides. Most tests build the "Main" scene
 * through Boot and then drive singletons such as SocialHandler, Leaderboards, DatabaseInterface
 * and MissionManager directly. They check what those record: opened URLs, reported scores, the
 * last server query, debug lines and played clips. Platform users (FB and UnityEngine.Social) are
 * set before Boot so that start-up sees them. Mission tests add their own mission, dialogue and
 * game setup under GameMaster, and they read each cutscene through Lines, which also checks that
 * every portrait resolves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Jobs 12 to 15: social and leaderboards, localised text, audio, mission flow.</summary>
public class ServicesTests : EngineTest
{
	/// <summary>
	/// Builds the Main scene from FirstScene and runs one frame. alsoInFirstScene runs inside the
	/// same build callback, so anything it adds or sets is part of that scene from the start.
	/// </summary>
	static void Boot(Action alsoInFirstScene = null)
	{
		EngineHost.BuildScene("Main", () => { FirstScene.Build(); alsoInFirstScene?.Invoke(); });
		EngineHost.RunFrame();
	}

	static string ActiveScene() { return SceneManager.GetActiveScene().name; }

	// ---- 12 Social and leaderboards ----

	[Fact]
	public void FacebookLoginFetchesTheProfileAndLeaderboardsCacheThePlatformUser()
	{
		// Both platform users are set before Boot so that start-up initialisation and leaderboard
		// caching pick them up.
		FB.SetLocalUser("42", "Ann Smith", "ann@example.com");
		UnityEngine.Social.SetLocalUser("Ann", "G:7");
		Boot();
		SocialHandler social = SocialHandler.instance;
		Assert.True(FB.IsInitialized);
		// After Boot the SDK is initialised but no one is logged in; a session needs the explicit
		// FacebookLogin call.
		Assert.False(social.IsFBLoggedIn());
		Assert.Equal(("Ann", "G:7"), (Leaderboards.instance.LocalUserName, Leaderboards.instance.GCID));

		social.FacebookLogin();
		Assert.True(social.IsFBLoggedIn());
		Assert.Equal(("42", "Ann Smith", "ann@example.com"), (social.FBUserID, social.FBName, social.FBUserEmail));
		var picture = Make<Image>();
		// Once the profile has been fetched, AsignProfilePic succeeds and fills the image with a
		// 256-pixel-wide picture; the logged-out case in the next test returns false.
		Assert.True(social.AsignProfilePic(picture));
		Assert.Equal((256, 256f), (picture.sprite.texture.width, picture.sprite.rect.width));

		// LogOn sends its request asynchronously, so a frame must run before LastQuery holds the
		// Facebook id, the email and the cached platform id.
		DatabaseInterface.instance.LogOn();
		EngineHost.RunFrame();
		Assert.Equal(("42", "ann@example.com", "G:7"), (GameServerStandIn.LastQuery["fbID"], GameServerStandIn.LastQuery["email"], GameServerStandIn.LastQuery["GCID"]));

		// Calling FacebookLogin a second time while logged in logs out, so the same call toggles
		// the session.
		social.FacebookLogin();
		Assert.False(social.IsFBLoggedIn());
		Leaderboards.instance.ShowLeaderboards();
		Assert.Equal(1, UnityEngine.Social.LeaderboardUIShown);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AGamesSavedScoresReachTheBoard()
	{
		Boot();
		GameDefinitions.EpisodeGameDefinition game = EpisodeManager.instance.Games.EpisodeGames[0];
		// Two stages are scored at performance 0.8 and 0.6. The test expects a board score of 3500
		// to be reported under LeaderboardID, and the report callback to log success.
		ScoreManager.instance.SetGameScores(game, 0, 0.8f, 0);
		ScoreManager.instance.SetGameScores(game, 1, 0.6f, 0);
		Assert.Equal(3500L, UnityEngine.Social.ReportedScores[Leaderboards.instance.LeaderboardID]);
		Assert.Contains("Handled Score True", Debug.Lines);
	}

	[Fact]
	public void WithoutAccountsLoginIsCancelledAndSavedNamesComeBackNextRun()
	{
		UnityEngine.Social.SetLocalUser("Ann", "G:7");
		Boot();
		// The name is set before the login fails, so the second run below can show that it was
		// saved whether or not login worked.
		SocialHandler.instance.SetUserName("Captain");
		// No FB user was set, so this login is cancelled; the id stays "0" and no picture can be
		// assigned.
		SocialHandler.instance.FacebookLogin();
		Assert.False(SocialHandler.instance.IsFBLoggedIn());
		Assert.Equal("0", SocialHandler.instance.FBUserID);
		Assert.False(SocialHandler.instance.AsignProfilePic(Make<Image>()));
		Assert.Contains("User cancelled login", Debug.Lines);

		// A new run whose platform user has no name or id yet: the cached ones stay.
		EngineHost.Reset();
		FB.Reset();
		UnityEngine.Social.Reset();
		Boot();
		Assert.Equal("Captain", SocialHandler.instance.UserName);
		Assert.Equal(("Ann", "G:7"), (Leaderboards.instance.LocalUserName, Leaderboards.instance.GCID));
	}

	[Fact]
	public void PagesRatingAndReportOpenTheirAddresses()
	{
		Boot();
		SocialHandler social = SocialHandler.instance;
		// Each page method opens an app link followed by a web fallback, and rating opens one
		// store link, giving five URLs in this order.
		social.GotoGDFacebook();
		social.GotoGDTwitter();
		social.RateTheGame();
		Assert.Equal(new[] { "fb://profile/278864205548844", "http://m.facebook.com/ZalraVel", "twitter://user?screen_name=zalravel", "http://m.twitter.com/ZalraVel", "market://details?id=uk.co.fenromex.rdxi" }, Application.OpenedURLs);

		// PlayerID is set directly so the report body carries a known value.
		DatabaseInterface.instance.PlayerID = 12;
		social.SendReportEmail();
		string mail = Application.OpenedURLs.Last();
		Assert.StartsWith("mailto:support@zalravel.co.uk?subject=TaldaRia%20XI%20-%20Issue%20Report&body=Hi%2C%0A%0AI%27m%20having", mail);
		// Spaces must be encoded as %20; no plus sign may appear anywhere in the link.
		Assert.DoesNotContain("+", mail);
		// Everything after "&body=" (6 characters) is decoded so the multi-line report can be
		// compared as plain text.
		string body = Uri.UnescapeDataString(mail.Substring(mail.IndexOf("&body=") + 6));
		Assert.Contains("Format:1\nVersion:1\nUID:" + DatabaseInterface.instance.UniqueID + "," + DatabaseInterface.instance.DeviceID + "\nPlayerID:12\n", body);

		// The report's format is the platform number LogOn sends.
		DatabaseInterface.instance.LogOn();
		EngineHost.RunFrame();
		Assert.Equal(social.GetPlatformNumber().ToString(), GameServerStandIn.LastQuery["platform"]);
	}

	// ---- 13 Localised text ----

	[Fact]
	public void LocalizedTextShowsItsKeyAndFollowsLanguageChangesUntilDestroyed()
	{
		// The language is loaded before the Menu scene exists, so the first frame already shows
		// the English texts.
		LanguageManager.Instance.ChangeLanguage("EN", new Dictionary<string, string> { { "PLAY", "Play" }, { "QUIT", "Quit" } });
		LocalizedText play = null, quit = null;
		EngineHost.BuildScene("Menu", () =>
		{
			play = Make<LocalizedText>("Play");
			play.localizedKey = "PLAY";
			quit = Make<LocalizedText>("Quit");
			quit.localizedKey = "QUIT";
		});
		EngineHost.RunFrame();
		Text playText = play.GetComponent<Text>(), quitText = quit.GetComponent<Text>();
		Assert.Equal(("Play", "Quit"), (playText.text, quitText.text));

		// Quit is destroyed and a frame is run before the language change. Its text must keep
		// "Quit", and no exception may be logged even though the FR table has no QUIT key.
		Object.Destroy(quit.gameObject);
		EngineHost.RunFrame();
		LanguageManager.Instance.ChangeLanguage("FR", new Dictionary<string, string> { { "PLAY", "Jouer" } });
		Assert.Equal(("Jouer", "Quit"), (playText.text, quitText.text));
		Assert.Empty(EngineHost.Exceptions);
	}

	// ---- 14 Audio ----

	[Fact]
	public void EachUISoundPlaysItsClipOnTheManagersSource()
	{
		Boot(() =>
		{
			// The clips are assigned inside the build callback, on the manager already present in
			// the first scene.
			var audio = Object.FindObjectOfType<UIAudioManager>();
			audio.TappedEnergySFX = new AudioClip("TapEnergy");
			audio.CollectEnergySFX = new AudioClip("CollectEnergy");
			audio.CollectHealthSFX = new AudioClip("HealthPickup");
		});
		AudioSource source = UIAudioManager.instance.GetComponent<AudioSource>();
		// ignoreListenerPause lets UI sounds keep playing while the audio listener is paused.
		Assert.True(source.ignoreListenerPause);
		// Each clip is named after its UISound value, so the last played name identifies the
		// sound. The total of 9 plays expects exactly one play per enum value.
		foreach (UIAudioManager.UISound sound in Enum.GetValues(typeof(UIAudioManager.UISound)))
		{
			UIAudioManager.PlayUIAudio(sound);
			Assert.Equal(sound.ToString(), source.LastPlayed.name);
		}
		Assert.Equal(9, source.PlayCount);
	}

	[Fact]
	public void StingsPlayFromTheirTypesListAtRandomisedGaps()
	{
		AudioStingsLogic stings = null;
		EngineHost.BuildScene("Level", () =>
		{
			stings = Make<AudioStingsLogic>();
			stings.gameObject.AddComponent<AudioSource>().playOnAwake = false;
			stings.InbetweenTime = 2f; // gaps of 2 to 2.4 s
			stings.CalmStings = new[] { new AudioClip("Calm") };
			stings.ActionStings = new[] { new AudioClip("Action") };
		});
		AudioSource source = stings.GetComponent<AudioSource>();
		// With StingType still at its initial value, the first frame plays a Calm sting at once.
		EngineHost.RunFrame();
		Assert.Equal(("Calm", 1), (source.LastPlayed.name, source.PlayCount));
		// 1.9 s is below the 2 s minimum gap, so no second sting has played yet.
		EngineHost.RunSeconds(1.9f);
		Assert.Equal(1, source.PlayCount);
		stings.StingType = AudioStingsLogic.Type.Action;
		// The total is now 2.5 s, past the 2.4 s maximum gap, so the second sting must have
		// played. It comes from the Action list chosen at 1.9 s.
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(("Action", 2), (source.LastPlayed.name, source.PlayCount));
	}

	[Fact]
	public void CarAudioPlaysItsClipsScalesItsLoopAndStopsItWhilePaused()
	{
		CarAudio car = null;
		Boot(() =>
		{
			// The car is parented under GameMaster so it sits in the first scene next to the
			// object that pauses the game.
			car = Make<CarAudio>("Car", GameObject.Find("GameMaster").transform);
			car.gameObject.AddComponent<AudioSource>().playOnAwake = false;
			car.Accelerating = new AudioClip("Accelerating", 1f);
			car.Breaking = new AudioClip("Breaking", 1f);
			car.Loop = Make<AudioSource>("Engine", car.transform);
			car.Loop.clip = new AudioClip("Engine", 1f);
			car.Loop.loop = true;
			car.ScaleFlares = true;
			car.Flares = new[] { new GameObject("Flare").transform };
		});
		AudioSource sfx = car.GetComponent<AudioSource>();
		car.SetAccelerating();
		// Calling SetAccelerating twice plays its clip once: repeating the current state does not
		// replay it.
		car.SetAccelerating();
		Assert.Equal(("Accelerating", 1), (sfx.LastPlayed.name, sfx.PlayCount));
		car.SetBreaking();
		Assert.Equal(("Breaking", 2), (sfx.LastPlayed.name, sfx.PlayCount));

		// At velocity 5 the test expects pitch 1.3, volume 0.7 and flare scale 0.5. Velocity -5
		// gives scale 0 and 50 gives scale 1, so the flare scale stays within 0 to 1 at both ends.
		car.SetVelocity(5f);
		Assert.Equal(1.3f, car.Loop.pitch, 4);
		Assert.Equal(0.7f, car.Loop.volume, 4);
		Assert.Equal(0.5f, car.Flares[0].localScale.x, 4);
		car.SetVelocity(-5f);
		Assert.Equal(0f, car.Flares[0].localScale.y);
		car.SetVelocity(50f);
		Assert.Equal(1f, car.Flares[0].localScale.z);

		// Pausing stops the engine loop within one frame, and unpausing restarts it within two.
		// PlayCount 2 counts the first start plus the restart.
		GameMaster.instance.PauseGame(true);
		EngineHost.RunFrame();
		Assert.False(car.Loop.isPlaying);
		GameMaster.instance.PauseGame(false);
		EngineHost.RunFrames(2);
		Assert.True(car.Loop.isPlaying);
		Assert.Equal(2, car.Loop.PlayCount);
	}

	// ---- 15 Mission flow ----

	static DialogDefinitions.DialogDef Dialog(string text, string tag = "", CommonDefs.SubGameType type = CommonDefs.SubGameType.None, CommonDefs.SubGameCategory category = CommonDefs.SubGameCategory.Any)
	{
		// Every dialog has two lines: the given text, then a fixed "Smeg." spoken with
		// CharacterVariation 1. So Lines returns text + " Smeg." and checks that second portrait
		// too.
		return new DialogDefinitions.DialogDef
		{
			Tag = tag, SubGameType = type, SubGameCategory = category,
			TextSequence = new[] { new DialogDefinitions.DialogText { Text = text, Character = CommonDefs.CharacterName.Lister }, new DialogDefinitions.DialogText { Text = "Smeg.", Character = CommonDefs.CharacterName.Kryten, CharacterVariation = 1 } },
		};
	}

	/// <summary>
	/// Returned for CharacterVariation 1 because it is the second entry in its character's
	/// ImageSources.
	/// </summary>
	static readonly Sprite KrytenWorried = new Sprite();

	static MissionManager MakeMission()
	{
		var go = new GameObject("Missions");
		go.transform.SetParent(GameObject.Find("GameMaster").transform);
		var missions = go.AddComponent<MissionDefinitions>();
		missions.MissionDefs = new[] { new MissionDefinitions.MissionDefinition { MissionTag = "Rescue", SubgameSequence = new[] {
			new MissionDefinitions.SubgameDefinition { Type = CommonDefs.SubGameType.Travelling, Category = CommonDefs.SubGameCategory.TravelOut },
			new MissionDefinitions.SubgameDefinition { Type = CommonDefs.SubGameType.Exploring, Category = CommonDefs.SubGameCategory.ExploreShip } } } };
		var dialogs = go.AddComponent<DialogDefinitions>();
		// A non-matching "Other" dialog comes first, so the lookup has to go by the mission's tag
		// and not by position.
		dialogs.MissionStartDialogs = new[] { Dialog("Other", "Other"), Dialog("Off we go.", "Rescue") };
		dialogs.MissionResultDialogs = new[] { Dialog("Rescued.", "Rescue") };
		// Start dialogs are picked by subgame type and category; the result dialogs here give only
		// a type and keep category Any.
		dialogs.SubgameStartDialogs = new[] { Dialog("Fly out.", type: CommonDefs.SubGameType.Travelling), Dialog("Board it.", type: CommonDefs.SubGameType.Exploring, category: CommonDefs.SubGameCategory.ExploreShip) };
		dialogs.SubgameResultDialogs = new[] { Dialog("Flown.", type: CommonDefs.SubGameType.Travelling), Dialog("Boarded.", type: CommonDefs.SubGameType.Exploring) };
		dialogs.Characters = new[]
		{
			new DialogDefinitions.CharacterImages { Character = CommonDefs.CharacterName.Lister, ImageSources = new[] { new Sprite() } },
			new DialogDefinitions.CharacterImages { Character = CommonDefs.CharacterName.Kryten, ImageSources = new[] { new Sprite(), KrytenWorried } },
		};
		var manager = go.AddComponent<MissionManager>();
		manager.Missions = missions;
		manager.Dialogs = dialogs;
		manager.Games = FirstScene.Games();
		// The Exploring game uses category Any and so serves the ExploreShip subgame, while the
		// Travelling game matches TravelOut exactly.
		manager.Games.Games = new[]
		{
			new GameDefinitions.GameDefinition { SubGameType = CommonDefs.SubGameType.Travelling, SubGameCategory = CommonDefs.SubGameCategory.TravelOut, SceneName = "SlipStream" },
			new GameDefinitions.GameDefinition { SubGameType = CommonDefs.SubGameType.Exploring, SubGameCategory = CommonDefs.SubGameCategory.Any, SceneName = "ExploreShip" },
		};
		return manager;
	}

	// Reads the current dialogue to its end, as a cutscene would; each line must find its portrait.
	static string Lines(MissionManager missions)
	{
		var lines = new List<string>();
		bool completed = false;
		// ProgressDialog sets completed only on the final line. The loop fails if a line follows
		// completion or if the dialog ends without it.
		while (missions.HasValidDialog())
		{
			Assert.False(completed);
			DialogDefinitions.DialogText line = missions.ProgressDialog(out completed);
			Assert.NotNull(missions.GetCharacterSprite(line.Character, line.CharacterVariation));
			lines.Add(line.Text);
		}
		Assert.True(completed);
		return string.Join(" ", lines);
	}

	[Fact]
	public void MissionRunsItsDialoguesAndSubgamesThenRestartsTheGame()
	{
		MissionManager missions = null;
		Boot(() => missions = MakeMission());
		// With the mission in place, start-up reaches StartupLogos while showing the mission start
		// cutscene.
		Until(() => ActiveScene() == "StartupLogos");
		Assert.Equal(CommonDefs.CutsceneType.MissionStart, missions.CurrentCutsceneType);
		Assert.Equal("Off we go. Smeg.", Lines(missions));
		Assert.Same(KrytenWorried, missions.GetCharacterSprite(CommonDefs.CharacterName.Kryten, 1));

		// Each subgame runs its start cutscene, its scene and its result cutscene, moved on by
		// three ProgressMission calls. Each tuple gives the index, start line, scene name and
		// result line.
		foreach (var (subgame, start, scene, result) in new[] { (0, "Fly out.", "SlipStream", "Flown."), (1, "Board it.", "ExploreShip", "Boarded.") })
		{
			Assert.True(missions.ProgressMission());
			Assert.Equal((CommonDefs.CutsceneType.SubgameStart, subgame), (missions.CurrentCutsceneType, missions.CurrentSubGameIndex));
			Assert.Equal(start + " Smeg.", Lines(missions));
			Assert.True(missions.ProgressMission());
			Until(() => ActiveScene() == scene);
			Assert.True(missions.ProgressMission());
			Assert.Equal(CommonDefs.CutsceneType.SubgameResult, missions.CurrentCutsceneType);
			Assert.Equal(result + " Smeg.", Lines(missions));
		}
		Assert.True(missions.ProgressMission());
		Assert.Equal(CommonDefs.CutsceneType.MissionResult, missions.CurrentCutsceneType);
		Assert.Equal("Rescued. Smeg.", Lines(missions));

		// The summary step goes back to the ship screen with the next mission ready.
		Assert.False(missions.ProgressMission());
		Until(() => ActiveScene() == "ShipScreen");
		Assert.Equal((CommonDefs.CutsceneType.MissionStart, 0), (missions.CurrentCutsceneType, missions.CurrentSubGameIndex));
		Assert.Equal("Off we go. Smeg.", Lines(missions));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData(CommonDefs.SubGameType.Hazard, CommonDefs.SubGameCategory.Any, CommonDefs.SubGameCategory.ShipCombat, true)]
	[InlineData(CommonDefs.SubGameType.Hazard, CommonDefs.SubGameCategory.ShipCombat, CommonDefs.SubGameCategory.Any, true)]
	[InlineData(CommonDefs.SubGameType.Hazard, CommonDefs.SubGameCategory.ShipCombat, CommonDefs.SubGameCategory.ShipCombat, true)]
	[InlineData(CommonDefs.SubGameType.Hazard, CommonDefs.SubGameCategory.ShipCombat, CommonDefs.SubGameCategory.FixKryten, false)]
	[InlineData(CommonDefs.SubGameType.Travelling, CommonDefs.SubGameCategory.Any, CommonDefs.SubGameCategory.Any, false)]
	public void SubgameDialoguesMatchOnTypeAndCategoryOrAny(CommonDefs.SubGameType dialogType, CommonDefs.SubGameCategory dialogCategory, CommonDefs.SubGameCategory asked, bool found)
	{
		// The query always asks for type Hazard. The rows show that a dialog matches when either
		// category is Any or both are equal, and that the index is -1 when nothing matches,
		// including a wrong type.
		var dialogs = Make<DialogDefinitions>();
		dialogs.SubgameStartDialogs = new[] { Dialog("Hold on.", type: dialogType, category: dialogCategory) };
		Assert.Equal(found ? 0 : -1, dialogs.GetRandomStartGameDialogIndex(CommonDefs.SubGameType.Hazard, asked));
	}
}
