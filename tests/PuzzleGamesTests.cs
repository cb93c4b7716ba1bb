/*
 * Plays the puzzle subgames from start to finish through the engine host. The games are Kryten's
 * file browser with its logon keypad, the Samsara door's security questions, Fix Kryten, the karma
 * drive, the speakeasy and cat-logic quizzes, and the Starbug controls. A builder per game sets
 * its definitions and child objects in code, and Wire fills any reference still unset. Most tests
 * then start the game through StartSubgame as the story's subgame in the Puzzle scene. Input
 * helpers press buttons, drag with the mouse or wait on sounds and animations as a player would.
 * The tests check instruction texts, the results or failed screen, and the stage score left in the
 * ScoreManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using NodeType = KrytensFilesDefinitions.NodeType;
using Area = StarbugControlsLogic.Area;
using AreaType = StarbugControlsLogic.AreaType;

/// <summary>Jobs 24 to 29: Kryten's files, logon questions, Fix Kryten, karma drive, speakeasy quiz, Starbug controls.</summary>
public class PuzzleGamesTests : EngineTest
{
	// Boots the first scene with the subgame as the episode's second sequence, and the story starts it.
	static void StartSubgame(CommonDefs.EpisodeSubGame type, int stages, System.Action build, int stage = 0)
	{
		// Every puzzle subgame plays in a scene named Puzzle. The quiz tests count its loads to
		// see a stage restart or move on.
		PlaySubgame(type, "Puzzle", build, stages, stage);
	}

	static void Tap()
	{
		// The press and the release come in separate frames, so the game sees one of each.
		Input.SetMouseButton(0, true);
		EngineHost.RunFrame();
		Input.SetMouseButton(0, false);
		EngineHost.RunFrame();
	}

	static Animation Anim(Component on, params string[] clips)
	{
		var anim = on.gameObject.AddComponent<Animation>();
		foreach (string clip in clips)
			anim.AddClip(new AnimationClip(clip, 0.5f), clip);
		return anim;
	}

	// Wires each empty reference to a text, image, transform, sound or sprite to a new child object, as the scene file does.
	static T Wire<T>(T c) where T : Component
	{
		// Only fields that are still null get wired. Value-type fields never read as null, so
		// numbers and flags keep the values the builders set.
		foreach (var field in typeof(T).GetFields().Where(f => f.GetValue(c) == null))
		{
			var go = new GameObject(field.Name);
			go.transform.SetParent(c.transform, false);
			if (field.FieldType == typeof(Transform))
				field.SetValue(c, go.transform);
			else if (new[] { typeof(Text), typeof(Image), typeof(RectTransform), typeof(AudioSource), typeof(Animation) }.Contains(field.FieldType))
				field.SetValue(c, go.AddComponent(field.FieldType));
			else if (field.FieldType == typeof(AudioClip))
				field.SetValue(c, new AudioClip(field.Name, 0.2f));
			else if (field.FieldType == typeof(Sprite))
				field.SetValue(c, NewSprite());
		}
		return c;
	}

	/// <summary>
	/// A sprite with no texture. Each call gives a distinct object, which lets a test find a shown
	/// sprite in an array by reference.
	/// </summary>
	static Sprite NewSprite() { return Sprite.Create(null, new Rect(), Vector2.zero); }
	/// <summary>
	/// The one score recorded for stage 0. Single throws if there is none or more than one.
	/// </summary>
	static ScoreManager.GameStageScore Score() { return ScoreManager.instance.GameScores.Single(s => s.Stage == 0); }
	static bool ResultsShown() { return Object.FindObjectOfType<ResultsScreenLogic>() != null; }
	static bool FailedShown() { return Object.FindObjectOfType<FailedScreenLogic>() != null; }


	// A dialogue box with a line per tag; CloseDialogue reads it and presses continue until it closes.
	static CharacterTextBox TextBox(params string[] tags)
	{
		var box = Make<CharacterTextBox>();
		box.Characters = ScriptableObject.CreateInstance<CharacterDefinitions>();
		box.Characters.SpeechBoxImages = new CharacterDefinitions.CharacterImage[0];
		box.TextBox = Wire(Make<SpeechBox>(null, box.transform));
		box.SpeechBoxObj = Make<CharacterSpeechBox>(null, box.transform);
		// Every sequence has a single line, Hello, with no command.
		box.Sequences = tags.Select(t => new CharacterTextBox.TextBoxSequence { Tag = t, Texts = new[] { new CharacterTextBox.TextBoxText { Text = "Hello", Command = "" } } }).ToArray();
		return box;
	}

	static void CloseDialogue(CharacterTextBox box)
	{
		Until(() => box.TextBox.gameObject.activeSelf);
		// Continue is pressed once per frame until the box reports it has closed, however many
		// lines it holds.
		Until(() => { box.OnPressedContinue(); return !box.IsActivated(); });
		EngineHost.RunFrame();
	}

	// ---- 24, 25: Kryten's files and the logon questions ----

	static LogonQuestionsLogic Keypad(bool active)
	{
		var keypad = Make<LogonQuestionsLogic>();
		keypad.gameObject.SetActive(active);
		keypad.gameObject.AddComponent<AudioSource>();
		Anim(keypad, "KeypadCorrect", "KeypadIncorrect");
		// Five letter buttons. Answer searches exactly these five for each blank.
		keypad.Buttons = Enumerable.Range(0, 5).Select(i => Make<Button>(null, keypad.transform)).ToArray();
		keypad.ButtonLetters = keypad.Buttons.Select(b => b.gameObject.AddComponent<Text>()).ToArray();
		return Wire(keypad);
	}

	// Presses the letter buttons in the order that spells the answer (or that order turned by one), then waits for the result.
	static void Answer(LogonQuestionsLogic keypad, string answer, bool right = true)
	{
		var order = new List<int>();
		string shown = keypad.AnswerText.text;
		// AnswerText shows the answer with blanks. For STARBUG ONE it reads S_A_B_G _N_, so the
		// blanks at positions 1, 3, 5, 8 and 10 need T, R, U, O and E. Each blank takes the first
		// unused button with its letter, so a repeated letter gets a different button.
		for (int slot = 0; slot < shown.Length; slot++)
			if (shown[slot] == '_')
				order.Add(Enumerable.Range(0, 5).First(b => !order.Contains(b) && keypad.ButtonLetters[b].text[0] == char.ToUpper(answer[slot])));
		// A wrong try presses the same buttons with the first one moved to the end, so the letters
		// are right but their order is not.
		foreach (int button in right ? order : order.Skip(1).Append(order[0]))
			keypad.OnPressedLetter(button);
		// Waits past the keypad's result time, so the next question or the outcome is on screen.
		EngineHost.RunSeconds(keypad.ResultTime + 0.1f);
	}

	static KrytensFilesDefinitions.NodeDef Node(string name, NodeType type, int level, params string[] contents)
	{
		return new KrytensFilesDefinitions.NodeDef { Reference = name, Name = name, Type = type, AccessLevel = level, TextContents = name + " TEXT", Contents = contents.ToList() };
	}

	static KrytenFileLogic KrytenFiles()
	{
		var defs = ScriptableObject.CreateInstance<KrytensFilesDefinitions>();
		// Root holds Docs, Secret and Vault. Docs and Readme need no access. Secret needs level 1,
		// CaptainBollocks inside it needs level 2, and Vault needs level 3, which the test never
		// reaches.
		defs.Nodes.AddRange(new[] { Node("Root", NodeType.Folder, 0, "Docs", "Secret", "Vault"), Node("Docs", NodeType.Folder, 0, "Readme"), Node("Readme", NodeType.File, 0),
			Node("Secret", NodeType.Folder, 1, "CaptainBollocks"), Node("CaptainBollocks", NodeType.File, 2), Node("Vault", NodeType.Folder, 3) });
		defs.SetupParents();
		// The test uses one question per level unlocked: the first opens Secret and the second
		// opens CaptainBollocks.
		defs.AddQuestion("SHIP?", "starbug one");
		defs.AddQuestion("CAT?", "the cat is cool");
		var logic = Make<KrytenFileLogic>();
		logic.gameObject.AddComponent<AudioSource>();
		logic.FileDefs = defs;
		logic.BackNode = new KrytensFilesDefinitions.NodeDef { Name = "Back", Type = NodeType.Back };
		logic.LevelPasswordBox = Keypad(false).transform;
		logic.TextBox = TextBox();
		var button = Wire(Make<KrytenFileButton>());
		button.gameObject.AddComponent<Image>();
		// The window builds its entries from this prefab, one button per entry, and Press finds
		// them by their Name text.
		logic.FilePrefab = EngineHost.MakePrefab(button.gameObject).transform;
		Make<AnimSequenceLogic>().KrytenGameLogic = logic;
		var message = Wire(Make<MessageScreenLogic>());
		message.gameObject.SetActive(false);
		// The game opens its messages, such as the access-level refusal, from this prefab.
		GameMaster.instance.MessageScreenPrefab = EngineHost.MakePrefab(message.gameObject).transform;
		return Wire(logic);
	}

	// Presses the entry of that name in the file window.
	static KrytenFileButton Press(KrytenFileLogic logic, string name, bool press = true)
	{
		// The b check skips buttons that are destroyed but still listed. Single requires exactly
		// one entry of that name.
		var button = logic.WindowParent.GetComponentsInChildren<KrytenFileButton>().Single(b => b && b.Name.text == name);
		if (press)
		{
			button.Pressed();
			EngineHost.RunFrame();
		}
		return button;
	}

	[Fact]
	public void KrytenFilesBrowsesUnlocksLevelsAndRestoreEndsTheGame()
	{
		KrytenFileLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.FileSystem, 1, () => logic = KrytenFiles());
		var keypad = logic.LevelPasswordBox.GetComponent<LogonQuestionsLogic>();
		Assert.Equal("C:", logic.Path.text);
		// A locked folder shows the locked image before anyone tries it.
		Assert.Same(logic.LockedImage, Press(logic, "Secret", false).GetComponent<Image>().sprite);
		Press(logic, "Docs");
		Assert.Equal("C:\\Docs", logic.Path.text);
		Press(logic, "Readme");
		Assert.True(logic.TextPanel.gameObject.activeSelf);
		Assert.Equal("Readme TEXT", logic.TextContents.text);
		logic.HideFile();
		Press(logic, "Back");
		Assert.Equal("C:", logic.Path.text);

		Press(logic, "Vault");
		// Vault has AccessLevel 3, and the refusal asks for level 4.
		Assert.Equal("CANNOT UNLOCK FOLDER. REQUIRES ACCESS LEVEL 4.", Object.FindObjectOfType<MessageScreenLogic>().Message.text);
		Press(logic, "Secret");
		// A wrong answer closes the keypad and leaves the window at C:.
		Answer(keypad, "starbug one", right: false);
		Assert.False(keypad.IsActive());
		Assert.Equal("C:", logic.Path.text);
		Press(logic, "Secret");
		Answer(keypad, "starbug one");
		// After the first correct answer the access text reads 2 and Secret opens.
		Assert.Equal("2", logic.AccessLevelText.text);
		Assert.Equal("C:\\Secret", logic.Path.text);

		Press(logic, "CaptainBollocks");
		// Opening the level 2 file asks the second question.
		Assert.Contains("CAT?", keypad.QuestionText.text);
		Answer(keypad, "the cat is cool");
		Assert.Equal("CaptainBollocks TEXT", logic.TextContents.text);
		Assert.True(logic.CaptainBollocksRestore.gameObject.activeSelf);
		// Finishing the restore sequence ends the game and scores it.
		Object.FindObjectOfType<AnimSequenceLogic>().FinishKrytenFiles();
		Assert.True(ResultsShown());
		Assert.Equal(20, Score().EnergyCollected);
		Assert.Equal(4125, Score().PerformanceScore);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LogonQuestionsAskAgainAfterAWrongAnswerAndOpenTheDoorAfterTheLast()
	{
		LogonQuestionsLogic keypad = null;
		Animation door = null;
		EngineHost.BuildScene("Samsara", () =>
		{
			keypad = Keypad(true);
			keypad.TheQuestions.Add(new LogonQuestionsLogic.Questions { Question = "SHIP?", Answer = "STARBUG ONE" });
			keypad.TheQuestions.Add(new LogonQuestionsLogic.Questions { Question = "CAT?", Answer = "THE CAT IS COOL" });
			keypad.Door = Make<DoorLogic>();
			door = Anim(keypad.Door, "SamsaraDoor");
		});
		// One frame lets the keypad show its first question.
		EngineHost.RunFrame();
		Assert.Equal("SECURITY QUESTION 1:\nSHIP?", keypad.QuestionText.text);
		Assert.Equal("S_A_B_G _N_", keypad.AnswerText.text);
		Answer(keypad, "STARBUG ONE", right: false);
		Assert.Equal("SECURITY QUESTION 1:\nSHIP?", keypad.QuestionText.text);
		Answer(keypad, "STARBUG ONE");
		Assert.Equal("SECURITY QUESTION 2:\nCAT?", keypad.QuestionText.text);
		// The door stays shut until the last question is answered.
		Assert.Null(door.LastPlayed);
		Answer(keypad, "THE CAT IS COOL");
		Assert.False(keypad.IsActive());
		Assert.Equal("SamsaraDoor", door.LastPlayed.name);
		Assert.Empty(EngineHost.Exceptions);
	}

	// ---- 26: Fix Kryten ----

	static Transform Clamp(FixKrytenLogic logic, Vector3 at, Vector3 connector)
	{
		var clamp = Make<ClampLogic>();
		// Clamps stand at z = 20, in front of the main camera, so WorldToScreenPoint in DragClamp
		// puts them on the screen.
		clamp.transform.position = at;
		Anim(clamp, "BlackClampShut");
		clamp.KrytenLogic = logic;
		// The connector is the point the clamp must be dragged to.
		clamp.NippleConnector = Make<Transform>();
		clamp.NippleConnector.position = connector;
		return Wire(clamp).transform;
	}

	static FixKrytenLogic FixKryten(float timeLimit)
	{
		// Tagged so that Camera.main, used by DragClamp, finds this camera.
		Make<Camera>().gameObject.tag = "MainCamera";
		var logic = Make<FixKrytenLogic>();
		logic.StageDefs = new[] { new FixKrytenLogic.StageDefinition { TimeLimit = timeLimit, NumNippleShocks = 2 } };
		// One text per step, in the order the test expects them: flaps, red clamp, black clamp,
		// spin, shock, done.
		logic.InstructionalTexts = new[] { "LIFT", "RED", "BLACK", "SPIN", "SHOCK", "DONE" };
		logic.TextBox = TextBox("Stage1");
		logic.LeftFlap = Make<Animation>().transform;
		logic.RightFlap = Make<Animation>().transform;
		logic.RedClamp = Clamp(logic, new Vector3(-3f, -2f, 20f), new Vector3(-1f, 1f, 20f));
		logic.BlackClamp = Clamp(logic, new Vector3(3f, -2f, 20f), new Vector3(1f, 1f, 20f));
		var spin = logic.SpinnyThing = Make<SpinDotLogic>();
		Anim(spin, "SpinnyThingOff");
		Wire(spin).GameLogic = logic;
		var charger = logic.Charger = Wire(Make<NippleCharger>());
		charger.GameLogic = logic;
		// The arrow starts at x = 640, and Charge waits for it to pass 540 on the left or 740 on
		// the right.
		charger.Arrow.position = new Vector3(640f, 100f, 0f);
		charger.ArrowWidth = 0.2f;
		charger.Curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, -1f), new Keyframe(0.75f, 1f), new Keyframe(1f, 0f));
		return Wire(logic);
	}

	// Drags the clamp's handle with the mouse from the clamp to a world point.
	static void DragClamp(Transform clamp, Vector3 to)
	{
		var logic = clamp.GetComponent<ClampLogic>();
		// The drag starts on the clamp's own screen position and ends on the target's.
		Input.mousePosition = Camera.main.WorldToScreenPoint(clamp.position);
		logic.OnStartDrag();
		Input.mousePosition = Camera.main.WorldToScreenPoint(to);
		logic.OnDrag();
		logic.OnEndDrag();
		EngineHost.RunFrame();
	}

	// Turns the dot clockwise round the dial, one drag event per step.
	static void Spin(SpinDotLogic spin, float turns)
	{
		// (640, 460) is the top of a circle of radius 100 round (640, 360). With x from sine and y
		// from cosine, a rising angle moves the mouse clockwise at 0.3 radians per drag event, so
		// half a turn is 11 events.
		Input.mousePosition = new Vector3(640f, 460f, 0f);
		spin.OnDotDragBegin();
		for (float a = 0f; a < turns * 2f * Mathf.PI; a += 0.3f)
		{
			Input.mousePosition = new Vector3(640f + Mathf.Sin(a) * 100f, 360f + Mathf.Cos(a) * 100f, 0f);
			spin.OnDotDrag();
		}
		spin.OnDotDragEnd();
		EngineHost.RunFrame();
	}

	// Taps once the charger's swinging arrow is past the red middle on that side.
	static void Charge(NippleCharger charger, bool left)
	{
		Until(() => left ? charger.Arrow.position.x < 540f : charger.Arrow.position.x > 740f);
		Tap();
		// Waits out the charger's pause after a tap before the next tap.
		EngineHost.RunSeconds(charger.TapWaitTime);
	}

	[Fact]
	public void FixKrytenRunsFlapsClampsSpinAndChargesToTheResults()
	{
		FixKrytenLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.FixKryten, 1, () => logic = FixKryten(60f));
		CloseDialogue(logic.TextBox);
		Assert.Equal("LIFT", logic.InstructionText.text);
		logic.OnTappedLeftFlap();
		logic.OnTappedRightFlap();
		EngineHost.RunFrame();
		Assert.Equal("RED", logic.InstructionText.text);
		// A drag that stops short of the connector at (-1, 1) leaves the step unchanged.
		DragClamp(logic.RedClamp, new Vector3(-1.5f, 0f, 20f));
		Assert.Equal("RED", logic.InstructionText.text);
		DragClamp(logic.RedClamp, new Vector3(-1f, 1f, 20f));
		Assert.Equal("BLACK", logic.InstructionText.text);
		DragClamp(logic.BlackClamp, new Vector3(1f, 1f, 20f));
		Assert.Equal("SPIN", logic.InstructionText.text);

		Spin(logic.SpinnyThing, 0.5f);
		Assert.InRange(logic.SpinnyThing.PowerBar.fillAmount, 0.01f, 0.99f);
		// Ten turns, then one more after that drag has ended. The spin step finishes with its off
		// animation played exactly once.
		Spin(logic.SpinnyThing, 10f);
		Spin(logic.SpinnyThing, 1f);
		Assert.Equal("SHOCK", logic.InstructionText.text);
		Assert.Equal(1, logic.SpinnyThing.GetComponent<Animation>().PlayCount);

		// The stage asks for two shocks, yet the results appear only after four taps, two on each
		// side.
		Charge(logic.Charger, left: true);
		Charge(logic.Charger, left: true);
		Charge(logic.Charger, left: false);
		Assert.False(ResultsShown());
		Charge(logic.Charger, left: false);
		Assert.True(ResultsShown());
		Assert.Equal(4, Score().EnergyCollected);
		Assert.InRange(Score().PerformanceScore, 4000, 5000);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void FixKrytenTimerStartsAfterTheDialogueAndFailsWhenItRunsOut()
	{
		FixKrytenLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.FixKryten, 1, () => logic = FixKryten(2f));
		// Three seconds with the dialogue still open do not count toward the two-second limit.
		EngineHost.RunSeconds(3f);
		CloseDialogue(logic.TextBox);
		// The failed screen comes between 1.8 and 2.1 seconds after the dialogue closes.
		EngineHost.RunSeconds(1.8f);
		Assert.False(FailedShown());
		EngineHost.RunSeconds(0.3f);
		Assert.True(FailedShown());
		Assert.Empty(EngineHost.Exceptions);
	}

	// ---- 27: Karma drive ----

	static KarmaLogic Karma()
	{
		var logic = Make<KarmaLogic>();
		logic.gameObject.AddComponent<AudioSource>();
		// Sequences start two buttons long, with two sequences to repeat, three buttons and two
		// mistakes allowed.
		logic.StageDefs = new[] { new KarmaLogic.KarmaStageDefinition { SequenceLength = 2, NumSequences = 2, NumButtons = 3, IncorrectAnswersAllowed = 2 } };
		logic.IntroTime = 1f;
		logic.TextBox = TextBox("Intro");
		logic.PressedButtonGraphic = Make<Animation>().transform;
		logic.ButtonImages = new[] { NewSprite(), NewSprite(), NewSprite() };
		logic.Buttons = new[] { Make<Transform>(), Make<Transform>(), Make<Transform>() };
		return Wire(logic);
	}

	// Watches the drive light its buttons, one sound each, until it sounds the end of the sequence.
	static List<int> WatchSequence(KarmaLogic logic)
	{
		var sound = logic.GetComponent<AudioSource>();
		var shown = new List<int>();
		int plays = sound.PlayCount;
		Until(() =>
		{
			// A rise in the play count with the show-item or start-sequence sound marks one button
			// shown. The index of the shown sprite in ButtonImages is that button's number. The
			// end-sequence sound stops the watch.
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
		first.ForEach(logic.OnPressedButton);
		var second = WatchSequence(logic);
		// The second sequence is one button longer than the first.
		Assert.Equal(3, second.Count);
		// A wrong first press costs one of the two allowed mistakes. The full sequence entered
		// after it is still accepted, so the wrong press did not move the position on.
		logic.OnPressedButton((second[0] + 1) % 3);
		Assert.Equal("INCORRECT ANSWERS REMAINING: 1", logic.RemainingMistakesText.text);
		second.ForEach(logic.OnPressedButton);
		Assert.True(ResultsShown());
		Assert.Equal(2, Score().EnergyCollected);
		Assert.Equal(3250, Score().PerformanceScore);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void KarmaDriveFailsOnTheLastMistakeAllowed()
	{
		KarmaLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.KarmaDrive, 1, () => logic = Karma());
		var shown = WatchSequence(logic);
		// The first press is right. The next two come where shown[1] is expected, which differs
		// from shown[0], so both are mistakes and the second, the last one allowed, fails the
		// game.
		logic.OnPressedButton(shown[0]);
		logic.OnPressedButton(shown[0]);
		Assert.False(FailedShown());
		logic.OnPressedButton(shown[0]);
		Assert.True(FailedShown());
		Assert.Equal(0, Score().PerformanceScore);
		Assert.Empty(EngineHost.Exceptions);
	}

	// ---- 28: Speakeasy quiz ----

	static SpeakeasyLogic Speakeasy(SpeakeasyLogic.Type type, int questions)
	{
		var data = ScriptableObject.CreateInstance<SpeakeasyQuestions>();
		for (int i = 0; i < questions; i++)
			data.Questions.Add(new SpeakeasyQuestions.Question { Text = "Q" + i, Answers = { "RIGHT", "WRONG", "ALSO WRONG" } });
		data.IntroText.AddRange(new[] { "Welcome", "Answer well" });
		data.CorrectResponses.Add("Yes");
		data.IncorrectResponses.Add("No");
		// One win line per stage. The first test checks the line for stage one.
		data.WinResponses.AddRange(new[] { "Won stage one", "Won stage two" });
		data.LoseResponses.Add("Out!");
		var logic = Make<SpeakeasyLogic>();
		logic.GameType = type;
		logic.Questions = data;
		logic.NumStages = 2;
		logic.Anims = Anim(logic, logic.AnimIntro = "Intro", logic.AnimAnswersIn = "AnswersIn", logic.AnimAnswersOut = "AnswersOut");
		logic.Answers = new[] { Make<Text>(), Make<Text>(), Make<Text>() };
		if (type == SpeakeasyLogic.Type.CatLogic)
		{
			// Cat logic also needs a CommonGameLogic in the scene.
			Wire(Make<CommonGameLogic>());
		}
		return Wire(logic);
	}

	// A click on the screen once the quiz's animation has played out.
	static void Click(SpeakeasyLogic logic)
	{
		// A click is only taken once the running animation has finished.
		Until(() => !logic.Anims.isPlaying);
		Tap();
	}

	static void PassIntro(SpeakeasyLogic logic)
	{
		// The quiz opens with the two intro lines, each closed by a click, before the first
		// question.
		Until(() => logic.QuestionText.text == "Welcome");
		Click(logic);
		Click(logic);
		Assert.StartsWith("Q", logic.QuestionText.text);
	}

	// Presses the answer button showing the right (or a wrong) answer; a click then brings the next question.
	static void Reply(SpeakeasyLogic logic, bool right, bool next = true)
	{
		Until(() => !logic.Anims.isPlaying);
		// (a.text == "RIGHT") == right picks the RIGHT button when right is true, and the first
		// other button when it is false.
		logic.PressedAnswer(System.Array.FindIndex(logic.Answers, a => (a.text == "RIGHT") == right));
		EngineHost.RunFrame();
		if (next)
			Click(logic);
	}

	[Fact]
	public void SpeakeasyNeedsAnswersInARowAndMovesTheStoryOnOnce()
	{
		SpeakeasyLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.Speakeasy, 2, () => logic = Speakeasy(SpeakeasyLogic.Type.Speakeasy, 16));
		PassIntro(logic);
		Reply(logic, true);
		Reply(logic, false);
		// A wrong answer resets the run, and stage one needs 5 right in a row.
		Assert.Equal("CORRECT ANSWERS IN A ROW: 0/5", logic.CorrectRowText.text);
		for (int i = 0; i < 4; i++)
			Reply(logic, true);
		Reply(logic, true, next: false);
		Assert.Equal(25, Score().EnergyCollected);
		Assert.Equal(2250, Score().PerformanceScore);
		Click(logic);
		Assert.Equal("Won stage one", logic.QuestionText.text);
		Click(logic);
		Click(logic);
		// Two clicks after the win line reload the Puzzle scene for stage two, which needs 8 in a
		// row. The story's sequence index stays at 1.
		Until(() => EngineHost.ScenesLoaded.Count(n => n == "Puzzle") == 2);
		EngineHost.RunSeconds(1f);
		Assert.Equal(1, EpisodeManager.instance.StageIndex);
		Assert.Equal(1, EpisodeManager.instance.SequenceIndex);
		Assert.Equal("CORRECT ANSWERS IN A ROW: 0/8", Object.FindObjectOfType<SpeakeasyLogic>().CorrectRowText.text);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SpeakeasyLosesOnWrongAnswersInARowAndRestarts()
	{
		SpeakeasyLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.Speakeasy, 2, () => logic = Speakeasy(SpeakeasyLogic.Type.Speakeasy, 16));
		PassIntro(logic);
		Reply(logic, false);
		Reply(logic, false);
		// Three wrong answers in a row lose the stage, and the next click reloads it at stage 0.
		Reply(logic, false, next: false);
		Click(logic);
		Assert.Equal("Out!", logic.QuestionText.text);
		Click(logic);
		Until(() => EngineHost.ScenesLoaded.Count(n => n == "Puzzle") == 2);
		Assert.Equal(0, EpisodeManager.instance.StageIndex);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void CatLogicGoesThroughEveryQuestionAndFailsOnWrongAnswersInTotal(bool win)
	{
		SpeakeasyLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.CatLogic, 1, () => logic = Speakeasy(SpeakeasyLogic.Type.CatLogic, 3));
		PassIntro(logic);
		Assert.Equal("Q0", logic.QuestionText.text);
		// A winning run answers two right and the last wrong. A losing run answers the first two
		// wrong, and the second wrong answer ends the game with one question left.
		Reply(logic, win);
		Reply(logic, win, next: win);
		if (win)
		{
			// The last question answered wrongly, with a wrong answer to spare, still wins.
			Reply(logic, false, next: false);
			Assert.Equal("INCORRECT ANSWERS REMAINING: 1", logic.CorrectRowText.text);
			Assert.Equal(3833, Score().PerformanceScore);
		}
		// The outcome screen appears between 1.9 and 2.1 seconds after the last answer.
		EngineHost.RunSeconds(1.9f);
		Assert.False(ResultsShown() || FailedShown());
		EngineHost.RunSeconds(0.2f);
		Assert.Equal(win, ResultsShown());
		Assert.Equal(!win, FailedShown());
		Assert.Empty(EngineHost.Exceptions);
	}

	// ---- 29: Starbug controls ----

	static Area NewArea(string title, AreaType type, int buttons)
	{
		return new Area { Title = title, Type = type, Buttons = Enumerable.Range(0, buttons).Select(i => Make<Button>()).ToArray() };
	}

	static StarbugControlsLogic StarbugControls(int instructions = 3, int damage = 10)
	{
		var logic = Make<StarbugControlsLogic>();
		logic.ThemeDefs = EpisodeManager.instance.ThemeDefs;
		// All four stages ask for the same number of instructions, with 5 seconds each and a
		// decrease rate of 0.25.
		logic.Stages = Enumerable.Range(0, 4).Select(i => new StarbugControlsLogic.StageDefinition { InstructionsToComplete = instructions, TimePerInstruction = 5f, TimeDecreaseRate = 0.25f }).ToArray();
		logic.AsteroidHitDamage = damage;
		logic.TextBox = TextBox("1", "2", "3", "4");
		logic.HUDHealth = Wire(Make<HealthHUD>());
		logic.CamShake = Make<CameraShake>();
		logic.PressedButton = Make<Animation>().transform;
		logic.Anims = Anim(logic, "ZoomInLeft", "ZoomInMiddle", "ZoomInRight", "ZoomOutLeft", "ZoomOutMiddle", "ZoomOutRight");
		// Stage 0 treats only console 02 as an array area, and stage 1 adds console 01, as the
		// tests check through ArrayAreas.
		logic.LeftScreenAreas = new[] { NewArea("console 01", AreaType.Array, 2) };
		logic.MiddleScreenAreas = new[] { NewArea("console 02", AreaType.Array, 2), NewArea("power", AreaType.Bar, 1) };
		logic.RightScreenAreas = new[] { NewArea("dots", AreaType.Dots, 1) };
		logic.ArrayInstructions = new[] { "PRESS %NUM% ON %AREA%" };
		logic.BarInstructions = new[] { "FILL %AREA%" };
		logic.DotInstructions = new[] { "TAP %AREA%" };
		logic.NumberTexts = new[] { "ONE", "TWO" };
		logic.Console2Texts = new[] { "ALPHA", "BETA" };
		return Wire(logic);
	}

	// Reads the instruction, taps the screen holding its console to zoom in, and presses the button it names (or another).
	static void FollowInstruction(StarbugControlsLogic logic, bool right = true)
	{
		string text = logic.InstructionalText.text;
		var areas = logic.LeftScreenAreas.Concat(logic.MiddleScreenAreas).Concat(logic.RightScreenAreas).ToList();
		// The instruction ends with the title of its area, which is how the area is found.
		Area area = areas.Single(a => text.EndsWith(a.Title));
		string[] labels = area.Title == "console 02" ? logic.Console2Texts : logic.NumberTexts;
		// In an array area the wanted button is the one whose label stands between spaces in the
		// text, as in PRESS ONE ON console 01. Bar and dot areas have one button.
		Button wanted = area.Buttons[area.Type == AreaType.Array ? System.Array.FindIndex(labels, l => text.Contains(" " + l + " ")) : 0];
		Until(() => !logic.Anims.isPlaying);
		// Taps the left, middle or right part of the screen, at x = 200, 640 or 1100, to zoom in
		// on the screen that holds the area.
		Input.mousePosition = new Vector3(logic.LeftScreenAreas.Contains(area) ? 200f : logic.MiddleScreenAreas.Contains(area) ? 640f : 1100f, 300f, 0f);
		Tap();
		Until(() => !logic.Anims.isPlaying);
		// A wrong press uses the first button of any area that is not the wanted one.
		logic.OnButtonPressed(right ? wanted : areas.SelectMany(a => a.Buttons).First(b => b != wanted));
		EngineHost.RunFrame();
	}

	[Fact]
	public void StarbugControlsFollowsInstructionsWithoutRepeatsToTheResults()
	{
		StarbugControlsLogic logic = null;
		StartSubgame(CommonDefs.EpisodeSubGame.StarbugControls, 1, () => logic = StarbugControls(instructions: 12));
		Assert.Equal(new[] { "console 02" }, logic.ArrayAreas.Select(a => a.Title));
		CloseDialogue(logic.TextBox);
		var seen = new List<string> { logic.InstructionalText.text };
		// A wrong button leaves the instruction unchanged.
		FollowInstruction(logic, right: false);
		Assert.Equal(seen[0], logic.InstructionalText.text);
		for (int i = 0; i < 11; i++)
		{
			FollowInstruction(logic);
			seen.Add(logic.InstructionalText.text);
		}
		Assert.Equal("11", logic.HUDHealth.EnergyText.text);
		// No instruction repeats the one just before it.
		Assert.All(seen.Zip(seen.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
		Assert.False(ResultsShown());
		FollowInstruction(logic);
		Assert.True(ResultsShown());
		Assert.Equal(12, Score().EnergyCollected);
		Assert.Equal(5000, Score().PerformanceScore);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void StarbugControlsLaterStageAddsConsolesAndAsteroidsHitWhileAnInstructionIsOverdue()
	{
		StarbugControlsLogic logic = null;
		// Starts at stage index 1 of two, with asteroid hits of 50.
		StartSubgame(CommonDefs.EpisodeSubGame.StarbugControls, 2, () => logic = StarbugControls(damage: 50), stage: 1);
		Assert.Equal(new[] { "console 01", "console 02" }, logic.ArrayAreas.Select(a => a.Title));
		CloseDialogue(logic.TextBox);
		FollowInstruction(logic);
		// Health is still 100 at 4.65 seconds, and by 4.85 the instruction's timer reads 0.00.
		// While it stays overdue, asteroids hit for 50 each, leaving 50 by 5.95 seconds and 0,
		// with the failed screen, by 8.95.
		EngineHost.RunSeconds(4.65f);
		Assert.Equal("100", logic.HUDHealth.HealthText.text);
		EngineHost.RunSeconds(0.2f);
		Assert.Equal("0.00", logic.TimerText.text);
		EngineHost.RunSeconds(1.1f);
		Assert.Equal("50", logic.HUDHealth.HealthText.text);
		Assert.False(FailedShown());
		EngineHost.RunSeconds(3f);
		Assert.Equal("0", logic.HUDHealth.HealthText.text);
		Assert.True(FailedShown());
		Assert.Empty(EngineHost.Exceptions);
	}
}
