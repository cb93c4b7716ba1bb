using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 30 and 31: in-game dialogue and tutorials.</summary>
public class HelpersTests : EngineTest
{
	static readonly Sprite KrytenFace = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

	static CharacterTextBox.TextBoxSequence Seq(string tag, bool pause, params string[] texts)
	{
		return new CharacterTextBox.TextBoxSequence { Tag = tag, PauseGame = pause, Texts = texts.Select(t => new CharacterTextBox.TextBoxText { Text = t, Command = "", Character = CommonDefs.CharacterName.Kryten, Duration = 1f }).ToArray() };
	}

	static SpeechBox MakeSpeechBox(Transform parent)
	{
		var box = Make<SpeechBox>("SpeechBox", parent);
		box.TheText = Make<Text>("Text", box.transform);
		box.TextTyping = box.gameObject.AddComponent<AudioSource>();
		box.TextSkipped = Make<AudioSource>("Skipped", box.transform);
		box.Character = Make<Image>("Face", box.transform);
		return box;
	}

	// The dialogue object of a level: the blocking speech box and the timed character speech box under it.
	static CharacterTextBox Dialogue(params CharacterTextBox.TextBoxSequence[] sequences)
	{
		var dialogue = Make<CharacterTextBox>("Dialogue");
		dialogue.Sequences = sequences;
		dialogue.Characters = ScriptableObject.CreateInstance<CharacterDefinitions>();
		dialogue.Characters.SpeechBoxImages = new[] { new CharacterDefinitions.CharacterImage { Character = CommonDefs.CharacterName.Kryten, ImageSources = new[] { KrytenFace } } };
		dialogue.TextBox = MakeSpeechBox(dialogue.transform);
		dialogue.SpeechBoxObj = Make<CharacterSpeechBox>("CharacterSpeechBox", dialogue.transform);
		dialogue.SpeechBoxObj.SpeechText = Make<Text>("Text", dialogue.SpeechBoxObj.transform);
		dialogue.SpeechBoxObj.Character = Make<Image>("Face", dialogue.SpeechBoxObj.transform);
		dialogue.SpeechBoxObj.gameObject.AddComponent<Animation>().AddClip(new AnimationClip("SpeechBoxOpen", 0.5f), "SpeechBoxOpen");
		return dialogue;
	}

	[Fact]
	public void BlockingDialogueTypesInRealTimeWhilePausedAndContinueSkipsThenMovesOn()
	{
		CharacterTextBox dialogue = null;
		EngineHost.BuildScene("Level", () => dialogue = Dialogue(Seq("Intro", true, "Hello, sir.", "Smeg.")));
		EngineHost.RunFrame();
		dialogue.StartSequence("Intro", 0.5f);
		EngineHost.RunSeconds(0.4f);
		Assert.False(dialogue.TextBox.gameObject.activeSelf);
		EngineHost.RunSeconds(0.2f);
		Assert.True(dialogue.TextBox.gameObject.activeSelf);
		Assert.True(dialogue.IsActivated());
		Assert.Equal(0f, Time.timeScale);
		Assert.Same(KrytenFace, dialogue.TextBox.Character.sprite);
		int typed = dialogue.TextBox.TheText.text.IndexOf("<color=#00000000>");
		EngineHost.RunFrames(6);
		Assert.True(dialogue.TextBox.TheText.text.IndexOf("<color=#00000000>") > typed);
		dialogue.OnPressedContinue();
		EngineHost.RunFrame();
		Assert.Equal("Hello, sir.", dialogue.TextBox.TheText.text);
		dialogue.OnPressedContinue();
		EngineHost.RunSeconds(1f);
		Assert.Equal("Smeg.", dialogue.TextBox.TheText.text);
		dialogue.OnPressedContinue();
		Assert.False(dialogue.TextBox.gameObject.activeSelf);
		Assert.False(dialogue.IsActivated());
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void NonblockingDialogueStartedByTriggerShowsEachTextForItsDuration()
	{
		CharacterTextBox dialogue = null;
		CharacterTextboxTrigger trigger = null;
		Collider player = null;
		EngineHost.BuildScene("Level", () =>
		{
			dialogue = Dialogue(Seq("Intro", false, "Hello"), Seq("Door", false, "A door.", "Open it."));
			trigger = Make<BoxCollider>("Trigger").gameObject.AddComponent<CharacterTextboxTrigger>();
			trigger.TextBox = dialogue;
			trigger.Tag = "Door";
			trigger.StartDelay = 0.25f;
			trigger.BoxType = CharacterTextBox.Type.Nonblocking;
			player = Make<BoxCollider>("Player");
			player.tag = "Player";
		});
		EngineHost.RunFrame();
		EngineHost.Trigger(trigger.GetComponent<Collider>(), player);
		EngineHost.RunFrame();
		Assert.False(trigger);
		EngineHost.RunSeconds(0.3f);
		CharacterSpeechBox box = dialogue.SpeechBoxObj;
		Assert.True(box.gameObject.activeSelf);
		Assert.Equal("A door.", box.SpeechText.text);
		Assert.Equal("SpeechBoxOpen", box.GetComponent<Animation>().LastPlayed.name);
		Assert.True(dialogue.IsNonblockingActivated());
		Assert.False(dialogue.IsActivated());
		EngineHost.RunSeconds(1f);
		Assert.Equal("Open it.", box.SpeechText.text);
		EngineHost.RunSeconds(1f);
		Assert.False(box.gameObject.activeSelf);
		Assert.False(dialogue.IsNonblockingActivated());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DialogueCommandsAndAnimationsHandOnToTheNextSequence()
	{
		CharacterTextBox dialogue = null;
		AnimSequenceLogic events = null;
		var clip = new AnimationClip("KrytenWalks", 2f);
		EngineHost.BuildScene("Level", () =>
		{
			dialogue = Dialogue(Seq("Walk", true, "Watch this."), Seq("Door", false, ""));
			dialogue.Sequences[0].Texts[0].TriggerAnim = Make<Animation>("Kryten");
			dialogue.Sequences[0].Texts[0].AnimClip = clip;
			dialogue.Sequences[1].Texts[0].Command = "ActivateObject";
			dialogue.ObjectReference = new GameObject("Door");
			dialogue.ObjectReference.SetActive(false);
			events = Make<AnimSequenceLogic>();
		});
		EngineHost.RunFrame();
		dialogue.StartSequence("Walk", 0f);
		EngineHost.RunFrame();
		dialogue.OnPressedContinue();
		EngineHost.RunFrame();
		dialogue.OnPressedContinue();
		Assert.Same(clip, dialogue.Sequences[0].Texts[0].TriggerAnim.LastPlayed);
		Assert.False(dialogue.TextBox.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		// The clip's animation event asks for the next sequence after its own delay.
		events.TriggerNextCharacterNextSpeechBox(0.25f);
		Assert.True(dialogue.IsActivated());
		EngineHost.RunSeconds(0.3f);
		Assert.True(dialogue.ObjectReference.activeSelf);
		Assert.False(dialogue.TextBox.gameObject.activeSelf);
		Assert.False(dialogue.IsActivated());
		Assert.Empty(EngineHost.Exceptions);
	}

	static void Until(System.Func<bool> done, float seconds = 10f)
	{
		for (float t = 0f; t < seconds && !done(); t += 1f / 30f)
			EngineHost.RunFrame(1f / 30f);
		Assert.True(done());
	}

	// Boots the game and goes to the ship screen, whose Kryten tutorial has the given texts.
	static TutorialKrytenLogic ShipScreen(params TutorialKrytenLogic.TutorialText[] texts)
	{
		TutorialKrytenLogic tutorial = null;
		EngineHost.BuildScene("Main", FirstScene.Build);
		EngineHost.RegisterScene("ShipScreen", () =>
		{
			var screen = Make<UIShipScreen>("ShipScreen");
			screen.ThemeDefs = EpisodeManager.instance.ThemeDefs;
			screen.EpisodeName = Make<Text>("EpisodeName", screen.transform);
			screen.LeaderbaordsIcon = new GameObject("Leaderboards").transform;
			tutorial = Make<TutorialKrytenLogic>("KrytenTutorial", screen.transform);
			tutorial.gameObject.AddComponent<Animation>();
			tutorial.TextBox = MakeSpeechBox(tutorial.transform);
			tutorial.VOAudioSource = Make<AudioSource>("VO", tutorial.transform);
			tutorial.SkipButton = new GameObject("Skip").transform;
			tutorial.SkipButton.SetParent(tutorial.transform);
			tutorial.TutTexts = texts;
			tutorial.gameObject.SetActive(false);
			screen.KrytenTutorial = tutorial.transform;
		});
		Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "StartupLogos");
		GameMaster.instance.StartGame();
		Until(() => tutorial != null);
		EngineHost.RunFrame();
		return tutorial;
	}

	[Fact]
	public void KrytenTutorialStepsThroughItsTextsOnTheShipScreenAndSavesThatItIsDone()
	{
		var wave = new AnimationClip("Wave", 1f);
		TutorialKrytenLogic tutorial = ShipScreen(new TutorialKrytenLogic.TutorialText { Text = "Welcome aboard, sir.", Anim = wave, Audio = new AudioClip("Hello", 1f) },
			new TutorialKrytenLogic.TutorialText { Text = "Press play." });
		Assert.True(tutorial.gameObject.activeSelf);
		EngineHost.RunSeconds(1.1f);
		Assert.True(tutorial.TextBox.gameObject.activeSelf);
		Assert.Same(wave, tutorial.GetComponent<Animation>().LastPlayed);
		Assert.Equal("Hello", tutorial.VOAudioSource.clip.name);
		tutorial.OnPressedContinue();
		EngineHost.RunFrame();
		Assert.Equal("Welcome aboard, sir.", tutorial.TextBox.TheText.text);
		Assert.False(PlayerPrefs.HasKey("CompletedTutorial"));
		tutorial.OnPressedContinue();
		EngineHost.RunSeconds(1f);
		Assert.Equal("Press play.", tutorial.TextBox.TheText.text);
		Assert.False(tutorial.SkipButton.gameObject.activeSelf);
		PlayerPrefs.Reload();
		Assert.Equal(1, PlayerPrefs.GetInt("CompletedTutorial"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The tutorial box prefab: inactive, kept out of the scene.
	static Transform BoxPrefab()
	{
		var go = new GameObject("TutorialBox");
		go.SetActive(false);
		go.AddComponent<TutorialBox>().TutorialText = Make<Text>("Text", go.transform);
		return EngineHost.MakePrefab(go).transform;
	}

	[Fact]
	public void TutorialLogicShowsItsBoxAfterTheDelayOrOnEntryAndTheBoxClosesWhenItsTimeRunsOut()
	{
		TutorialLogic fromStart = null, triggered = null;
		Collider player = null;
		EngineHost.BuildScene("Level", () =>
		{
			fromStart = Make<TutorialLogic>("FromStart");
			fromStart.TutorialBoxPrefab = BoxPrefab();
			fromStart.TutorialText = "Tap to fire";
			fromStart.TutorialTime = 2f;
			triggered = Make<BoxCollider>("Zone").gameObject.AddComponent<TutorialLogic>();
			triggered.Type = TutorialLogic.TutType.Triggered;
			triggered.TutorialBoxPrefab = fromStart.TutorialBoxPrefab;
			triggered.TutorialText = "Duck";
			player = Make<BoxCollider>("Player");
			triggered.TriggerObject = player.transform;
		});
		EngineHost.RunSeconds(0.9f);
		Assert.Null(Object.FindObjectOfType<TutorialBox>());
		EngineHost.RunSeconds(0.2f);
		Assert.Equal("Tap to fire", Object.FindObjectOfType<TutorialBox>().TutorialText.text);
		EngineHost.RunSeconds(2f);
		Assert.Null(Object.FindObjectOfType<TutorialBox>());
		EngineHost.Trigger(triggered.GetComponent<Collider>(), Make<BoxCollider>("Rock"));
		Assert.Null(Object.FindObjectOfType<TutorialBox>());
		EngineHost.Trigger(triggered.GetComponent<Collider>(), player);
		Assert.Equal("Duck", Object.FindObjectOfType<TutorialBox>().TutorialText.text);
		EngineHost.RunSeconds(5f);
		Assert.Null(Object.FindObjectOfType<TutorialBox>());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void GameMasterShowsOneTutorialBoxAtATime()
	{
		EngineHost.BuildScene("Main", FirstScene.Build);
		EngineHost.RunFrame();
		GameMaster.instance.TutorialBoxPrefab = BoxPrefab();
		GameMaster.instance.ShowTutorialBox("Swipe to steer", 1f);
		GameMaster.instance.ShowTutorialBox("Ignored", 1f);
		Assert.Single(Object.FindObjectsOfType<TutorialBox>());
		Assert.Equal("Swipe to steer", Object.FindObjectOfType<TutorialBox>().TutorialText.text);
		EngineHost.RunSeconds(1.1f);
		Assert.Null(Object.FindObjectOfType<TutorialBox>());
		GameMaster.instance.ShowTutorialBox("Again", 1f);
		Assert.Equal("Again", Object.FindObjectOfType<TutorialBox>().TutorialText.text);
	}

	[Fact]
	public void TutorialHUDShowsItsHintAfterStartTimeAndHidesAfterATapAndShowTime()
	{
		TutorialHUD hud = null;
		var clips = new[] { new AnimationClip("TapFire", 1f), new AnimationClip("MoveTurn", 1f) };
		EngineHost.BuildScene("Level", () =>
		{
			Make<CommonGameLogic>();
			hud = Make<TutorialHUD>("HUD");
			hud.gameObject.AddComponent<Animation>();
			hud.Type = TutorialHUD.TutType.MoveTurn;
			hud.Clips = clips;
			hud.TutGroups = new[] { Make<CanvasGroup>("TapFire", hud.transform), Make<CanvasGroup>("MoveTurn", hud.transform) };
			hud.LockControlsUntilDone = true;
		});
		CanvasGroup group = hud.TutGroups[1];
		EngineHost.RunSeconds(1.9f);
		Assert.False(group.gameObject.activeSelf);
		Assert.False(CommonGameLogic.instance.CanUpdate());
		EngineHost.RunSeconds(0.2f);
		Assert.True(group.gameObject.activeSelf);
		Assert.Same(clips[1], hud.GetComponent<Animation>().LastPlayed);
		Assert.InRange(group.alpha, 0.05f, 0.5f);
		Input.SetMouseButton(0, true);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(1f, group.alpha);
		EngineHost.RunSeconds(2f);
		Assert.True(group.gameObject.activeSelf);
		Assert.False(CommonGameLogic.instance.CanUpdate());
		EngineHost.RunSeconds(1f);
		Assert.False(group.gameObject.activeSelf);
		Assert.True(CommonGameLogic.instance.CanUpdate());
		Assert.Empty(EngineHost.Exceptions);
	}
}
