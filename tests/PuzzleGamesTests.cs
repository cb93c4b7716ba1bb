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
		return go.GetComponent<T>() ?? go.AddComponent<T>();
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

	// The first scene's overlay prefabs are bare (no texts), so only the results screen's own Start may throw.
	static void NoScriptErrors()
	{
		Assert.Empty(EngineHost.Exceptions.Where(e => !e.StackTrace.Contains("ResultsScreenLogic.Start")));
	}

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

	// Presses the letter buttons in the order that spells the answer (or that order turned by one), as the player would.
	static void Answer(LogonQuestionsLogic keypad, string answer, bool right = true)
	{
		var order = new System.Collections.Generic.List<int>();
		string shown = keypad.AnswerText.text;
		for (int slot = 0; slot < shown.Length; slot++)
			if (shown[slot] == '_')
				order.Add(Enumerable.Range(0, 5).First(b => !order.Contains(b) && keypad.ButtonLetters[b].text[0] == char.ToUpper(answer[slot])));
		if (!right)
			order.Add(order[0]);
		foreach (int button in order.Skip(right ? 0 : 1))
			keypad.OnPressedLetter(button);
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
		box.Characters.SpeechBoxImages = new CharacterDefinitions.CharacterImage[0];
		box.Sequences = tags.Select(t => new CharacterTextBox.TextBoxSequence { Tag = t, Texts = new[] { new CharacterTextBox.TextBoxText { Text = "Hello", Command = "" } } }).ToArray();
		return box;
	}

	// The player reads the dialogue's line and presses continue until the box closes.
	static void CloseDialogue(CharacterTextBox box)
	{
		Until(() => box.TextBox.gameObject.activeSelf);
		Until(() =>
		{
			box.OnPressedContinue();
			return !box.IsActivated();
		});
		EngineHost.RunFrame();
	}

	static void Tap()
	{
		Input.SetMouseButton(0, true);
		EngineHost.RunFrame();
		Input.SetMouseButton(0, false);
		EngineHost.RunFrame();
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
		NoScriptErrors();
	}

	[Fact]
	public void LogonQuestionsAskAgainAfterAWrongAnswerAndOpenTheDoorAfterTheLast()
	{
		LogonQuestionsLogic keypad = null;
		Animation door = null;
		EngineHost.BuildScene("Samsara", () =>
		{
			keypad = Keypad(null, true);
			keypad.TheQuestions.Add(new LogonQuestionsLogic.Questions { Question = "SHIP?", Answer = "STARBUG ONE" });
			keypad.TheQuestions.Add(new LogonQuestionsLogic.Questions { Question = "CAT?", Answer = "THE CAT IS COOL" });
			keypad.Door = Add<DoorLogic>("Door");
			door = Anim(keypad.Door.gameObject, "SamsaraDoor");
		});
		EngineHost.RunFrame();
		Assert.Equal("SECURITY QUESTION 1:\nSHIP?", keypad.QuestionText.text);
		Assert.Equal("S_A_B_G _N_", keypad.AnswerText.text);

		Answer(keypad, "STARBUG ONE", right: false);
		Assert.Equal("SECURITY QUESTION 1:\nSHIP?", keypad.QuestionText.text);
		Assert.Contains('_', keypad.AnswerText.text);
		Answer(keypad, "STARBUG ONE");
		Assert.Equal("SECURITY QUESTION 2:\nCAT?", keypad.QuestionText.text);
		Assert.Null(door.LastPlayed);
		Answer(keypad, "THE CAT IS COOL");
		Assert.False(keypad.IsActive());
		Assert.Equal("SamsaraDoor", door.LastPlayed.name);
		NoScriptErrors();
	}

	// ---- Fix Kryten ----

	static Camera MainCamera()
	{
		var cam = Add<Camera>("Camera");
		cam.gameObject.tag = "MainCamera";
		return cam;
	}

	static ClampLogic Clamp(FixKrytenLogic logic, string name, Vector3 at, Vector3 connector)
	{
		var clamp = Add<ClampLogic>(name);
		clamp.transform.position = at;
		Anim(clamp.gameObject, "BlackClampShut");
		clamp.KrytenLogic = logic;
		clamp.ClampPoint = Add<Transform>("Tip", clamp.transform);
		clamp.NippleConnector = Add<Transform>(name + "Connector");
		clamp.NippleConnector.position = connector;
		clamp.TopChain = Add<Transform>("Chain");
		clamp.RopePoint = Add<Transform>("Rope");
		return clamp;
	}

	static FixKrytenLogic FixKryten(float timeLimit = 60f)
	{
		MainCamera();
		var logic = Add<FixKrytenLogic>("FixKryten");
		logic.StageDefs = new[] { new FixKrytenLogic.StageDefinition { TimeLimit = timeLimit, NumNippleShocks = 2, RedBarSpeed = 1f } };
		logic.InstructionalTexts = new[] { "LIFT", "RED", "BLACK", "SPIN", "SHOCK", "DONE" };
		logic.OneShotSFX = logic.gameObject.AddComponent<AudioSource>();
		logic.TextBox = TextBox(null, "Stage1");
		logic.InstructionBox = Add<RectTransform>("InstructionBox");
		logic.InstructionText = Add<Text>("Instruction", logic.InstructionBox);
		logic.TimerText = Add<Text>("Timer");
		logic.LeftFlap = Add<Animation>("LeftFlap").transform;
		logic.RightFlap = Add<Animation>("RightFlap").transform;
		logic.LeftDots = Add<Transform>("LeftDots");
		logic.RightDots = Add<Transform>("RightDots");
		for (int i = 0; i < 2; i++)
		{
			Add<Image>("Dot", logic.LeftDots);
			Add<Image>("Dot", logic.RightDots);
		}
		logic.RedClamp = Clamp(logic, "RedClamp", new Vector3(-3f, -2f, 20f), new Vector3(-1f, 1f, 20f)).transform;
		logic.BlackClamp = Clamp(logic, "BlackClamp", new Vector3(3f, -2f, 20f), new Vector3(1f, 1f, 20f)).transform;

		var spin = Add<SpinDotLogic>("SpinnyThing");
		Anim(spin.gameObject, "SpinnyThingOff");
		spin.GameLogic = logic;
		spin.Dot = Add<Transform>("Dot", spin.transform);
		spin.MidPos = Add<Transform>("Middle", spin.transform);
		spin.PowerBar = Add<Image>("PowerBar", spin.transform);
		spin.SpinSound = spin.gameObject.AddComponent<AudioSource>();
		logic.SpinnyThing = spin;

		var charger = Add<NippleCharger>("Charger");
		charger.GameLogic = logic;
		charger.Arrow = Add<RectTransform>("Arrow", charger.transform);
		charger.Arrow.position = new Vector3(640f, 100f, 0f);
		charger.ArrowWidth = 0.2f;
		charger.Curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, -1f), new Keyframe(0.75f, 1f), new Keyframe(1f, 0f));
		logic.Charger = charger;
		return logic;
	}

	// Drags the clamp from where it is to a world point, as the drag events of its handle do.
	static void DragClamp(Transform clamp, Vector3 to)
	{
		var logic = clamp.GetComponent<ClampLogic>();
		Input.mousePosition = Camera.main.WorldToScreenPoint(clamp.position);
		logic.OnStartDrag();
		Input.mousePosition = Camera.main.WorldToScreenPoint(to);
		logic.OnDrag();
		logic.OnEndDrag();
		EngineHost.RunFrame();
	}

	// Turns the dot clockwise round the dial with the mouse, one drag event per step, for the given turns.
	static void Spin(SpinDotLogic spin, float turns)
	{
		var centre = new Vector3(640f, 360f, 0f);
		Input.mousePosition = centre + new Vector3(0f, 100f, 0f);
		spin.OnDotDragBegin();
		for (float a = 0f; a < turns * 2f * Mathf.PI; a += 0.3f)
		{
			Input.mousePosition = centre + new Vector3(Mathf.Sin(a) * 100f, Mathf.Cos(a) * 100f, 0f);
			spin.OnDotDrag();
		}
		spin.OnDotDragEnd();
		EngineHost.RunFrame();
	}

	// Waits for the charger's arrow to swing past the red middle to one side, then taps.
	static void Charge(NippleCharger charger, bool left)
	{
		Until(() => left ? charger.Arrow.position.x < 540f : charger.Arrow.position.x > 740f);
		Tap();
		EngineHost.RunSeconds(charger.TapWaitTime);
	}

	[Fact]
	public void FixKrytenRunsFlapsClampsSpinAndChargesToTheResults()
	{
		FixKrytenLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.FixKryten, 1, () => logic = FixKryten());
		CloseDialogue(logic.TextBox);
		Assert.True(logic.InstructionBox.gameObject.activeSelf);
		Assert.Equal("LIFT", logic.InstructionText.text);

		logic.OnTappedLeftFlap();
		logic.OnTappedRightFlap();
		EngineHost.RunFrame();
		Assert.Equal("RED", logic.InstructionText.text);
		var red = logic.RedClamp.GetComponent<ClampLogic>();
		DragClamp(logic.RedClamp, new Vector3(-1.5f, 0f, 20f));
		Assert.Equal("RED", logic.InstructionText.text);
		DragClamp(logic.RedClamp, red.NippleConnector.position);
		Assert.True(Vector3.Distance(red.NippleConnector.position, logic.RedClamp.position) < 0.001f);
		Assert.Equal("BLACK", logic.InstructionText.text);
		DragClamp(logic.BlackClamp, logic.BlackClamp.GetComponent<ClampLogic>().NippleConnector.position);
		Assert.Equal("SPIN", logic.InstructionText.text);

		Spin(logic.SpinnyThing, 0.5f);
		Assert.InRange(logic.SpinnyThing.PowerBar.fillAmount, 0.01f, 0.99f);
		Spin(logic.SpinnyThing, 10f);
		Assert.Equal("SHOCK", logic.InstructionText.text);
		var spinAnim = logic.SpinnyThing.GetComponent<Animation>();
		Assert.Equal(1, spinAnim.PlayCount);
		Spin(logic.SpinnyThing, 1f);
		Assert.Equal(1, spinAnim.PlayCount);

		Charge(logic.Charger, left: true);
		Charge(logic.Charger, left: true);
		Charge(logic.Charger, left: false);
		Assert.False(ResultsShown());
		Charge(logic.Charger, left: false);
		Assert.True(ResultsShown());
		Assert.Equal(4, Score().EnergyCollected);
		Assert.InRange(Score().PerformanceScore, 4000, 5000);
		NoScriptErrors();
	}
}
