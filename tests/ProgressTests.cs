using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 8 to 11: cutscene, scores and save, overlay screens, episode purchase.</summary>
public class ProgressTests : EngineTest
{
	static readonly Sprite ListerFace = Sprite.Create(new Texture2D(200, 400), new Rect(0, 0, 200, 400), Vector2.zero);
	static readonly Sprite KrytenFace = Sprite.Create(new Texture2D(300, 200), new Rect(0, 0, 300, 200), Vector2.zero);

	// The first scene with two episodes (so the store sells one) and portraits for the cutscene's speakers; the
	// cutscene and the subgame are registered. Returns once the startup logos have loaded.
	static void Boot(System.Action more = null)
	{
		EngineHost.BuildScene("Main", () =>
		{
			FirstScene.Build();
			var episodes = Object.FindObjectOfType<EpisodeManager>();
			EpisodeDefs.EpisodeDefinition one = episodes.Episodes.Episodes[0];
			one.Sequences[1].DialogueSeq = new EpisodeDefs.DialogueSequence(); // as the engine deserialises every sequence
			episodes.Episodes.Episodes.Add(new EpisodeDefs.EpisodeDefinition { EpisodeName = "EPISODE TWO", Sequences = one.Sequences });
			episodes.Games.EpisodeGameStartIndex = new[] { 0, 0 };
			episodes.Characters.CharacterImages = new[]
			{
				new CharacterDefinitions.CharacterImage { Character = CommonDefs.CharacterName.Lister, ImageSources = new[] { ListerFace } },
				new CharacterDefinitions.CharacterImage { Character = CommonDefs.CharacterName.Kryten, ImageSources = new[] { KrytenFace } },
				new CharacterDefinitions.CharacterImage { Character = CommonDefs.CharacterName.Jim, ImageSources = new[] { KrytenFace } },
			};
			EngineHost.RegisterScene("BasicCutscene", () => CutsceneScene(episodes.ThemeDefs));
			EngineHost.RegisterScene("Gunner1", null);
			more?.Invoke();
		});
		Until(() => Scene() == "StartupLogos");
	}

	static void CutsceneScene(ThemeDefinitions themes)
	{
		var cut = Make<UICutscene>("Cutscene");
		var face = Make<Image>("Character", cut.transform);
		face.gameObject.AddComponent<RectTransform>();
		face.sprite = Sprite.Create(new Texture2D(100, 400), new Rect(0, 0, 100, 400), Vector2.zero);
		cut.Character = face.gameObject.AddComponent<CutSceneCharacter>();
		cut.TheSpeechBox = Make<SpeechBox>("SpeechBox", cut.transform);
		cut.TheSpeechBox.TheText = Make<Text>("Text", cut.TheSpeechBox.transform);
		cut.TheSpeechBox.TextTyping = Make<AudioSource>("Typing", cut.TheSpeechBox.transform);
		cut.TheSpeechBox.TextSkipped = Make<AudioSource>("Skipped", cut.TheSpeechBox.transform);
		cut.Background = Make<RawImage>("Background", cut.transform);
		cut.ThemeDefs = themes;
		cut.SpeechBoxNodes = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			cut.SpeechBoxNodes[i] = new GameObject("Node" + i).transform;
			cut.SpeechBoxNodes[i].position = new Vector3(i * 100f, 0f, 0f);
		}
		cut.CutsceneAnims = cut.gameObject.AddComponent<Animation>();
		cut.CutsceneAnims.AddClip(new AnimationClip("Intro", 2f), "Intro");
		cut.HideWhenSpeechBoxIsVisible = new GameObject[0];
	}

	static string Scene()
	{
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
	}

	static void Until(System.Func<bool> done, float seconds = 10f)
	{
		for (float t = 0f; t < seconds && !done(); t += 1f / 30f)
			EngineHost.RunFrame(1f / 30f);
		Assert.True(done());
	}

	[Fact]
	public void CutsceneShowsEachLineWithPortraitAndContinueMovesTheStoryOn()
	{
		Boot();
		EpisodeManager.instance.ContinueGame();
		Until(() => Scene() == "BasicCutscene");
		EngineHost.RunSeconds(1.5f);
		var cut = Object.FindObjectOfType<UICutscene>();
		Assert.Same(EpisodeManager.instance.ThemeDefs.Backgrounds[0].Texture, cut.Background.texture);
		Assert.Equal("Where are we?", cut.TheSpeechBox.TheText.text);
		Assert.Same(ListerFace, cut.Character.ImageComp.sprite);
		Assert.Equal(new Vector2(200f, 400f), cut.Character.GetComponent<RectTransform>().sizeDelta);

		cut.OnPressedContinue();
		EngineHost.RunSeconds(1f);
		Assert.Equal("Deep space, sir.", cut.TheSpeechBox.TheText.text);
		Assert.Same(KrytenFace, cut.Character.ImageComp.sprite);
		Assert.Equal(new Vector2(600f, 400f), cut.Character.GetComponent<RectTransform>().sizeDelta);

		cut.OnPressedContinue();
		Until(() => Scene() == "Gunner1");
		Assert.Equal(1, EpisodeManager.instance.SequenceIndex);
		Assert.Empty(EngineHost.Exceptions);
	}

	static EpisodeDefs.EpisodeSequence Cutscene(CommonDefs.Location where, params (CommonDefs.CharacterName who, string text)[] lines)
	{
		var seq = new EpisodeDefs.EpisodeSequence { Type = EpisodeDefs.SequenceType.Cutscene, DialogueSeq = new EpisodeDefs.DialogueSequence { Background = where } };
		foreach (var line in lines)
			seq.DialogueSeq.TextSequence.Add(new EpisodeDefs.DialogueText { Character = line.who, Text = line.text });
		return seq;
	}

	[Fact]
	public void CutsceneSwapsBackgroundsForSpecialSpeakersPlaysAnimationsAndSkips()
	{
		var bg = new Dictionary<CommonDefs.Location, Texture>();
		Boot(() =>
		{
			var themes = Object.FindObjectOfType<EpisodeManager>().ThemeDefs;
			var list = new List<ThemeDefinitions.BackgroundDefinition>();
			foreach (var place in new[] { CommonDefs.Location.Starbug, CommonDefs.Location.Exponoids, CommonDefs.Location.TaldaRia })
				list.Add(new ThemeDefinitions.BackgroundDefinition { Name = place, Texture = bg[place] = new Texture2D(1, 1) });
			themes.Backgrounds = list.ToArray();
			Object.FindObjectOfType<EpisodeManager>().Episodes.Episodes[0].Sequences.Insert(0, Cutscene(CommonDefs.Location.TaldaRia,
				(CommonDefs.CharacterName.Exponoid, "We come."), (CommonDefs.CharacterName.Lister, "Smeg."),
				(CommonDefs.CharacterName.Lister, "<PlayAnim>Intro"), (CommonDefs.CharacterName.Jim, "Hi.")));
		});
		EpisodeManager.instance.ContinueGame();
		Until(() => Scene() == "BasicCutscene");
		EngineHost.RunFrame();
		var cut = Object.FindObjectOfType<UICutscene>();
		Assert.Same(bg[CommonDefs.Location.Exponoids], cut.Background.texture);
		Assert.False(cut.Character.gameObject.activeSelf);
		Assert.Equal(cut.SpeechBoxNodes[1].position, cut.TheSpeechBox.transform.position);
		cut.OnPressedContinue(); // refused during the start delay
		Assert.Equal(1, EpisodeManager.instance.DialogIndex);

		EngineHost.RunSeconds(1.5f);

		cut.OnPressedContinue();
		Assert.Same(bg[CommonDefs.Location.TaldaRia], cut.Background.texture);
		Assert.True(cut.Character.gameObject.activeSelf);
		Assert.Equal(cut.SpeechBoxNodes[0].position, cut.TheSpeechBox.transform.position);

		EngineHost.RunSeconds(1f);
		cut.OnPressedContinue();
		Assert.True(cut.CutsceneAnims.isPlaying);
		Assert.False(cut.TheSpeechBox.gameObject.activeSelf);
		cut.OnPressedContinue(); // refused while the animation plays
		Assert.Equal(3, EpisodeManager.instance.DialogIndex);

		EngineHost.RunSeconds(2.5f);
		cut.OnPressedContinue();
		Assert.Equal(cut.SpeechBoxNodes[2].position, cut.TheSpeechBox.transform.position);
		Assert.Equal(cut.SpeechBoxNodes[3].position, cut.Character.transform.position);

		// The next cutscene goes on in the same scene with its own background.
		EngineHost.RunSeconds(1f);
		cut.OnPressedContinue();
		EngineHost.RunSeconds(1f);
		Assert.Equal("Where are we?", cut.TheSpeechBox.TheText.text);
		Assert.Same(bg[CommonDefs.Location.Starbug], cut.Background.texture);

		cut.OnSkip();
		Until(() => Scene() == "Gunner1");
		Assert.Equal(2, EpisodeManager.instance.SequenceIndex);
		Assert.Empty(EngineHost.Exceptions);
	}

	static ScoreHUD Hud()
	{
		var hud = Make<ScoreHUD>();
		hud.MainScoreText = Make<Text>("Score", hud.transform);
		hud.EnergyScoreText = Make<Text>("Energy", hud.transform);
		hud.ShipLevelText = Make<Text>("Level", hud.transform);
		hud.ProfilePic = Make<Image>("Pic", hud.transform);
		hud.EnergyFill = Make<Image>("Fill", hud.transform);
		EngineHost.RunFrame();
		return hud;
	}

	[Fact]
	public void ScoresCountAndSaveAndANewScoreManagerReadsThemBack()
	{
		Boot();
		ScoreManager scores = ScoreManager.instance;
		EpisodeManager.instance.SequenceIndex = 1;
		EpisodeManager.instance.ContinueGame();
		GameDefinitions.EpisodeGameDefinition game = EpisodeManager.instance.GetCurrentSubGame();
		Until(() => Scene() == "Gunner1");
		ScoreHUD hud = Hud();
		scores.SetGameScores(game, 0, 0.8f, 30);
		Assert.Equal(0, scores.TotalEnergy); // totals wait for the last stage
		scores.AddPoints(100);
		scores.SetGameScores(game, 1, 0.6f, 40);
		scores.CollectItem(3);
		ScoreManager.GameStageScore all = scores.AllStagesScore();
		Assert.Equal((3500, 3850, 70, 3850, 0), (all.PerformanceScore, all.CurrentScore, all.EnergyCollected, all.BestScore, all.PreviousBestScore));
		Assert.Equal((70, 1, 3950f), (scores.TotalEnergy, scores.ShipLevel, scores.TotalScore));
		scores.AddEnergy(0);
		Assert.Equal(("3950", "70", "2", 0.4f), (hud.MainScoreText.text, hud.EnergyScoreText.text, hud.ShipLevelText.text, hud.EnergyFill.fillAmount));

		PlayerPrefs.Save();
		EngineHost.Reset();
		PlayerPrefs.Reload();
		Boot();
		scores = ScoreManager.instance;
		EpisodeManager.instance.ContinueGame(); // the saved story goes on at the subgame
		Until(() => Scene() == "Gunner1");
		Assert.Equal(2, scores.NumGames);
		all = scores.AllStagesScore();
		Assert.Equal((3500, 70, 3850), (all.PerformanceScore, all.EnergyCollected, all.BestScore));
		Assert.Equal((70, 1, 3950f, 2), (scores.TotalEnergy, scores.ShipLevel, scores.TotalScore, scores.NumPlays));
		Assert.True(scores.HasCollectedItem(3));
		Assert.False(scores.HasCollectedItem(2));
		hud = Hud();
		Assert.Equal(("3950", "70", "2"), (hud.MainScoreText.text, hud.EnergyScoreText.text, hud.ShipLevelText.text));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData(0, 0)]
	[InlineData(49, 0)]
	[InlineData(50, 1)]
	[InlineData(99, 1)]
	[InlineData(100, 2)]
	[InlineData(199, 2)]
	[InlineData(200, 3)]
	[InlineData(299, 3)]
	[InlineData(300, 4)]
	public void ShipLevelThresholdsRiseByHalfRoundedUpToHundreds(int energy, int level)
	{
		Boot();
		ScoreManager.instance.AddEnergy(energy);
		Assert.Equal(level, ScoreManager.instance.ShipLevel);
		Assert.Equal(level * 0.1f, ScoreManager.instance.GetShipLevelBonus(), 4);
	}

	[Fact]
	public void AWorseReplayKeepsTheBestScoreAndAddsItsEnergyAgain()
	{
		Boot();
		ScoreManager scores = ScoreManager.instance;
		EpisodeManager.instance.SequenceIndex = 1;
		EpisodeManager.instance.ContinueGame();
		GameDefinitions.EpisodeGameDefinition game = EpisodeManager.instance.GetCurrentSubGame();
		scores.SetGameScores(game, 0, 0.8f, 30);
		scores.SetGameScores(game, 1, 0.6f, 40);
		scores.SetGameScores(game, 0, 0.2f, 5);
		scores.SetGameScores(game, 1, 0.2f, 5);
		ScoreManager.GameStageScore all = scores.AllStagesScore();
		Assert.Equal((1000, 1100, 3850, 3850), (all.PerformanceScore, all.CurrentScore, all.BestScore, all.PreviousBestScore));
		Assert.Equal((80, 3850f, 1000), (scores.TotalEnergy, scores.TotalScore, scores.GetGameScore(0, 0)));
	}
}
