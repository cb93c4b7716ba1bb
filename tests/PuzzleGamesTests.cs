using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using NodeType = KrytensFilesDefinitions.NodeType;

/// <summary>Jobs 24 to 29: Kryten's files, logon questions, Fix Kryten, karma drive, speakeasy quiz, Starbug controls.</summary>
public class PuzzleGamesTests : EngineTest
{
	// Boots the first scene with one episode whose second sequence is the given subgame, and starts it as the story does.
	static void StartSubgame(CommonDefs.EpisodeSubGame type, int stages, System.Action build, int stage = 0)
	{
		EngineHost.BuildScene("Main", () =>
		{
			FirstScene.Build();
			var episodes = Object.FindObjectOfType<EpisodeManager>();
			episodes.Games.EpisodeGames = new[] { new GameDefinitions.EpisodeGameDefinition { SubGameType = type, GameTitle = "PUZZLE", SceneName = "Puzzle", NumStages = stages, StagesAreDifferentScenes = false } };
			episodes.Episodes.Episodes[0].Sequences[1] = new EpisodeDefs.EpisodeSequence { Type = EpisodeDefs.SequenceType.SubGame, SubGame = type };
		});
		EngineHost.RegisterScene("Puzzle", build);
		Until(() => Scene() == "StartupLogos");
		EpisodeManager.instance.SequenceIndex = 1;
		EpisodeManager.instance.StageIndex = stage;
		EpisodeManager.instance.ContinueGame();
		Until(() => Scene() == "Puzzle");
		EngineHost.RunFrame();
	}

	static string Scene() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }

	static void Until(System.Func<bool> done, float seconds = 10f)
	{
		for (float t = 0f; t < seconds && !done(); t += 1f / 30f)
			EngineHost.RunFrame(1f / 30f);
		Assert.True(done());
	}

	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}

	static Animation Anim(GameObject go, params string[] clips)
	{
		var anim = go.AddComponent<Animation>();
		foreach (string clip in clips)
			anim.AddClip(new AnimationClip(clip, 0.5f), clip);
		return anim;
	}

	static ScoreManager.GameStageScore Score(int stage = 0) { return ScoreManager.instance.GameScores.Single(s => s.Stage == stage); }

	static bool ResultsShown() { return Object.FindObjectOfType<ResultsScreenLogic>() != null; }
	static bool FailedShown() { return Object.FindObjectOfType<FailedScreenLogic>() != null; }

	// ---- Kryten's files and the logon questions ----

	static LogonQuestionsLogic Keypad(Transform parent, bool active)
	{
		var keypad = Add<LogonQuestionsLogic>("Keypad", parent);
		keypad.gameObject.SetActive(active);
		keypad.gameObject.AddComponent<AudioSource>();
		Anim(keypad.gameObject, "KeypadCorrect", "KeypadIncorrect");
		keypad.QuestionText = Add<Text>("Question", keypad.transform);
		keypad.AnswerText = Add<Text>("Answer", keypad.transform);
		keypad.Buttons = new Button[5];
		keypad.ButtonLetters = new Text[5];
		for (int i = 0; i < 5; i++)
		{
			keypad.Buttons[i] = Add<Button>("Letter" + i, keypad.transform);
			keypad.ButtonLetters[i] = keypad.Buttons[i].gameObject.AddComponent<Text>();
		}
		return keypad;
	}

	// Presses the letter buttons in the order that spells the answer (or a wrong order), as the player would.
	static void Answer(LogonQuestionsLogic keypad, string answer, bool right = true)
	{
		var pressed = new System.Collections.Generic.List<int>();
		for (int blank = 0; blank < 5; blank++)
		{
			int slot = keypad.AnswerText.text.IndexOf('_');
			int button = Enumerable.Range(0, 5).First(b => !pressed.Contains(b) && keypad.ButtonLetters[b].text[0] == char.ToUpper(answer[slot]));
			if (!right && blank == 0)
				button = Enumerable.Range(0, 5).First(b => keypad.ButtonLetters[b].text != keypad.ButtonLetters[button].text);
			pressed.Add(button);
			keypad.OnPressedLetter(button);
		}
		EngineHost.RunSeconds(keypad.ResultTime + 0.1f);
	}

	static KrytensFilesDefinitions.NodeDef Node(string reference, NodeType type, int level, params string[] contents)
	{
		return new KrytensFilesDefinitions.NodeDef { Reference = reference, Name = reference, Type = type, AccessLevel = level, TextTitle = reference + " TITLE", TextContents = reference + " TEXT", Contents = contents.ToList() };
	}

	static KrytenFileLogic KrytenFiles()
	{
		var defs = ScriptableObject.CreateInstance<KrytensFilesDefinitions>();
		defs.Nodes.Add(Node("Root", NodeType.Folder, 0, "Docs", "Secret", "Vault"));
		defs.Nodes.Add(Node("Docs", NodeType.Folder, 0, "Readme"));
		defs.Nodes.Add(Node("Readme", NodeType.File, 0));
		defs.Nodes.Add(Node("Secret", NodeType.Folder, 1, "CaptainBollocks"));
		defs.Nodes.Add(Node("CaptainBollocks", NodeType.File, 2));
		defs.Nodes.Add(Node("Vault", NodeType.Folder, 3));
		defs.SetupParents();
		defs.AddQuestion("SHIP?", "starbug one");
		defs.AddQuestion("CAT?", "the cat is cool");

		var logic = Add<KrytenFileLogic>("KrytenFiles");
		logic.gameObject.AddComponent<AudioSource>();
		logic.FileDefs = defs;
		logic.BackNode = new KrytensFilesDefinitions.NodeDef { Name = "Back", Type = NodeType.Back };
		Transform ui = logic.transform;
		logic.Path = Add<Text>("Path", ui);
		logic.AccessLevelText = Add<Text>("Level", ui);
		logic.TextPanel = Add<RectTransform>("TextPanel", ui);
		logic.TextTitle = Add<Text>("Title", logic.TextPanel);
		logic.TextContents = Add<Text>("Contents", logic.TextPanel);
		logic.CaptainBollocksRestore = Add<RectTransform>("Restore", ui);
		logic.LevelPasswordBox = Keypad(ui, false).transform;
		logic.TextBox = TextBox(ui);
		logic.WindowParent = Add<RectTransform>("Window", ui);
		var button = Add<KrytenFileButton>("FileButton");
		button.gameObject.AddComponent<Image>();
		button.Name = Add<Text>("Name", button.transform);
		button.LockedLevel = Add<Text>("Locked", button.transform);
		logic.FilePrefab = EngineHost.MakePrefab(button.gameObject).transform;
		logic.LockedImage = Sprite.Create(null, new Rect(), Vector2.zero);
		logic.FolderImage = Sprite.Create(null, new Rect(), Vector2.zero);
		logic.FileImage = Sprite.Create(null, new Rect(), Vector2.zero);
		logic.BackImage = Sprite.Create(null, new Rect(), Vector2.zero);
		Add<AnimSequenceLogic>("RestoreSequence").KrytenGameLogic = logic;
		return logic;
	}

	static KrytenFileButton FileButton(KrytenFileLogic logic, string name)
	{
		return logic.WindowParent.GetComponentsInChildren<KrytenFileButton>().Single(b => b && b.Name.text == name);
	}

	static void Press(KrytenFileLogic logic, string name)
	{
		FileButton(logic, name).Pressed();
		EngineHost.RunFrame();
	}

	// A dialogue box with one line per sequence, closed by the player's continue presses.
	static CharacterTextBox TextBox(Transform parent, params string[] tags)
	{
		var box = Add<CharacterTextBox>("TextBox", parent);
		box.Characters = ScriptableObject.CreateInstance<CharacterDefinitions>();
		box.TextBox = Add<SpeechBox>("SpeechBox", box.transform);
		box.TextBox.TheText = Add<Text>("Text", box.TextBox.transform);
		box.TextBox.TextTyping = box.TextBox.gameObject.AddComponent<AudioSource>();
		box.TextBox.TextSkipped = box.TextBox.TextTyping;
		box.SpeechBoxObj = Add<CharacterSpeechBox>("CharacterSpeech", box.transform);
		box.Sequences = tags.Select(t => new CharacterTextBox.TextBoxSequence { Tag = t, Texts = new[] { new CharacterTextBox.TextBoxText { Text = "Hello", Command = "" } } }).ToArray();
		return box;
	}

	[Fact]
	public void KrytenFilesBrowsesUnlocksLevelsAndRestoreEndsTheGame()
	{
		KrytenFileLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.FileSystem, 1, () => logic = KrytenFiles());
		var keypad = logic.LevelPasswordBox.GetComponent<LogonQuestionsLogic>();
		Assert.Equal("C:", logic.Path.text);
		Assert.Same(logic.LockedImage, FileButton(logic, "Secret").GetComponent<Image>().sprite);

		Press(logic, "Docs");
		Assert.Equal("C:\\Docs", logic.Path.text);
		Press(logic, "Readme");
		Assert.True(logic.TextPanel.gameObject.activeSelf);
		Assert.Equal("Readme TEXT", logic.TextContents.text);
		logic.HideFile();
		Press(logic, "Back");
		Assert.Equal("C:", logic.Path.text);

		Press(logic, "Secret");
		Assert.True(keypad.IsActive());
		Answer(keypad, "starbug one");
		Assert.False(keypad.IsActive());
		Assert.Equal("2", logic.AccessLevelText.text);
		Assert.Equal("C:\\Secret", logic.Path.text);

		Press(logic, "CaptainBollocks");
		Assert.Contains("CAT?", keypad.QuestionText.text);
		Answer(keypad, "the cat is cool");
		Assert.Equal("CaptainBollocks TEXT", logic.TextContents.text);
		Assert.True(logic.CaptainBollocksRestore.gameObject.activeSelf);

		Object.FindObjectOfType<AnimSequenceLogic>().FinishKrytenFiles();
		Assert.Equal(20, Score().EnergyCollected);
		Assert.Equal(5000, Score().PerformanceScore);
		Assert.True(ResultsShown());
		Assert.Empty(EngineHost.Exceptions);
	}
}
