/*
 * Drives the engine host through the later steps of the story and checks what the managers and
 * screens show: cutscene dialogue, stage scores and their saved copies, the results, failed,
 * message and tutorial overlays, and buying an episode from the store. Each test starts from Boot.
 * Boot builds the first scene with a second episode, character portraits and scenes for the
 * cutscene, the gunner stages and the ship screen, then waits for the startup logos. StartSubgame
 * skips the opening cutscene so a test can begin in the first gunner stage. Tests move time on
 * with RunFrame, RunSeconds or Until.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Where = CommonDefs.Location;
using Who = CommonDefs.CharacterName;

/// <summary>Jobs 8 to 11: cutscene, scores and save, overlay screens, episode purchase.</summary>
public class ProgressTests : EngineTest
{
	/// <summary>
	/// Portraits of 200 by 400 and 300 by 200 pixels. The cutscene test expects each one shown at a
	/// height of 400, so Kryten's becomes 600 by 400.
	/// </summary>
	static readonly Sprite Lister = Sprite.Create(new Texture2D(200, 400), new Rect(0, 0, 200, 400), Vector2.zero);
	static readonly Sprite Kryten = Sprite.Create(new Texture2D(300, 200), new Rect(0, 0, 300, 200), Vector2.zero);

	// The first scene with two episodes (so the store sells one), portraits and the scenes the story
	// loads. Returns once the startup logos have loaded.
	static void Boot(System.Action<List<EpisodeDefs.EpisodeSequence>> more = null)
	{
		EngineHost.BuildScene("Main", () =>
		{
			FirstScene.Build();
			var episodes = Find<EpisodeManager>();
			var story = episodes.Episodes.Episodes[0].Sequences;
			story[1].DialogueSeq = new EpisodeDefs.DialogueSequence(); // as the engine deserialises every sequence
			// The second episode is given this same list object, so anything the more callback
			// inserts into it appears in both episodes.
			episodes.Episodes.Episodes.Add(new EpisodeDefs.EpisodeDefinition { EpisodeName = "Two", Sequences = story });
			episodes.Games.EpisodeGameStartIndex = new[] { 0, 0 };
			episodes.ThemeDefs.SpaceBoxes = new ThemeDefinitions.SpaceBoxDefinition[3]; // one more than the episodes
			// Each place gets its own 1 by 1 texture, so Assert.Same in the tests can tell the
			// backgrounds apart.
			episodes.ThemeDefs.Backgrounds = new[] { Where.Starbug, Where.Exponoids, Where.TaldaRia }.Select(place => new ThemeDefinitions.BackgroundDefinition { Name = place, Texture = new Texture2D(1, 1) }).ToArray();
			episodes.Characters.CharacterImages = new[]
			{
				new CharacterDefinitions.CharacterImage { Character = Who.Lister, ImageSources = new[] { Lister } },
				new CharacterDefinitions.CharacterImage { Character = Who.Kryten, ImageSources = new[] { Kryten } },
			};
			// The cutscene scene is built against these theme definitions, so the backgrounds it
			// picks are the textures set above.
			EngineHost.RegisterScene("BasicCutscene", () => CutsceneScene(episodes.ThemeDefs));
			// Stage scenes are the game name plus the stage number. The plain Gunner scene is the
			// one the tests expect when the game has no stages.
			foreach (string game in new[] { "Gunner", "Gunner1", "Gunner2" })
				EngineHost.RegisterScene(game, () => Make<CommonGameLogic>().HUDCanvas = new GameObject("HUD").transform);
			// The ship screen needs nothing in it, because tests only check that it becomes the
			// active scene.
			EngineHost.RegisterScene("ShipScreen", null);
			// Runs inside the scene build, before the startup logos load, so edits to the story
			// are in place when play begins.
			more?.Invoke(story);
		});
		Until(() => Scene() == "StartupLogos");
	}

	static void CutsceneScene(ThemeDefinitions themes)
	{
		var cut = Make<UICutscene>();
		var face = Make<Image>("Face", cut.transform);
		face.gameObject.AddComponent<RectTransform>();
		face.sprite = Sprite.Create(new Texture2D(100, 400), new Rect(0, 0, 100, 400), Vector2.zero);
		cut.Character = face.gameObject.AddComponent<CutSceneCharacter>();
		cut.TheSpeechBox = FirstScene.Fill(Make<SpeechBox>(null, cut.transform));
		cut.ThemeDefs = themes;
		// A two-second Intro clip, played by a dialogue line of <PlayAnim>Intro. The test that
		// uses it waits 2.5 seconds for it to end.
		FirstScene.Fill(cut).CutsceneAnims.AddClip(new AnimationClip("Intro", 2f), "Intro");
		// Nodes at x = 0 to 3 give each speech box position a distinct value, so a test can tell
		// which node the box moved to.
		for (int i = 0; i < 4; i++)
			cut.SpeechBoxNodes[i].position = new Vector3(i, 0f, 0f);
	}

	static string Scene()
	{
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
	}

	static T Find<T>() where T : Object
	{
		return Object.FindObjectOfType<T>();
	}

	static Texture Background(Where place)
	{
		return EpisodeManager.instance.ThemeDefs.GetBackgroundTexture(place);
	}

	// Plays on from the story's cutscene to the subgame's first stage scene.
	static GameDefinitions.EpisodeGameDefinition StartSubgame()
	{
		// Index 1 is the sequence after the opening cutscene, so ContinueGame goes straight to the
		// subgame's first stage scene.
		EpisodeManager.instance.SequenceIndex = 1;
		EpisodeManager.instance.ContinueGame();
		Until(() => Scene() == "Gunner1");
		return EpisodeManager.instance.GetCurrentSubGame();
	}

	[Fact]
	public void CutsceneShowsEachLineWithPortraitAndContinueMovesTheStoryOn()
	{
		Boot();
		EpisodeManager.instance.ContinueGame();
		Until(() => Scene() == "BasicCutscene");
		// Waiting 1.5 seconds lets the cutscene's start delay pass and the first line appear.
		EngineHost.RunSeconds(1.5f);
		var cut = Find<UICutscene>();
		Assert.Same(Background(Where.Starbug), cut.Background.texture);
		Assert.Equal("Where are we?", cut.TheSpeechBox.TheText.text);
		Assert.Same(Lister, cut.Character.ImageComp.sprite);
		Assert.Equal(new Vector2(200f, 400f), cut.Character.GetComponent<RectTransform>().sizeDelta);

		cut.OnPressedContinue();
		EngineHost.RunSeconds(1f);
		Assert.Equal("Deep space, sir.", cut.TheSpeechBox.TheText.text);
		Assert.Same(Kryten, cut.Character.ImageComp.sprite);
		Assert.Equal(new Vector2(600f, 400f), cut.Character.GetComponent<RectTransform>().sizeDelta);

		// Continuing past the last line ends the cutscene, and the story loads the subgame with
		// SequenceIndex left at 1.
		cut.OnPressedContinue();
		Until(() => Scene() == "Gunner1");
		Assert.Equal(1, EpisodeManager.instance.SequenceIndex);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void CutsceneSwapsBackgroundsForSpecialSpeakersPlaysAnimationsAndSkips()
	{
		// Puts a three-line cutscene in front of the story: an Exponoid speaks over the TaldaRia
		// background, then Lister, then a line that plays the Intro clip.
		Boot(story =>
		{
			var seq = new EpisodeDefs.EpisodeSequence { DialogueSeq = new EpisodeDefs.DialogueSequence { Background = Where.TaldaRia } };
			foreach (var (who, text) in new[] { (Who.Exponoid, "We come."), (Who.Lister, "Smeg."), (Who.Lister, "<PlayAnim>Intro") })
				seq.DialogueSeq.TextSequence.Add(new EpisodeDefs.DialogueText { Character = who, Text = text });
			story.Insert(0, seq);
		});
		EpisodeManager.instance.ContinueGame();
		Until(() => Scene() == "BasicCutscene");
		EngineHost.RunFrame();
		var cut = Find<UICutscene>();
		// While an Exponoid speaks, the Exponoids texture replaces the sequence's TaldaRia
		// background, the portrait is hidden and the speech box sits on node 1.
		Assert.Same(Background(Where.Exponoids), cut.Background.texture);
		Assert.False(cut.Character.gameObject.activeSelf);
		Assert.Equal(cut.SpeechBoxNodes[1].position, cut.TheSpeechBox.transform.position);
		cut.OnPressedContinue(); // refused during the start delay
		Assert.Equal(1, EpisodeManager.instance.DialogIndex);

		EngineHost.RunSeconds(1.5f);
		cut.OnPressedContinue();
		// Once Lister speaks, the sequence's own TaldaRia background and the portrait come back.
		Assert.Same(Background(Where.TaldaRia), cut.Background.texture);
		Assert.True(cut.Character.gameObject.activeSelf);

		EngineHost.RunSeconds(1f);
		cut.OnPressedContinue();
		// The <PlayAnim> line plays the clip and hides the speech box instead of showing text.
		Assert.True(cut.CutsceneAnims.isPlaying);
		Assert.False(cut.TheSpeechBox.gameObject.activeSelf);
		cut.OnPressedContinue(); // refused while the animation plays
		// SequenceIndex still at 0 shows the story has not moved past the inserted cutscene.
		Assert.Equal(0, EpisodeManager.instance.SequenceIndex);

		// The next cutscene goes on in the same scene with its own background.
		EngineHost.RunSeconds(2.5f);
		cut.OnPressedContinue();
		EngineHost.RunSeconds(1f);
		Assert.Equal("Where are we?", cut.TheSpeechBox.TheText.text);
		Assert.Same(Background(Where.Starbug), cut.Background.texture);

		// Skip leaves the second cutscene at once. With one sequence inserted in front, the
		// subgame is now the third sequence, index 2.
		cut.OnSkip();
		Until(() => Scene() == "Gunner1");
		Assert.Equal(2, EpisodeManager.instance.SequenceIndex);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ScoresCountAndSaveAndANewScoreManagerReadsThemBack()
	{
		Boot();
		ScoreManager scores = ScoreManager.instance;
		var first = StartSubgame();
		ScoreHUD hud = FirstScene.Fill(Make<ScoreHUD>());
		EngineHost.RunFrame();
		// Stage 0 of 2, with performance 0.8 and 30 energy. Nothing reaches the totals yet.
		scores.SetGameScores(first, 0, 0.8f, 30);
		Assert.Equal(0, scores.TotalEnergy); // totals wait for the last stage
		scores.SetGameScores(first, 1, 0.6f, 40);
		scores.CollectItem(3);
		// Expected figures: energy is 30 + 40 = 70, which passes the threshold of 50 and reaches
		// ship level 1. Its 10% bonus turns the performance of 3500 into 3850. With no earlier
		// best, the previous best is 0.
		var all = scores.AllStagesScore();
		Assert.Equal((3500, 3850, 70, 3850, 0), (all.PerformanceScore, all.CurrentScore, all.EnergyCollected, all.BestScore, all.PreviousBestScore));
		Assert.Equal((70, 1, 3850f), (scores.TotalEnergy, scores.ShipLevel, scores.TotalScore));
		scores.AddPoints(100); // as the server's reply adds and saves
		scores.AddEnergy(10);
		// Energy is now 80 and the total is 3950. The HUD shows ship level 2, one above ShipLevel.
		// It fills 0.6 of its bar, since 80 is 30 of the 50 between the thresholds 50 and 100.
		scores.SaveGameData();
		Assert.Equal(("3950", "80", "2", 0.6f), (hud.MainScoreText.text, hud.EnergyScoreText.text, hud.ShipLevelText.text, hud.EnergyFill.fillAmount));

		// Prefs are saved before the reset and reloaded after it, so the second Boot starts from
		// the saved data.
		PlayerPrefs.Save();
		EngineHost.Reset();
		PlayerPrefs.Reload();
		Boot();
		scores = ScoreManager.instance;
		EpisodeManager.instance.ContinueGame(); // the saved story goes on at the subgame
		Until(() => Scene() == "Gunner1");
		all = scores.AllStagesScore();
		Assert.Equal((3500, 70, 3850), (all.PerformanceScore, all.EnergyCollected, all.BestScore));
		Assert.Equal((1, 2, 2), (scores.ShipLevel, scores.NumPlays, scores.NumGames));
		Assert.True(scores.HasCollectedItem(3) && !scores.HasCollectedItem(2));
		hud = FirstScene.Fill(Make<ScoreHUD>());
		EngineHost.RunFrame();
		Assert.Equal(("3950", "80", "2"), (hud.MainScoreText.text, hud.EnergyScoreText.text, hud.ShipLevelText.text));

		// A worse replay keeps the best score and adds its energy again.
		var game = EpisodeManager.instance.GetCurrentSubGame();
		// Two performances of 0.2 give 1000, or 1100 with the 10% bonus. The best stays 3850 and
		// only the energy is added (80 + 10 = 90), so the total score stays 3950.
		scores.SetGameScores(game, 0, 0.2f, 5);
		scores.SetGameScores(game, 1, 0.2f, 5);
		all = scores.AllStagesScore();
		Assert.Equal((1000, 1100, 3850, 3850), (all.PerformanceScore, all.CurrentScore, all.BestScore, all.PreviousBestScore));
		Assert.Equal((90, 3950f, 1000), (scores.TotalEnergy, scores.TotalScore, scores.GetGameScore(0, 0)));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ShipLevelThresholdsRiseByHalfRoundedUpToHundreds()
	{
		Boot();
		var levels = new List<int>();
		foreach (int energy in new[] { 49, 1, 49, 1, 99, 1, 99, 1 }) // 49, 50, 99, 100, 199, 200, 299, 300 in all
		{
			ScoreManager.instance.AddEnergy(energy);
			levels.Add(ScoreManager.instance.ShipLevel);
		}
		// Levels rise at energy totals of 50, 100, 200 and 300. Each level adds 0.1 to the bonus,
		// so level 4 gives 0.4.
		Assert.Equal(new[] { 0, 1, 1, 2, 2, 3, 3, 4 }, levels);
		Assert.Equal(0.4f, ScoreManager.instance.GetShipLevelBonus(), 4);
	}

	[Fact]
	public void ResultsCountUpShowTheUpgradeWhenTheLevelRisesAndExitGoesOn()
	{
		Boot();
		var game = StartSubgame();
		EngineHost.RunFrame();
		Assert.Equal(("SCOUT", "Stage 1 of 2"), (Find<IntroTextLogic>().TitleText.text, Find<IntroTextLogic>().StageText.text));
		ScoreManager.instance.SetGameScores(game, 0, 0.8f, 30);
		GameMaster.instance.ShowResultsScreen(); // not the last stage: straight on to the next
		Until(() => Scene() == "Gunner2");
		ScoreManager.instance.SetGameScores(game, 1, 0.6f, 40);
		GameMaster.instance.ShowResultsScreen();
		// The results of the last stage pause the game.
		Assert.True(GameMaster.instance.IsPaused());
		EngineHost.RunFrame();
		var results = Find<ResultsScreenLogic>();
		// Every counter starts at 0 and counts up. The Smeg points take about 4 seconds, and the
		// energy finishes about 0.6 seconds later.
		Assert.Equal(("3500", "+10%", "3850", "0", "0"), (results.Performance.text, results.ShipLevelBonus.text, results.TotalScore.text, results.TotalSmegPoints.text, results.TotalEnergy.text));
		EngineHost.RunSeconds(4f);
		Assert.Equal(("3850", "+3850"), (results.TotalSmegPoints.text, results.SmegPoints.text));
		Assert.Null(Find<UpgradeScreenLogic>());
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(("70", "+70"), (results.TotalEnergy.text, results.EnergyCollected.text));
		// The upgrade screen opens only after the energy count, because the 70 energy moved the
		// ship from level 0 to level 1. It shows level 2 and the 10% bonus.
		var upgrade = Find<UpgradeScreenLogic>();
		Assert.Equal(("2", "10%"), (upgrade.ShipsLevel.text, upgrade.ScorePercentage.text));
		upgrade.OnPressedExit();
		results.OnPressedExit();
		results.OnPressedExit(); // a second tap does nothing
		EngineHost.RunFrame();
		Assert.True(Find<UpgradeScreenLogic>() == null && Find<ResultsScreenLogic>() == null && !GameMaster.instance.IsPaused());
		Until(() => Scene() == "BasicCutscene"); // the episode is over: the next one begins
		// Finishing the first episode's subgame starts episode index 1 at its first sequence.
		Assert.Equal((1, 0), (EpisodeManager.instance.EpisodeIndex, EpisodeManager.instance.SequenceIndex));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ResultsOfAReplayBelowTheBestShowTheRealTotalAndAddNothing()
	{
		Boot();
		var game = StartSubgame();
		// Only stage 1 is scored: first a perfect run, then a half run. At ship level 0 there is
		// no bonus, so these score 2500 and 1250. The results show 1250 but keep 2500 as the best
		// and in the Smeg total, and they hide the gained points.
		ScoreManager.instance.SetGameScores(game, 1, 1f, 0);
		ScoreManager.instance.SetGameScores(game, 1, 0.5f, 0);
		// Puts the episode on stage 1, the last of its two stages.
		EpisodeManager.instance.StageIndex = 1;
		GameMaster.instance.ShowResultsScreen();
		EngineHost.RunSeconds(4f);
		var results = Find<ResultsScreenLogic>();
		Assert.Equal(("1250", "2500", "2500", false), (results.TotalScore.text, results.BestScore.text, results.TotalSmegPoints.text, results.SmegPoints.gameObject.activeSelf));
	}

	[Fact]
	public void FailedTriesTheSameGameAgainOrExitsToTheShip()
	{
		Boot();
		StartSubgame();
		GameMaster.instance.ShowFailedScreen();
		EngineHost.RunFrame();
		Find<FailedScreenLogic>().OnTryAgain();
		Assert.False(GameMaster.instance.IsPaused());
		// Try again loads Gunner1 a second time rather than moving on to the next stage.
		Until(() => EngineHost.ScenesLoaded.FindAll(s => s == "Gunner1").Count == 2);
		GameMaster.instance.ShowFailedScreen();
		EngineHost.RunFrame();
		Find<FailedScreenLogic>().OnExit();
		Until(() => Scene() == "ShipScreen");
		Assert.True(Find<FailedScreenLogic>() == null && !GameMaster.instance.IsPaused());
	}

	[Theory]
	[InlineData(MessageScreenLogic.Type.Normal, "")]
	[InlineData(MessageScreenLogic.Type.AppUpdate, "rate")]
	[InlineData(MessageScreenLogic.Type.ExitGame, "quit")]
	[InlineData(MessageScreenLogic.Type.MainMenu, "ShipScreen")]
	[InlineData(MessageScreenLogic.Type.FailedPurchase, "")]
	public void MessageOkDoesWhatItsTypeSaysAndCancelOnlyCloses(MessageScreenLogic.Type type, string ok)
	{
		Boot();
		bool update = type == MessageScreenLogic.Type.AppUpdate;
		// Cancel runs before OK because the opened URLs, the quit request and the active scene
		// carry over into the second pass. An update's cancel already rates the game, so its OK
		// pass reads rate as well.
		foreach (bool pressOk in new[] { false, true })
		{
			GameMaster.instance.ShowMessageScreen("HELLO", type);
			EngineHost.RunFrame();
			var message = Find<MessageScreenLogic>();
			Assert.Equal(update ? "GREAT NEWS! THERE'S A NEW UPDATE AVAILABLE TO DOWNLOAD." : "HELLO", message.Message.text);
			if (pressOk)
				message.OnPressedOK();
			else
				message.OnPressedCancel(); // only an update's cancel rates the game too
			EngineHost.RunSeconds(4f);
			Assert.Null(Find<MessageScreenLogic>());
			// Builds one string from the three possible effects, so each data row can name what OK
			// should have done.
			string done = (Application.OpenedURLs.Count > 0 ? "rate" : "") + (Application.QuitRequested ? "quit" : "") + (Scene() == "ShipScreen" ? Scene() : "");
			Assert.Equal(pressOk || update ? ok : "", done);
		}
	}

	[Fact]
	public void TutorialBoxShowsItsTextUntilItsTimeIsUp()
	{
		Boot();
		GameMaster.instance.ShowTutorialBox("TAP TO FIRE", 2f);
		EngineHost.RunFrame();
		Assert.Equal("TAP TO FIRE", Find<TutorialBox>().TutorialText.text);
		// The box is gone once the two seconds it was given have passed.
		EngineHost.RunSeconds(2f);
		Assert.Null(Find<TutorialBox>());
	}

	[Fact]
	public void ToBeContinuedMovesTheStoryOnAndAGameWithoutStagesHidesTheStageText()
	{
		Boot(story =>
		{
			// An animated sequence placed first, naming the ToBeContinued scene registered on the
			// next line.
			story.Insert(0, new EpisodeDefs.EpisodeSequence { Type = EpisodeDefs.SequenceType.AnimatedSequence, AnimatedSequenceSceneName = "ToBeContinued" });
			EngineHost.RegisterScene("ToBeContinued", () => Make<ToBeContinuedLogic>());
		});
		EpisodeManager.instance.ContinueGame();
		Until(() => Scene() == "ToBeContinued");
		Find<ToBeContinuedLogic>().OnPressedScreen();
		Until(() => Scene() == "BasicCutscene");
		// With no stages, the story loads the plain Gunner scene and the intro hides its stage
		// line.
		EpisodeManager.instance.Games.EpisodeGames[0].NumStages = 0;
		EpisodeManager.instance.ProgressMission();
		Until(() => Scene() == "Gunner");
		EngineHost.RunFrame();
		Assert.Equal("SCOUT", Find<IntroTextLogic>().TitleText.text);
		Assert.False(Find<IntroTextLogic>().StageText.gameObject.activeSelf);
	}

	[Fact]
	public void BuyingAnEpisodeFailsUnpaidAndUnlocksItOnceTheStorePays()
	{
		Boot();
		GameMaster.instance.ToggleTabScreen();
		EngineHost.RunFrame();
		TabScreen tab = Find<TabScreen>();
		// Episode index 1 is the second episode and is locked, so the unlock button shows.
		tab.OnSelectEpisode(1);
		Assert.True(tab.UnlockEpisode.activeSelf);
		tab.OnUnlockEpisode();
		EngineHost.RunFrame();
		Assert.StartsWith("PURCHASE FAILED", Find<MessageScreenLogic>().Message.text);
		Find<MessageScreenLogic>().OnPressedOK();
		EngineHost.RunFrame();
		Assert.False(EpisodeManager.instance.IsEpisodeUnlocked(1));

		// StandInStore pays the next purchase only when this flag is set, so the attempt above
		// went unpaid.
		StandInStore.PayNextPurchase = true;
		tab.OnUnlockEpisode();
		EngineHost.RunFrame();
		Assert.True(EpisodeManager.instance.IsEpisodeUnlocked(1));
		Assert.False(tab.UnlockEpisode.activeSelf);
		Assert.StartsWith("EPISODE 2 UNLOCKED.", Find<MessageScreenLogic>().Message.text);
		Find<MessageScreenLogic>().OnPressedOK(); // play it now
		Until(() => Scene() == "BasicCutscene");
		Assert.Equal(1, EpisodeManager.instance.EpisodeIndex);
		Assert.False(GameMaster.instance.IsPaused());
		Assert.Empty(EngineHost.Exceptions);

		// The unlock is still in place after a full reset and a new Boot.
		EngineHost.Reset();
		Boot();
		Assert.True(EpisodeManager.instance.IsEpisodeUnlocked(1));
	}

	[Fact]
	public void UnknownProductsAndRestoringUnlockNothing()
	{
		Boot();
		StandInStore.PayNextPurchase = true;
		Purchaser.instance.BuyUnlockEpisode(0); // the first episode is free: no product
		Purchaser.instance.BuyUnlockEpisode(2); // no such episode
		Purchaser.instance.RestorePurchases(); // not on this platform
		// The first restore ran on the default Android platform and was refused. Set as an iPhone
		// player, the restore goes on.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Purchaser.instance.RestorePurchases();
		EngineHost.RunFrame();
		// Both bad episode indexes, 0 and 2, fail at the product lookup.
		Assert.Equal(2, Debug.Lines.FindAll(l => l.StartsWith("BuyProductID: FAIL")).Count);
		Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", Debug.Lines);
		Assert.Contains(Debug.Lines, l => l.StartsWith("RestorePurchases continuing: True"));
		Assert.True(!EpisodeManager.instance.IsEpisodeUnlocked(1) && Find<MessageScreenLogic>() == null);
	}
}
