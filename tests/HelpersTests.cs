/*
 * Drives game components through EngineHost: each test builds a scene, wires components by hand
 * with Make, steps frames or seconds, then asserts on visible state such as active flags, text,
 * time scale, played clips, positions and colours. HelpersTests covers blocking and nonblocking
 * dialogue, the ship-screen Kryten tutorial, tutorial boxes and the tutorial HUD.
 * SceneHelpersTests covers followers, camera and ship controls, posers, looping particles, damage
 * tinting and pushable bodies. Most dialogue and tutorial tests end by checking that
 * EngineHost.Exceptions is empty, so an error thrown inside a frame fails the test even when the
 * asserted state looks right.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 30 and 31: in-game dialogue and tutorials.</summary>
public class HelpersTests : EngineTest
{
	/// <summary>
	/// A 1x1 sprite shared by every dialogue built here; Assert.Same against it proves the face
	/// shown came from the character definitions.
	/// </summary>
	static readonly Sprite KrytenFace = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

	/// <summary>
	/// Every text is Kryten's, has an empty command and lasts 1 second; that duration is why the
	/// nonblocking test sees the next text after RunSeconds(1f) and a closed box after another
	/// second.
	/// </summary>
	static CharacterTextBox.TextBoxSequence Seq(string tag, bool pause, params string[] texts)
	{
		return new CharacterTextBox.TextBoxSequence { Tag = tag, PauseGame = pause, Texts = texts.Select(t => new CharacterTextBox.TextBoxText { Text = t, Command = "", Character = CommonDefs.CharacterName.Kryten, Duration = 1f }).ToArray() };
	}

	/// <summary>
	/// The typing sound sits on the box itself while the skipped sound is a child; the dialogue and
	/// the Kryten tutorial both use this layout.
	/// </summary>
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
		// Maps Kryten to KrytenFace, the only character any sequence here uses.
		dialogue.Characters.SpeechBoxImages = new[] { new CharacterDefinitions.CharacterImage { Character = CommonDefs.CharacterName.Kryten, ImageSources = new[] { KrytenFace } } };
		dialogue.TextBox = MakeSpeechBox(dialogue.transform);
		dialogue.SpeechBoxObj = Make<CharacterSpeechBox>("CharacterSpeechBox", dialogue.transform);
		dialogue.SpeechBoxObj.SpeechText = Make<Text>("Text", dialogue.SpeechBoxObj.transform);
		dialogue.SpeechBoxObj.Character = Make<Image>("Face", dialogue.SpeechBoxObj.transform);
		// The clip is registered under SpeechBoxOpen because the nonblocking test expects that
		// name to be the last one played when the box opens.
		dialogue.SpeechBoxObj.gameObject.AddComponent<Animation>().AddClip(new AnimationClip("SpeechBoxOpen", 0.5f), "SpeechBoxOpen");
		return dialogue;
	}

	[Fact]
	public void BlockingDialogueTypesInRealTimeWhilePausedContinueSkipsThenMovesOnAndItsAnimationHandsOn()
	{
		CharacterTextBox dialogue = null;
		var clip = new AnimationClip("KrytenWalks", 2f);
		EngineHost.BuildScene("Level", () =>
		{
			// Intro pauses the game and has two texts; Door does not pause and has one empty text,
			// used only to carry a command.
			dialogue = Dialogue(Seq("Intro", true, "Hello, sir.", "Smeg."), Seq("Door", false, ""));
			dialogue.Sequences[0].Texts[1].TriggerAnim = Make<Animation>("Kryten");
			dialogue.Sequences[0].Texts[1].AnimClip = clip;
			dialogue.Sequences[1].Texts[0].Command = "ActivateObject";
			// The object starts inactive, so its activeSelf at the end proves the ActivateObject
			// command ran.
			dialogue.ObjectReference = new GameObject("Door");
			dialogue.ObjectReference.SetActive(false);
			Make<AnimSequenceLogic>();
		});
		EngineHost.RunFrame();
		// The start delay is 0.5 s: at 0.4 s the box is still hidden, and at 0.6 s it is shown.
		dialogue.StartSequence("Intro", 0.5f);
		EngineHost.RunSeconds(0.4f);
		Assert.False(dialogue.TextBox.gameObject.activeSelf);
		EngineHost.RunSeconds(0.2f);
		Assert.True(dialogue.IsActivated());
		// The game is paused while the box is up, yet the next steps still see typing advance, so
		// typing runs on real time.
		Assert.Equal(0f, Time.timeScale);
		Assert.Same(KrytenFace, dialogue.TextBox.Character.sprite);
		// Untyped characters sit after a transparent colour tag; the tag's index moving right
		// after six frames means more characters were revealed.
		int typed = dialogue.TextBox.TheText.text.IndexOf("<color=#00000000>");
		EngineHost.RunFrames(6);
		Assert.True(dialogue.TextBox.TheText.text.IndexOf("<color=#00000000>") > typed);
		// The first continue while typing completes the text at once, with no tags left.
		dialogue.OnPressedContinue();
		EngineHost.RunFrame();
		Assert.Equal("Hello, sir.", dialogue.TextBox.TheText.text);
		dialogue.OnPressedContinue();
		// The second text is fully typed within a second of real time, although timeScale is still
		// 0.
		EngineHost.RunSeconds(1f);
		Assert.Equal("Smeg.", dialogue.TextBox.TheText.text);
		// Continue on the last text ends the sequence: the text's clip plays on its TriggerAnim,
		// the box hides and timeScale returns to 1.
		dialogue.OnPressedContinue();
		Assert.Same(clip, dialogue.Sequences[0].Texts[1].TriggerAnim.LastPlayed);
		Assert.False(dialogue.TextBox.gameObject.activeSelf);
		Assert.False(dialogue.IsActivated());
		Assert.Equal(1f, Time.timeScale);
		// The clip's animation event asks for the next sequence after its own delay: a command opening the door.
		Object.FindObjectOfType<AnimSequenceLogic>().TriggerNextCharacterNextSpeechBox(0.25f);
		// 0.3 s is just past the 0.25 s delay; the Door command runs without showing the box.
		EngineHost.RunSeconds(0.3f);
		Assert.True(dialogue.ObjectReference.activeSelf);
		Assert.False(dialogue.TextBox.gameObject.activeSelf);
		Assert.False(dialogue.IsActivated());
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
			dialogue = Dialogue(Seq("Door", false, "A door.", "Open it."));
			trigger = Make<BoxCollider>("Trigger").gameObject.AddComponent<CharacterTextboxTrigger>();
			trigger.TextBox = dialogue;
			trigger.Tag = "Door";
			trigger.StartDelay = 0.25f;
			trigger.BoxType = CharacterTextBox.Type.Nonblocking;
			player = Make<BoxCollider>("Player");
			// Tagged Player so the trigger accepts this collider.
			player.tag = "Player";
		});
		EngineHost.RunFrame();
		EngineHost.Trigger(trigger.GetComponent<Collider>(), player);
		EngineHost.RunFrame();
		// Unity's bool conversion is false for a destroyed object, so the trigger is gone a frame
		// after firing, so it fires once.
		Assert.False(trigger);
		// 0.3 s passes the trigger's 0.25 s StartDelay.
		EngineHost.RunSeconds(0.3f);
		CharacterSpeechBox box = dialogue.SpeechBoxObj;
		Assert.True(box.gameObject.activeSelf);
		Assert.Equal("A door.", box.SpeechText.text);
		Assert.Equal("SpeechBoxOpen", box.GetComponent<Animation>().LastPlayed.name);
		// Each text stays for its 1 s Duration, then the next replaces it; after the last one the
		// box closes.
		EngineHost.RunSeconds(1f);
		Assert.Equal("Open it.", box.SpeechText.text);
		EngineHost.RunSeconds(1f);
		Assert.False(box.gameObject.activeSelf);
		Assert.False(dialogue.IsNonblockingActivated());
		Assert.Empty(EngineHost.Exceptions);
	}

	// Boots the game and goes to the ship screen, whose Kryten tutorial has the given texts.
	static TutorialKrytenLogic ShipScreen(params TutorialKrytenLogic.TutorialText[] texts)
	{
		TutorialKrytenLogic tutorial = null;
		// The main scene boots the game; the ShipScreen builder below runs only when the game
		// loads that scene.
		EngineHost.BuildScene("Main", FirstScene.Build);
		EngineHost.RegisterScene("ShipScreen", () =>
		{
			var screen = Make<UIShipScreen>("ShipScreen");
			screen.ThemeDefs = EpisodeManager.instance.ThemeDefs;
			screen.EpisodeName = Make<Text>("EpisodeName", screen.transform);
			screen.LeaderbaordsIcon = Make<Transform>("Leaderboards");
			tutorial = Make<TutorialKrytenLogic>("KrytenTutorial", screen.transform);
			tutorial.gameObject.AddComponent<Animation>();
			tutorial.TextBox = MakeSpeechBox(tutorial.transform);
			tutorial.VOAudioSource = Make<AudioSource>("VO", tutorial.transform);
			tutorial.SkipButton = Make<Transform>("Skip", tutorial.transform);
			tutorial.TutTexts = texts;
			// Starts inactive and is handed to the screen through KrytenTutorial.
			tutorial.gameObject.SetActive(false);
			screen.KrytenTutorial = tutorial.transform;
		});
		// StartGame is called only once the StartupLogos scene is active.
		Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "StartupLogos");
		GameMaster.instance.StartGame();
		// tutorial is assigned only inside the ShipScreen builder, so this waits for that scene to
		// load.
		Until(() => tutorial != null);
		EngineHost.RunFrame();
		return tutorial;
	}

	/// <summary>
	/// Runs once with the name keyboard confirmed and once with it cancelled.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void KrytenTutorialStepsThroughItsTextsOnTheShipScreenAsksTheNameAndSavesThatItIsDone(bool cancel)
	{
		var wave = new AnimationClip("Wave", 1f);
		TutorialKrytenLogic tutorial = ShipScreen(new TutorialKrytenLogic.TutorialText { Text = "Welcome aboard, sir.", Anim = wave, Audio = new AudioClip("Hello", 1f) },
			new TutorialKrytenLogic.TutorialText { Text = "Your name, sir?", Command = "EnterName" }, new TutorialKrytenLogic.TutorialText { Text = "Press play." });
		// After 1.1 s the first text is up with its wave animation and its Hello voice clip.
		EngineHost.RunSeconds(1.1f);
		Assert.True(tutorial.TextBox.gameObject.activeSelf);
		Assert.Same(wave, tutorial.GetComponent<Animation>().LastPlayed);
		Assert.Equal("Hello", tutorial.VOAudioSource.clip.name);
		// The first continue completes the typing; the second moves to the name text, whose
		// EnterName command opens the keyboard.
		tutorial.OnPressedContinue();
		EngineHost.RunFrame();
		tutorial.OnPressedContinue();
		EngineHost.RunSeconds(1f);
		// Continue waits while the name keyboard is open.
		tutorial.OnPressedContinue();
		Assert.Equal("Your name, sir?", tutorial.TextBox.TheText.text);
		// CompletedTutorial is not saved before the last text.
		Assert.False(PlayerPrefs.HasKey("CompletedTutorial"));
		TouchScreenKeyboard.LastOpened.text = "Dave";
		// The device reports a cancelled keyboard as done too; a cancelled name is not taken.
		TouchScreenKeyboard.LastOpened.done = true;
		TouchScreenKeyboard.LastOpened.wasCanceled = cancel;
		EngineHost.RunSeconds(1f);
		Assert.Equal("Press play.", tutorial.TextBox.TheText.text);
		// The typed name reaches the server query as typeName only when the keyboard was not
		// cancelled; with no query LastQuery is null and so is the result.
		Assert.Equal(cancel ? null : "Dave", GameServerStandIn.LastQuery?["typeName"]);
		// The skip button is hidden on the last text.
		Assert.False(tutorial.SkipButton.gameObject.activeSelf);
		tutorial.OnPressedContinue(); // past the last line: the box stays, nothing more is read
		Assert.Equal("Press play.", tutorial.TextBox.TheText.text);
		// Reloaded before reading, so the check is on the stored value.
		PlayerPrefs.Reload();
		Assert.Equal(1, PlayerPrefs.GetInt("CompletedTutorial"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The tutorial box prefab: inactive, kept out of the scene.
	static Transform BoxPrefab()
	{
		// Inactive, so FindObjectOfType, which skips inactive objects, counts only shown copies
		// and never the template.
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
			// No Type is set, so the default applies: the box appears about one second after start
			// (none at 0.9 s, one at 1.1 s) and lasts TutorialTime, 2 s.
			fromStart = Make<TutorialLogic>("FromStart");
			fromStart.TutorialBoxPrefab = BoxPrefab();
			fromStart.TutorialText = "Tap to fire";
			fromStart.TutorialTime = 2f;
			// Triggered tutorials react only to their TriggerObject; the Rock entering below shows
			// nothing.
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
		// The player entering shows the box at once, with no delay; without a TutorialTime it is
		// still gone within 5 s.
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
		// Dropped because a box is already showing; Single would throw if a second box existed.
		GameMaster.instance.ShowTutorialBox("Ignored", 1f);
		Assert.Equal("Swipe to steer", Object.FindObjectsOfType<TutorialBox>().Single().TutorialText.text);
		// The box closes after its 1 s.
		EngineHost.RunSeconds(1.1f);
		Assert.Null(Object.FindObjectOfType<TutorialBox>());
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
			// MoveTurn selects index 1 in both Clips and TutGroups.
			hud.Type = TutorialHUD.TutType.MoveTurn;
			hud.Clips = clips;
			hud.TutGroups = new[] { Make<CanvasGroup>("TapFire", hud.transform), Make<CanvasGroup>("MoveTurn", hud.transform) };
			// Controls stay locked from the start until the hint is done, checked by CanUpdate.
			hud.LockControlsUntilDone = true;
		});
		CanvasGroup group = hud.TutGroups[1];
		EngineHost.RunSeconds(1.9f);
		Assert.False(group.gameObject.activeSelf);
		Assert.False(CommonGameLogic.instance.CanUpdate());
		EngineHost.RunSeconds(0.2f);
		// The hint appears at about 2 s and starts faded, its alpha rising from near 0.
		Assert.True(group.gameObject.activeSelf);
		Assert.Same(clips[1], hud.GetComponent<Animation>().LastPlayed);
		Assert.InRange(group.alpha, 0.05f, 0.5f);
		// The mouse button stays held from here on and counts as the tap.
		Input.SetMouseButton(0, true);
		EngineHost.RunSeconds(0.5f);
		// After the tap the alpha reaches 1 within 0.5 s.
		Assert.Equal(1f, group.alpha);
		EngineHost.RunSeconds(2f);
		Assert.True(group.gameObject.activeSelf);
		Assert.False(CommonGameLogic.instance.CanUpdate());
		// The hint stays up through 4.6 s and is hidden by 5.6 s, and then controls unlock.
		EngineHost.RunSeconds(1f);
		Assert.False(group.gameObject.activeSelf);
		Assert.True(CommonGameLogic.instance.CanUpdate());
		Assert.Empty(EngineHost.Exceptions);
	}
}

/// <summary>Job 32: camera and scene helpers, each on its transform, renderer or body over frames.</summary>
public class SceneHelpersTests : EngineTest
{
	/// <summary>
	/// Makes a component on a new object placed at the given world position.
	/// </summary>
	static T At<T>(float x, float y, float z) where T : Component
	{
		T c = Make<T>();
		c.transform.position = new Vector3(x, y, z);
		return c;
	}

	/// <summary>
	/// Passes when the transform is within the tolerance of the point; the default is 0.05 units.
	/// </summary>
	static void Near(float x, float y, float z, Transform actual, float within = 0.05f)
	{
		Assert.InRange(Vector3.Distance(new Vector3(x, y, z), actual.position), 0f, within);
	}

	[Fact]
	public void FollowersTurnAndMoveWithWhatTheyFollow()
	{
		CameraPan pan = null;
		Billboard board = null;
		SmoothLookAt look = null;
		WireFollow wire = null;
		Camera cam = null;
		LineRenderer line = null;
		EngineHost.BuildScene("Level", () =>
		{
			pan = Make<CameraPan>();
			// The pan turns 90 degrees per second about y; after 5 s its angle equals 90 times the
			// elapsed time, wrapped to 360.
			pan.RotateSpeed = 90f;
			cam = Make<Camera>();
			cam.tag = "MainCamera";
			board = Make<Billboard>();
			look = Make<SmoothLookAt>();
			look.Target = At<Transform>(10f, 0f, 0f);
			wire = At<WireFollow>(0f, 2f, 0f);
			wire.Target = At<Transform>(0f, 0f, 0f);
			var renderer = Make<WireRenderer>();
			line = renderer.gameObject.AddComponent<LineRenderer>();
			line.enabled = false;
			renderer.PointsParent = At<Transform>(1f, 1f, 1f);
			// SetParent keeps world positions by default, so the target stays at (10, 0, 0) and
			// the wire at (0, 2, 0) under PointsParent.
			look.Target.SetParent(renderer.PointsParent);
			wire.transform.SetParent(renderer.PointsParent);
		});
		cam.transform.rotation = Quaternion.Euler(10f, 40f, 0f);
		EngineHost.RunFrame();
		Assert.True(board.transform.rotation == cam.transform.rotation);
		// One frame turns the looker only part way toward the target at +x, between 1 and 20
		// degrees.
		Assert.InRange(look.transform.eulerAngles.y, 1f, 20f);
		wire.Target.position = new Vector3(5f, 0f, 0f);
		EngineHost.RunFrame();
		// The wire moves toward its target gradually, not in one frame, and after 5 s sits above
		// it at its own height of 2.
		Assert.InRange(wire.transform.position.x, 0.01f, 1f);
		EngineHost.RunSeconds(5f);
		Assert.Equal(90f * Time.time % 360f, pan.transform.eulerAngles.y, 0);
		Assert.InRange(Vector3.Distance(Vector3.right, look.transform.forward), 0f, 0.01f);
		Near(5f, 2f, 0f, wire.transform);
		Assert.True(line.enabled);
		// The line is enabled and runs through PointsParent's children in order: the look target
		// first, then the wire.
		Assert.Equal(new[] { new Vector3(10f, 0f, 0f), wire.transform.position }, new[] { line.GetPosition(0), line.GetPosition(1) });
	}

	[Fact]
	public void RotateCameraControlTurnsWithTheAxisAtMostMaxSpeedAndDamps()
	{
		RotateCameraControl control = null;
		EngineHost.BuildScene("Level", () => { control = Make<RotateCameraControl>(); control.MaxSpeed = 30f; });
		Input.SetAxis("Horizontal", 1f);
		EngineHost.RunSeconds(1f);
		// Full axis for 1 s turns exactly MaxSpeed, 30 degrees.
		Assert.Equal(30f, control.transform.eulerAngles.y, 0);
		Input.SetAxis("Horizontal", 0f);
		EngineHost.RunSeconds(1f);
		// On release the turn carries on while damping, ending 10 to 30 degrees further.
		Assert.InRange(control.transform.eulerAngles.y, 40f, 60f);
	}

	[Fact]
	public void ShipControlsMoveTheTargetWithinTheirClampsAndTheShipTrailsIt()
	{
		ShipPositionalControl positional = null;
		ShipRotationalControl rotational = null;
		EngineHost.BuildScene("Level", () =>
		{
			positional = Make<ShipPositionalControl>();
			positional.Target = At<Transform>(1f, 1f, 5f);
			rotational = Make<ShipRotationalControl>();
			rotational.SpeedX = 90f;
			rotational.GameCamera = At<Transform>(0f, 0f, 0f);
			rotational.Target = At<Transform>(0f, 0f, 10f);
			rotational.TheShip = At<Transform>(0f, 1f, 5f);
		});
		Input.SetAxis("Vertical", 1f);
		EngineHost.RunSeconds(0.2f);
		// Full vertical axis raises the target to y 3 within 0.2 s.
		Near(1f, 3f, 5f, positional.Target);
		Input.SetAxis("Horizontal", 1f);
		EngineHost.RunSeconds(1f);
		Input.SetAxis("Horizontal", 0f);
		EngineHost.RunSeconds(3f);
		Near(1f, 1f, 5f, positional.Target, 3.01f);
		// A second of full horizontal axis at SpeedX 90 swings the target a quarter turn about the
		// camera, from +z to +x.
		Near(10f, 3f, 0f, rotational.Target, 0.1f);
		// The ship stays one unit above the target and ends about halfway from x 0 to the target's
		// x of 10.
		Assert.InRange(rotational.TheShip.position.y - rotational.Target.position.y, 0.99f, 1.01f);
		Assert.InRange(rotational.TheShip.position.x, 4.5f, 5.5f);
	}

	[Fact]
	public void PosersAndLoopingParticlesAnimateOverFrames()
	{
		Animation anims = null;
		Animator animator = null;
		LoopParticles loop = null;
		Light light = null;
		EngineHost.BuildScene("Level", () =>
		{
			var poser = Make<SkeletonPoser>();
			anims = poser.gameObject.AddComponent<Animation>();
			anims.AddClip(new AnimationClip("Pose1"), "Pose1");
			anims.AddClip(new AnimationClip("Pose2"), "Pose2");
			// PoseIndex 2 plays the clip named Pose2.
			poser.PoseIndex = 2;
			animator = Make<Animator>();
			animator.gameObject.AddComponent<IdleCharacter>();
			loop = Make<LoopParticles>();
			loop.LoopTime = 2f;
			loop.Particles = loop.gameObject.AddComponent<ParticleSystem>();
			loop.Particles.loop = false;
			// A one-shot system of 1 s replayed every LoopTime of 2 s: stopped with the light at 0
			// at 1.5 s, playing for the second time with the light near full at 2.1 s.
			loop.Particles.duration = 1f;
			light = Make<Light>();
			loop.ParticleLight = light.gameObject.AddComponent<ExplosionsLightCurves>();
		});
		EngineHost.RunSeconds(1.5f);
		Assert.Equal("Pose2", anims.LastPlayed.name);
		// IdleCharacter sets NoGun on the animator.
		Assert.True(animator.GetBool("NoGun"));
		Assert.False(loop.Particles.isPlaying);
		Assert.Equal(0f, light.intensity);
		EngineHost.RunSeconds(0.6f);
		Assert.True(loop.Particles.isPlaying);
		Assert.Equal(2, loop.Particles.PlayCount);
		Assert.InRange(light.intensity, 0.9f, 1f);
	}

	[Fact]
	public void DamageMaterialFadesItsOwnMaterialToTheDamageColourAndBack()
	{
		DamageMaterial damage = null;
		var shared = new Material();
		shared.SetColor("ColourAdd", Color.black);
		EngineHost.BuildScene("Level", () =>
		{
			damage = Make<DamageMaterial>();
			damage.GameDefs = ScriptableObject.CreateInstance<GameDefinitions>();
			damage.GameDefs.DamageColour = new Color(1f, 0f, 0f, 1f);
			damage.MaterialObject = Make<MeshRenderer>().transform;
			damage.MaterialObject.GetComponent<MeshRenderer>().sharedMaterial = shared;
		});
		EngineHost.RunFrame();
		// Renderer.material gives the renderer its own copy, so the shared material checked at the
		// end must stay black.
		Material mat = damage.MaterialObject.GetComponent<MeshRenderer>().material;
		damage.TakeDamage(1f);
		EngineHost.RunSeconds(0.25f);
		// Checked to one decimal place: red is 0.5 a quarter second after the first hit, 0.9 a
		// further 0.3 s after the second, and a third hit shows the full damage colour at once.
		Assert.Equal(0.5f, mat.GetColor("ColourAdd").r, 1);
		damage.TakeDamage(1f);
		EngineHost.RunSeconds(0.3f);
		Assert.Equal(0.9f, mat.GetColor("ColourAdd").r, 1);
		damage.TakeDamage(1f);
		Assert.Equal(damage.GameDefs.DamageColour, mat.GetColor("ColourAdd"));
		EngineHost.RunSeconds(0.6f);
		// 0.6 s after the last hit the colour is back to black.
		Assert.Equal(Color.black, mat.GetColor("ColourAdd"));
		Assert.Equal(Color.black, shared.GetColor("ColourAdd"));
	}

	[Fact]
	public void PushableObjectTakesItsBodySettingsFromTheDefinitionsAndTouchableCatchesRaycasts()
	{
		Rigidbody body = null;
		EngineHost.BuildScene("Level", () =>
		{
			body = Make<Rigidbody>();
			body.gameObject.AddComponent<PushableObject>().GameDefs = ScriptableObject.CreateInstance<GameDefinitions>();
		});
		EngineHost.RunFrame();
		// Mass 0.5, drag 4 and angular drag 2 come from a default GameDefinitions.
		Assert.Equal((0.5f, 4f, 2f), (body.mass, body.drag, body.angularDrag));
		body.AddForce(new Vector3(5f, 0f, 0f), ForceMode.Impulse);
		EngineHost.RunSeconds(1f);
		// A 5 impulse on mass 0.5 gives 10 units per second, and drag brings it down to between
		// 0.1 and 2 within a second.
		Assert.InRange(body.velocity.x, 0.1f, 2f);
		// A Touchable reports a raycast hit at a screen point even with no camera given.
		Assert.True(Make<Touchable>().Raycast(new Vector2(10f, 10f), null));
	}
}
