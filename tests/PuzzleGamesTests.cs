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

	// ---- Karma drive ----

	static KarmaLogic Karma()
	{
		var logic = Add<KarmaLogic>("KarmaDrive");
		logic.gameObject.AddComponent<AudioSource>();
		logic.StageDefs = new[] { new KarmaLogic.KarmaStageDefinition { SequenceLength = 2, NumSequences = 2, SequenceIncrease = 1, NumButtons = 3, IncorrectAnswersAllowed = 2 } };
		logic.IntroTime = 1f;
		logic.TextBox = TextBox(null, "Intro", "Intro2");
		logic.KarmaDriveAnim = Anim(Add<Transform>("Drive").gameObject, "KarmaOpen1", "KarmaStartSequence", "KarmaNewButton", "KarmaEndSequence", "KarmaIncorrect");
		logic.KarmaHUD = Add<RectTransform>("LEDs");
		logic.RemainingMistakesText = Add<Text>("Mistakes");
		logic.PressedButtonGraphic = Add<Animation>("Pressed").transform;
		logic.ShowButton = Add<Image>("Show");
		logic.ButtonImages = Enumerable.Range(0, 3).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray();
		logic.Buttons = Enumerable.Range(0, 3).Select(i => Add<Button>("Button" + i).transform).ToArray();
		logic.StartSequenceSFX = new AudioClip("Start", 0.2f);
		logic.ShowItemSFX = new AudioClip("Item", 0.2f);
		logic.EndSequenceSFX = new AudioClip("End", 0.2f);
		logic.CorrectSFX = new AudioClip("Correct", 0.2f);
		logic.IncorrectSFX = new AudioClip("Incorrect", 0.2f);
		return logic;
	}

	// Watches the drive show its sequence (a sound with each button lit) until it waits for the player.
	static System.Collections.Generic.List<int> WatchSequence(KarmaLogic logic)
	{
		var sound = logic.GetComponent<AudioSource>();
		var shown = new System.Collections.Generic.List<int>();
		int plays = sound.PlayCount;
		Until(() =>
		{
			if (sound.PlayCount != plays && (sound.LastPlayed == logic.ShowItemSFX || sound.LastPlayed == logic.StartSequenceSFX))
				shown.Add(System.Array.IndexOf(logic.ButtonImages, logic.ShowButton.sprite));
			plays = sound.PlayCount;
			return sound.LastPlayed == logic.EndSequenceSFX;
		});
		return shown;
	}

	[Fact]
	public void KarmaDriveRepeatsGrowingSequencesToTheResults()
	{
		KarmaLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.KarmaDrive, 1, () => logic = Karma());
		var first = WatchSequence(logic);
		Assert.Equal(2, first.Count);
		Assert.NotEqual(first[0], first[1]);
		foreach (int button in first)
			logic.OnPressedButton(button);

		var second = WatchSequence(logic);
		Assert.Equal(3, second.Count);
		logic.OnPressedButton((second[0] + 1) % 3);
		Assert.Equal("INCORRECT ANSWERS REMAINING: 1", logic.RemainingMistakesText.text);
		foreach (int button in second)
			logic.OnPressedButton(button);
		Assert.True(ResultsShown());
		Assert.Equal(2, Score().EnergyCollected);
		Assert.Equal(3250, Score().PerformanceScore);
		NoScriptErrors();
	}

	// ---- Speakeasy quiz ----

	static SpeakeasyLogic Speakeasy(SpeakeasyLogic.Type type, int questions = 16)
	{
		var data = ScriptableObject.CreateInstance<SpeakeasyQuestions>();
		for (int i = 0; i < questions; i++)
			data.Questions.Add(new SpeakeasyQuestions.Question { Text = "Q" + i, Answers = { "RIGHT", "WRONG", "ALSO WRONG" } });
		data.IntroText.AddRange(new[] { "Welcome", "Answer well" });
		data.CorrectResponses.Add("Yes");
		data.IncorrectResponses.Add("No");
		data.WinResponses.AddRange(new[] { "Won stage one", "Won stage two" });
		data.LoseResponses.Add("Out!");

		var logic = Add<SpeakeasyLogic>("Speakeasy");
		logic.GameType = type;
		logic.Questions = data;
		logic.NumStages = 2;
		logic.Anims = Anim(logic.gameObject, "Intro", "AnswersIn", "AnswersOut");
		logic.AnimIntro = "Intro";
		logic.AnimAnswersIn = "AnswersIn";
		logic.AnimAnswersOut = "AnswersOut";
		logic.ShooshIn = logic.gameObject.AddComponent<AudioSource>();
		logic.QuestionTrans = Add<RectTransform>("QuestionBox");
		logic.QuestionText = Add<Text>("Question", logic.QuestionTrans);
		logic.CorrectRowText = Add<Text>("Row");
		logic.AnswersTrans = Add<RectTransform>("Answers");
		logic.Answers = Enumerable.Range(0, 3).Select(i => Add<Text>("Answer" + i, logic.AnswersTrans)).ToArray();
		if (type == SpeakeasyLogic.Type.CatLogic)
		{
			EpisodeManager.instance.Games.GameIntroTextPrefab = EngineHost.MakePrefab(new GameObject("IntroText").AddComponent<RectTransform>().gameObject).transform;
			Add<CommonGameLogic>("CommonGameLogic").HUDCanvas = Add<RectTransform>("HUD");
		}
		return logic;
	}

	// A click on the screen once the quiz's animation has played out.
	static void Click(SpeakeasyLogic logic)
	{
		Until(() => !logic.Anims.isPlaying);
		Tap();
	}

	static void PassIntro(SpeakeasyLogic logic)
	{
		Until(() => logic.QuestionText.text == "Welcome");
		Click(logic);
		Assert.Equal("Answer well", logic.QuestionText.text);
		Click(logic);
		Assert.StartsWith("Q", logic.QuestionText.text);
	}

	// Presses the answer button showing the right (or a wrong) answer; a click then brings the next question.
	static void Reply(SpeakeasyLogic logic, bool right, bool next = true)
	{
		Until(() => !logic.Anims.isPlaying);
		logic.PressedAnswer(System.Array.FindIndex(logic.Answers, a => (a.text == "RIGHT") == right));
		EngineHost.RunFrame();
		if (next)
			Click(logic);
	}

	[Fact]
	public void SpeakeasyNeedsAnswersInARowAndMovesTheStoryOnOnce()
	{
		SpeakeasyLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.Speakeasy, 2, () => logic = Speakeasy(SpeakeasyLogic.Type.Speakeasy));
		Assert.Equal("CORRECT ANSWERS IN A ROW: 0/5", logic.CorrectRowText.text);
		PassIntro(logic);
		Reply(logic, true);
		Reply(logic, false);
		Assert.Equal("CORRECT ANSWERS IN A ROW: 0/5", logic.CorrectRowText.text);
		for (int i = 0; i < 4; i++)
			Reply(logic, true);
		Reply(logic, true, next: false);
		Assert.Equal("Yes", logic.QuestionText.text);
		Assert.Equal(25, Score().EnergyCollected);
		Assert.Equal(2250, Score().PerformanceScore);

		Click(logic);
		Assert.Equal("Won stage one", logic.QuestionText.text);
		Click(logic);
		Click(logic);
		Assert.Equal(1, EpisodeManager.instance.StageIndex);
		Until(() => EngineHost.ScenesLoaded.Count(n => n == "Puzzle") == 2);
		EngineHost.RunSeconds(1f);
		Assert.Equal(1, EpisodeManager.instance.StageIndex);
		Assert.Equal(1, EpisodeManager.instance.SequenceIndex);
		Assert.Equal("CORRECT ANSWERS IN A ROW: 0/8", Object.FindObjectOfType<SpeakeasyLogic>().CorrectRowText.text);
		NoScriptErrors();
	}

	[Fact]
	public void SpeakeasyLosesOnWrongAnswersInARowAndRestarts()
	{
		SpeakeasyLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.Speakeasy, 2, () => logic = Speakeasy(SpeakeasyLogic.Type.Speakeasy));
		PassIntro(logic);
		Reply(logic, false);
		Reply(logic, false);
		Reply(logic, false, next: false);
		Click(logic);
		Assert.Equal("Out!", logic.QuestionText.text);
		Click(logic);
		Click(logic);
		Until(() => EngineHost.ScenesLoaded.Count(n => n == "Puzzle") == 2);
		EngineHost.RunSeconds(3f);
		Assert.Equal(2, EngineHost.ScenesLoaded.Count(n => n == "Puzzle"));
		Assert.Equal(0, EpisodeManager.instance.StageIndex);
		NoScriptErrors();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void CatLogicGoesThroughEveryQuestionAndFailsOnWrongAnswersInTotal(bool win)
	{
		SpeakeasyLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.CatLogic, 1, () => logic = Speakeasy(SpeakeasyLogic.Type.CatLogic, 3));
		Assert.Equal("INCORRECT ANSWERS REMAINING: 2", logic.CorrectRowText.text);
		PassIntro(logic);
		Assert.Equal("Q0", logic.QuestionText.text);
		Reply(logic, win);
		Reply(logic, false, next: win);
		if (win)
		{
			Assert.Equal("INCORRECT ANSWERS REMAINING: 1", logic.CorrectRowText.text);
			Assert.Equal("Q2", logic.QuestionText.text);
			Reply(logic, true, next: false);
			Assert.Equal(3833, Score().PerformanceScore);
		}
		EngineHost.RunSeconds(1.9f);
		Assert.False(ResultsShown() || FailedShown());
		EngineHost.RunSeconds(0.2f);
		Assert.Equal(win, ResultsShown());
		Assert.Equal(!win, FailedShown());
		NoScriptErrors();
	}

	// ---- Starbug controls ----

	static StarbugControlsLogic.Area Area(string title, StarbugControlsLogic.AreaType type, int buttons)
	{
		return new StarbugControlsLogic.Area { Title = title, Type = type, Buttons = Enumerable.Range(0, buttons).Select(i => Add<Button>(title + " " + i)).ToArray() };
	}

	static StarbugControlsLogic StarbugControls(int instructions = 3, int damage = 10)
	{
		var logic = Add<StarbugControlsLogic>("StarbugControls");
		logic.ThemeDefs = EpisodeManager.instance.ThemeDefs;
		logic.Stages = Enumerable.Range(0, 4).Select(i => new StarbugControlsLogic.StageDefinition { InstructionsToComplete = instructions, TimePerInstruction = 5f, TimeDecreaseRate = 0.5f }).ToArray();
		logic.AsteroidHitDamage = damage;
		logic.TextBox = TextBox(null, "Stage1", "Stage2", "Stage3", "Stage4");
		logic.InstructionBox = Add<RectTransform>("InstructionBox");
		logic.InstructionalText = Add<Text>("Instruction", logic.InstructionBox);
		logic.TimerText = Add<Text>("Timer");
		logic.NewInstruction = logic.gameObject.AddComponent<AudioSource>();
		logic.HUDHealth = Add<HealthHUD>("Health");
		logic.HUDHealth.HealthText = Add<Text>("HealthText", logic.HUDHealth.transform);
		logic.HUDHealth.EnergyText = Add<Text>("EnergyText", logic.HUDHealth.transform);
		logic.HUDHealth.CrossFill = Add<Image>("Cross", logic.HUDHealth.transform);
		logic.ExplosionParticle = Add<Transform>("Explosion");
		logic.Asteroid = Add<Transform>("Asteroid");
		logic.AsteroidStart = Add<Transform>("AsteroidStart");
		logic.AsteroidHit = Add<Transform>("AsteroidHit");
		logic.CamShake = MainCamera().gameObject.AddComponent<CameraShake>();
		logic.PressedButton = Add<Animation>("Pressed").transform;
		logic.Anims = Anim(logic.gameObject, "ZoomInLeft", "ZoomInMiddle", "ZoomInRight", "ZoomOutLeft", "ZoomOutMiddle", "ZoomOutRight");
		logic.LeftScreenAreas = new[] { Area("console 01", StarbugControlsLogic.AreaType.Array, 2) };
		logic.MiddleScreenAreas = new[] { Area("console 02", StarbugControlsLogic.AreaType.Array, 2), Area("power", StarbugControlsLogic.AreaType.Bar, 1) };
		logic.RightScreenAreas = new[] { Area("dots", StarbugControlsLogic.AreaType.Dots, 1) };
		logic.ArrayInstructions = new[] { "PRESS %NUM% ON %AREA%" };
		logic.BarInstructions = new[] { "FILL %AREA%" };
		logic.DotInstructions = new[] { "TAP %AREA%" };
		logic.NumberTexts = new[] { "ONE", "TWO" };
		logic.Console2Texts = new[] { "ALPHA", "BETA" };
		return logic;
	}

	// Reads the instruction, taps the screen holding its console to zoom in, and presses the button it names (or another).
	static void FollowInstruction(StarbugControlsLogic logic, bool right = true)
	{
		string text = logic.InstructionalText.text;
		var area = logic.ArrayAreas.Concat(logic.BarAreas).Concat(logic.DotAreas).Single(a => text.EndsWith(a.Title));
		string[] labels = area.Title == "console 02" ? logic.Console2Texts : logic.NumberTexts;
		int index = area.Type == StarbugControlsLogic.AreaType.Array ? System.Array.FindIndex(labels, l => text.Contains(" " + l + " ")) : 0;
		int screen = logic.LeftScreenAreas.Contains(area) ? 0 : logic.MiddleScreenAreas.Contains(area) ? 1 : 2;
		Until(() => !logic.Anims.isPlaying);
		Input.mousePosition = new Vector3(200f + screen * 440f, 300f, 0f);
		Tap();
		Until(() => !logic.Anims.isPlaying);
		logic.OnButtonPressed(right ? area.Buttons[index] : logic.ArrayAreas.Concat(logic.BarAreas).Concat(logic.DotAreas).SelectMany(a => a.Buttons).First(b => b != area.Buttons[index]));
		EngineHost.RunFrame();
	}

	[Fact]
	public void StarbugControlsFollowsInstructionsOnTheConsolesToTheResults()
	{
		StarbugControlsLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.StarbugControls, 1, () => logic = StarbugControls());
		Assert.Empty(logic.LeftScreenAreas.Where(logic.ArrayAreas.Contains));
		CloseDialogue(logic.TextBox);
		Assert.True(logic.InstructionBox.gameObject.activeSelf);
		string first = logic.InstructionalText.text;
		Assert.Contains(first, new[] { "PRESS ALPHA ON console 02", "PRESS BETA ON console 02", "FILL power" });

		FollowInstruction(logic, right: false);
		Assert.Equal(first, logic.InstructionalText.text);
		Assert.Equal("0", logic.HUDHealth.EnergyText.text);
		FollowInstruction(logic);
		Assert.Equal("1", logic.HUDHealth.EnergyText.text);
		Assert.NotEqual(first, logic.InstructionalText.text);
		FollowInstruction(logic);
		Assert.False(ResultsShown());
		FollowInstruction(logic);
		Assert.True(ResultsShown());
		Assert.Equal(3, Score().EnergyCollected);
		Assert.Equal(5000, Score().PerformanceScore);
		NoScriptErrors();
	}

	[Fact]
	public void StarbugControlsNeverRepeatsAnInstructionAndLaterStagesAddConsoles()
	{
		StarbugControlsLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.StarbugControls, 3, () => logic = StarbugControls(instructions: 12), stage: 2);
		Assert.Equal(2, logic.ArrayAreas.Count);
		Assert.Single(logic.DotAreas);
		CloseDialogue(logic.TextBox);
		var seen = new System.Collections.Generic.List<string> { logic.InstructionalText.text };
		for (int i = 0; i < 11; i++)
		{
			FollowInstruction(logic);
			seen.Add(logic.InstructionalText.text);
		}
		Assert.All(seen.Zip(seen.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
		NoScriptErrors();
	}

	[Fact]
	public void StarbugControlsAsteroidsHitWhileAnInstructionIsOverdueUntilTheShipIsLost()
	{
		StarbugControlsLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.StarbugControls, 1, () => logic = StarbugControls(damage: 50));
		CloseDialogue(logic.TextBox);
		FollowInstruction(logic);
		EngineHost.RunSeconds(4.4f);
		Assert.Equal("100", logic.HUDHealth.HealthText.text);
		EngineHost.RunSeconds(0.2f);
		Assert.Equal("0.00", logic.TimerText.text);
		EngineHost.RunSeconds(1.1f);
		Assert.Equal("50", logic.HUDHealth.HealthText.text);
		Assert.True(logic.ExplosionParticle.gameObject.activeSelf);
		Assert.False(FailedShown());
		EngineHost.RunSeconds(3f);
		Assert.Equal("0", logic.HUDHealth.HealthText.text);
		Assert.True(FailedShown());
		Assert.False(ResultsShown());
		NoScriptErrors();
	}
}
