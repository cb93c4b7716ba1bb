/*
 * Runs four ship subgames on the test engine host: each test builds its scene objects inside the
 * callback handed to PlayStage, then drives the stage with touches, trigger and collision events
 * and simulated seconds, and checks health, HUD text, pause state and the closing overlay. Small
 * builders make the shared parts (HUD, ship collider, main camera, speech box, explosion manager,
 * wave object prefabs), and GunnerStage registers the gunner's common scene by name before
 * building the stage's definitions. Tap and Fire each advance two frames, so a check right after
 * them sees the release frame. EndsWith belongs last in a test, since it waits for the pause and
 * then checks the exceptions the host gathered over the whole run.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.Object;
using Type = WaveManager.WaveType;

/// <summary>Jobs 16 to 19: the gunner, ship scan and free fly, SlipStream and pod remote games.</summary>
public class ShipGamesTests : EngineTest
{
	// The first scene, its one episode's current step the given subgame (scene "Stage"), started as the story does.
	static void PlayStage(Action build, CommonDefs.EpisodeSubGame game = CommonDefs.EpisodeSubGame.Gunner, int stage = 0)
	{
		// The stage index is passed after stage + 1; for stage 2 this passes 3 and then 2.
		PlaySubgame(game, "Stage", build, stage + 1, stage);
	}

	// The game pauses under the overlay T (results or failed), no script failed, and the stage's score is this.
	static void EndsWith<T>(int score = -1) where T : Component
	{
		// Waits for the pause before looking for the overlay, with 4f as the limit, so a test may
		// call this while the stage is still running.
		Until(() => GameMaster.instance.IsPaused(), 4f);
		Assert.NotNull(FindObjectOfType<T>());
		Assert.Empty(EngineHost.Exceptions);
		// The default of -1 skips the score check; a score is compared with the performance score
		// summed over all stages.
		if (score >= 0)
			Assert.Equal(score, ScoreManager.instance.AllStagesScore().PerformanceScore);
	}

	/// <summary>
	/// Makes the component under the parent's transform; the name stays null unless given.
	/// </summary>
	static T Child<T>(Component parent, string name = null) where T : Component { return Make<T>(name, parent.transform); }

	/// <summary>
	/// Arguments run x, z, then y, so At(c, 640, 0, 360) puts 360 in y; the component is returned
	/// so placement can be chained into an assignment.
	/// </summary>
	static T At<T>(T c, float x, float z, float y = 0f) where T : Component
	{
		c.transform.position = new Vector3(x, y, z);
		return c;
	}

	/// <summary>
	/// Wave and projectile fields take a Transform, so the prefab made by the host is returned as
	/// its transform.
	/// </summary>
	static Transform Prefab(Component c) { return EngineHost.MakePrefab(c.gameObject).transform; }

	// A wave object prefab: a trigger box with the game's object script.
	static Transform WaveObject<T>(string name) where T : Component
	{
		var obj = Make<T>(name);
		// The collider is a trigger, so contact with these wave objects comes through trigger
		// events, which is how the tests deliver hits.
		obj.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		return Prefab(obj);
	}

	static HealthHUD Hud()
	{
		var hud = Make<HealthHUD>();
		// The three children fill the slots the game scripts write into; tests later read
		// EnergyText.text, for instance "1" after one energy pickup.
		hud.HealthText = Child<Text>(hud);
		hud.CrossFill = Child<Image>(hud);
		hud.EnergyText = Child<Text>(hud);
		return hud;
	}

	static Collider Ship(Component parent)
	{
		// The collider itself is returned so callers can both take its transform and use it as the
		// ship side of a trigger.
		var ship = Child<BoxCollider>(parent, "Starbug");
		ship.tag = "Player";
		ship.gameObject.layer = LayerMask.NameToLayer("Player");
		return ship;
	}

	static Camera MainCamera(Component parent)
	{
		var cam = Child<Camera>(parent, "Main Camera");
		// The MainCamera tag makes Camera.main return this camera, which Tap(Vector3) and the gun
		// test's aim both rely on.
		cam.tag = "MainCamera";
		return cam;
	}

	static CommonGameLogic Common(Component logic)
	{
		// The common logic goes on the game logic's own object, and its HUD canvas is a new
		// top-level transform.
		var common = logic.gameObject.AddComponent<CommonGameLogic>();
		common.HUDCanvas = Make<Transform>("HUD");
		return common;
	}

	static void Explosions()
	{
		var explosions = Make<ExplosionManager>();
		// Definitions are a ScriptableObject and are made with CreateInstance, not added as a
		// component.
		explosions.ExplosionDefs = ScriptableObject.CreateInstance<ExplosionDefinitions>();
		// The shared particle prefab is named "Boom", so a shot asteroid leaves a "Boom(Clone)"
		// the pickup test looks for.
		explosions.ExplosionDefs.ExplosionParticles = Prefab(Make<ParticleSystem>("Boom"));
	}

	static void Scanning(out Transform hud, out Text text, out Image fill, out Animation anims)
	{
		// The out parameters let callers write straight into a game's four scanning fields, as
		// GunnerCommon and ShipScan do.
		hud = Make<Transform>("ScanningHUD");
		text = Child<Text>(hud);
		fill = Child<Image>(hud);
		anims = Child<Animation>(hud);
	}

	// A speech box with a silent sequence for each tag.
	static CharacterTextBox Speech(params string[] tags)
	{
		var box = Make<CharacterTextBox>();
		box.TextBox = Child<SpeechBox>(box);
		box.SpeechBoxObj = Child<CharacterSpeechBox>(box);
		// Each tag gets one empty text lasting 9 seconds; with no tags, as PodStage calls it, the
		// sequence array is empty.
		box.Sequences = tags.Select(t => new CharacterTextBox.TextBoxSequence { Tag = t, Texts = new[] { new CharacterTextBox.TextBoxText { Text = "", Duration = 9f } } }).ToArray();
		return box;
	}

	/// <summary>
	/// The default y of 360 pairs with x 640 as the screen centre the tests aim from; held fingers
	/// use id 1 and taps use id 9.
	/// </summary>
	static Touch Finger(int id, float x, TouchPhase phase, float y = 360f) { return Input.MakeTouch(id, new Vector2(x, y), phase); }

	// A tap (one frame down, one up) at a screen point, with other fingers held.
	static void Tap(float x, float y = 360f, params Touch[] held)
	{
		// Held fingers come first and the tapping finger last, and the held ones keep their given
		// phase in both frames.
		Input.SetTouches(held.Append(Finger(9, x, TouchPhase.Began, y)).ToArray());
		EngineHost.RunFrame();
		Input.SetTouches(held.Append(Finger(9, x, TouchPhase.Ended, y)).ToArray());
		EngineHost.RunFrame();
	}

	static void Tap(Vector3 world)
	{
		// The screen point's depth is dropped; only x and y go to the tap.
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		Tap(screen.x, screen.y);
	}

	/// <summary>
	/// Hits the gunner's ship, so it works only once the stage has started and GunnerLogic.instance
	/// exists.
	/// </summary>
	static void Touch(Collider thing) { EngineHost.Trigger(thing, Gunner.StarBug.GetComponent<Collider>()); }

	static Collider Thing<T>(string name) where T : Component
	{
		// The script goes on the collider's own object, so a trigger on this collider reaches that
		// script.
		var thing = Make<BoxCollider>(name);
		thing.gameObject.AddComponent<T>();
		return thing;
	}

	// ---- Job 16: the gunner ----

	static GunnerLogic Gunner { get { return GunnerLogic.instance; } }

	// "StarbugGunnerCommon": the gunner's logic, waves, HUD, reticles and the on-rails shooter carrying the camera.
	static void GunnerCommon()
	{
		var logic = Make<GunnerLogic>();
		logic.Explosion = logic.gameObject.AddComponent<AudioSource>();
		logic.ThemeDefs = EpisodeManager.instance.ThemeDefs;
		// Both values are zero, so the camera gets no extra height or turn from the gunner logic.
		logic.CameraHeightOffset = logic.CameraRotation = 0f;
		logic.ScanLaser = Child<LineRenderer>(logic);
		logic.ExplosionParticles = Child<ParticleSystem>(logic);
		logic.HUDHealth = Hud();
		logic.SpeechBox = Speech("HitAsteroids1");
		logic.SpeechRand = 100;
		var gunHud = Make<GunHUD>();
		gunHud.HealthText = Child<Text>(gunHud);
		gunHud.GunFill = Child<Image>(gunHud);
		// The gun HUD starts inactive; the gun test checks it turns on once its gun fires.
		gunHud.gameObject.SetActive(false);
		logic.GunHUDs = new[] { gunHud };
		Scanning(out logic.ScanningHUD, out logic.ScanningText, out logic.ScanningFill, out logic.ScanningAnims);
		var waves = logic.gameObject.AddComponent<WaveManager>();
		// The start delay and wave wait are both 0.5 seconds, well inside the 3 seconds the scan
		// test waits for a first spawned object.
		waves.StartDelayTime = waves.WaveWaitTime = 0.5f;
		// One trigger prefab "Rock" fills the asteroid, energy and health slots, so whatever type
		// a wave picks spawns this prefab.
		waves.AsteroidPrefabs = waves.EnergyPrefabs = new[] { waves.HealthPrefab = WaveObject<GunnerObject>("Rock") };
		Common(logic);
		var reticles = Make<ReticleManager>();
		reticles.NormalReticlePrefab = Prefab(Make<Transform>("Reticle"));
		reticles.GunPlacementReticlePrefab = Prefab(Make<Transform>("GunReticle"));
		Explosions();

		// The camera and ship are children of the shooter, so both move with it along the path.
		var shooter = logic.OnRailsShooterObj = Make<OnRailsShooter>("Rails");
		MainCamera(shooter);
		shooter.Starbug = Ship(shooter).transform;
		shooter.Target = Make<Transform>("Target");
		// The cursor starts at screen centre, x 640 and y 360, which the gun test's aim math takes
		// as its start.
		shooter.Cursor = At(Make<Transform>("Cursor"), 640f, 0f, 360f);
		shooter.WorldTarget = Make<Transform>("WorldTarget");
		shooter.ShipFiring = Child<ShipProjectiles>(shooter.Starbug);
		// Fire taps at x 1000, to the right of the 640 centre, while aiming drags on the left
		// half.
		shooter.ShipFiring.InputType = ShipProjectiles.Type.FireButton;
		shooter.ShipFiring.ProjectilePrefab = Prefab(Make<LaserFire>("Laser"));
	}

	// A gunner stage: its definitions and the path along +z that the shooter rides.
	static void GunnerStage(float timeObjective = 0f)
	{
		// Registered before the definitions are built, so loading the stage can bring in the
		// common scene under this name.
		EngineHost.RegisterScene("StarbugGunnerCommon", GunnerCommon);
		var defs = Make<StarbugGunnerDefinitions>();
		defs.TimeObjective = timeObjective;
		defs.SpawnParent = Child<Transform>(defs);
		defs.CameraPath = Make<Jacovone.PathMagic>("Path");
		// Two waypoints, 1000 units apart on z, with no loop.
		defs.CameraPath.Waypoints = new[] { Vector3.zero, new Vector3(0f, 0f, 1000f) };
		defs.CameraPath.loop = false;
		defs.CameraShake = Make<CameraShake>();
		defs.StarbugOffset = Child<Transform>(defs);
		defs.GeneralWave = new StarbugGunnerDefinitions.GunnerWave { SpawnRate = 1000f };
		// The easy hazard, easy energy and pickup lists share one array holding a single wave of
		// one element at scale 1.
		defs.EasyHazardWaves = defs.EasyEnergyWaves = defs.PickupWaves = new[] { new StarbugGunnerDefinitions.GunnerWave { NumElements = 1, Scale = 1f } };
	}

	/// <summary>
	/// Offset along z from the shooter's current position, so spawns land ahead of the moving
	/// camera.
	/// </summary>
	static Vector3 Ahead(float z) { return Gunner.OnRailsShooterObj.transform.position + new Vector3(0f, 0f, z); }

	static void Fire(params Touch[] held) { Tap(1000f, 360f, held); }

	[Fact]
	public void GunnerScansEveryPointOnThePathAndWins()
	{
		// Locals are filled inside the build callback and read after the stage has started.
		ScanningPoint point = null;
		Collider rock = null;
		PlayStage(() =>
		{
			GunnerStage();
			point = At(Child<ScanningPoint>(Make<ScanningPointManager>()), 0f, 8f);
			point.gameObject.AddComponent<BoxCollider>();
			rock = Thing<GunnerObstacle>("Rock");
		});
		Until(() => FindObjectOfType<GunnerObject>() != null, 3f);
		// The first wave object appears between 29 and 31 units ahead of the shooter.
		Assert.InRange(FindObjectOfType<GunnerObject>().transform.position.z - Ahead(0f).z, 29f, 31f);
		Fire();
		Assert.True(point.IsScanning);
		Assert.NotNull(FindObjectOfType<LaserFire>());
		// A hit on the way cancels that scan; the next one runs to the end.
		Touch(rock);
		// One obstacle hit takes the ship from 100 to 90 health.
		Assert.Equal(90, Gunner.GetShipHealth());
		Assert.False(point.IsScanning);
		Fire();
		// A full scan runs within 3.1 seconds of the second Fire.
		EngineHost.RunSeconds(3.1f);
		Assert.True(point.IsScanned);
		// 0.1 + 0.5 * 0.9 health + 0.4 * one of two scans, of 5000.
		EndsWith<ResultsScreenLogic>(3750);
	}

	[Fact]
	public void GunnerAimsAtAndDestroysEveryActivatedGunToWin()
	{
		EnemyShipProjectiles gun = null;
		Collider trigger = null;
		PlayStage(() =>
		{
			GunnerStage();
			// The gun sits at x 1.5 and z 12, off the centre, so reaching it needs a real drag.
			gun = At(Make<EnemyShipProjectiles>("Gun"), 1.5f, 12f);
			gun.gameObject.AddComponent<BoxCollider>();
			gun.Activated = false;
			// Two shots of 50 take the gun HUD text from "50" to "0".
			gun.DamageWhenHit = 50;
			gun.ExplosionPoint = gun.transform;
			gun.ProjectilePrefab = Prefab(Thing<GunProjectile>("GunShot"));
			gun.ProjectilePrefab.gameObject.AddComponent<Rigidbody>();
			var gunTrigger = Make<GunTriggerLogic>();
			gunTrigger.GunProjectiles = gun;
			trigger = gunTrigger.gameObject.AddComponent<BoxCollider>();
		});
		// No gun reticle exists until the gun trigger is touched.
		Assert.Null(GameObject.Find("GunReticle(Clone)"));
		Touch(trigger);
		// Fire held while the aiming finger lifts, so the fire finger becomes the first touch: its release still stops firing.
		Input.SetTouches(Finger(1, 300f, TouchPhase.Began));
		EngineHost.RunFrame();
		Input.SetTouches(Finger(1, 300f, TouchPhase.Stationary), Finger(9, 1000f, TouchPhase.Began));
		EngineHost.RunFrame();
		Input.SetTouches(Finger(1, 300f, TouchPhase.Ended), Finger(9, 1000f, TouchPhase.Stationary));
		EngineHost.RunFrame();
		Input.SetTouches(Finger(9, 1000f, TouchPhase.Ended));
		EngineHost.RunFrame();
		// After the fire finger lifts, no more lasers appear over the next 1.1 seconds.
		int shots = FindObjectsOfType<LaserFire>().Length;
		EngineHost.RunSeconds(1.1f);
		Assert.Equal(shots, FindObjectsOfType<LaserFire>().Length);
		// Two seconds after the trigger, the gun's reticle is shown.
		EngineHost.RunSeconds(0.9f);
		Assert.NotNull(GameObject.Find("GunReticle(Clone)"));
		// One gun shot hits the ship, taking it from 100 to 90.
		Touch(GameObject.Find("GunShot(Clone)").GetComponent<Collider>());
		Assert.Equal(90, Gunner.GetShipHealth());
		GunHUD hud = Gunner.GunHUDs[0];
		Assert.True(hud.gameObject.activeSelf);

		// Aim by dragging on the left half: the cursor moves from the centre by half the drag.
		float aim = 300f + 2f * (Camera.main.WorldToScreenPoint(gun.transform.position).x - 640f);
		Input.SetTouches(Finger(1, 300f, TouchPhase.Began));
		EngineHost.RunFrame();
		Input.SetTouches(Finger(1, aim, TouchPhase.Moved));
		// The aiming finger is held a second so the cursor settles on the gun.
		EngineHost.RunSeconds(1f);
		// The aim finger stays down as stationary while the right side taps to fire.
		Fire(Finger(1, aim, TouchPhase.Stationary));
		Assert.Equal("50", hud.HealthText.text);
		Fire(Finger(1, aim, TouchPhase.Stationary));
		Assert.Equal("0", hud.HealthText.text);
		// Destroying the gun removes its reticle.
		Assert.Null(GameObject.Find("GunReticle(Clone)"));
		EndsWith<ResultsScreenLogic>();
	}

	[Fact]
	public void GunnerPickupsAndFieldHazardsChangeEnergyAndHealth()
	{
		Collider health = null, energy = null, rock = null;
		HazardFieldSpherical field = null;
		PlayStage(() =>
		{
			GunnerStage();
			health = Thing<ShipHealthPickup>("HealthPickup");
			energy = Thing<ShipEnergyPickup>("EnergyPickup");
			rock = Thing<GunnerObstacle>("Rock");
			field = Make<HazardFieldSpherical>();
			field.Range = 20f;
			field.NumHazards = 3;
			field.CenterObj = Make<Transform>("Centre");
			field.HazardPrefabs = new[] { WaveObject<GunnerObject>("FieldRock") };
		});
		// A shot asteroid explodes, taking its reticle, and the crew comment; a shot energy cell flies to the ship.
		Func<Type, GunnerObject> spawn = type =>
		{
			// The object is made and spawned by hand, 6 units ahead, then given 0.6 seconds to
			// arrive.
			var obj = Make<BoxCollider>().gameObject.AddComponent<GunnerObject>();
			obj.Spawn(Gunner, type, Ahead(6f), Vector3.zero, 0f, -1f, 1f);
			EngineHost.RunSeconds(0.6f);
			return obj;
		};
		Transform reticles = FindObjectOfType<ReticleManager>().transform;
		GunnerObject asteroid = spawn(Type.Asteroid);
		// Four reticles are up before the shot, and one goes with the destroyed asteroid.
		Assert.Equal(4, reticles.childCount);
		Fire();
		// Unity's == reports a destroyed object as null, which Assert.Null would not see.
		Assert.True(asteroid == null);
		Assert.Equal(3, reticles.childCount);
		Assert.NotNull(GameObject.Find("Boom(Clone)"));
		Assert.True(Gunner.SpeechBox.IsNonblockingActivated());
		GunnerObject cell = spawn(Type.Energy);
		Fire();
		// The energy cell needs another 0.6 seconds to reach the ship and vanish.
		EngineHost.RunSeconds(0.6f);
		Assert.True(cell == null);
		Assert.Equal("1", Gunner.HUDHealth.EnergyText.text);
		Touch(energy);
		Assert.Equal("2", Gunner.HUDHealth.EnergyText.text);
		// Health pickups add up to full health only.
		Touch(health);
		// At full health a pickup leaves health at 100.
		Assert.Equal(100, Gunner.GetShipHealth());
		// A used pickup is switched off; the test switches it back on to use it again.
		Assert.False(health.gameObject.activeSelf);
		Touch(rock);
		health.gameObject.SetActive(true);
		Touch(health);
		// A rock hit takes 100 to 90 and the pickup adds 5, giving 95.
		Assert.Equal(95, Gunner.GetShipHealth());

		// The field wraps its hazards around a moved centre and replaces a destroyed one; a wrapped one still hits.
		Func<GunnerObject[]> rocks = () => FindObjectsOfType<GunnerObject>().Where(r => r.name == "FieldRock(Clone)").ToArray();
		// With range 20, moving the centre to z 100 should put the rocks between 80 and 120; the
		// check allows one unit either side.
		At(field.CenterObj, 0f, 100f);
		EngineHost.RunFrame();
		Assert.All(rocks(), r => Assert.InRange(r.transform.position.z, 79f, 121f));
		Touch(rocks()[0].GetComponent<Collider>());
		// A wrapped field rock still costs 10 health, 95 to 85.
		Assert.Equal(85, Gunner.GetShipHealth());
		// Two frames give the field time to replace the destroyed rock, back to three.
		EngineHost.RunFrames(2);
		Assert.Equal(3, rocks().Length);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData("exit")]
	[InlineData("time")]
	[InlineData("health")]
	public void GunnerEndsAtTheExitAtTheTimeObjectiveOrWithNoHealth(string end)
	{
		Collider exit = null, rock = null;
		PlayStage(() =>
		{
			// Only the "time" case gets a 2 second objective; the others have none.
			GunnerStage(end == "time" ? 2f : 0f);
			exit = Thing<GameExitPoint>("Exit");
			rock = Thing<GunnerObstacle>("Rock");
		});
		if (end == "exit")
			Touch(exit);
		// Ten rock hits of 10 each take 100 health to 0.
		for (int i = 0; end == "health" && i < 10; i++)
			Touch(rock);
		EngineHost.RunSeconds(1f);
		// One second after the end event the stage is not paused yet; EndsWith then waits for the
		// overlay.
		Assert.False(GameMaster.instance.IsPaused());
		if (end == "health")
			EndsWith<FailedScreenLogic>();
		else
			EndsWith<ResultsScreenLogic>();
	}

	// ---- Job 17: ship scan and free fly ----

	[Fact]
	public void ShipScanScansTappedPointsOneAtATimeAndWinsWhenAllAreScanned()
	{
		ScanningPoint[] points = null;
		PlayStage(() =>
		{
			var scan = Make<ShipScan>();
			scan.gameObject.AddComponent<AudioSource>();
			Common(scan);
			scan.ThemeDefs = EpisodeManager.instance.ThemeDefs;
			scan.HUDHealth = Hud();
			scan.ScanLaser = Child<LineRenderer>(scan);
			Scanning(out scan.ScanningHUD, out scan.ScanningText, out scan.ScanningFill, out scan.ScanningAnims);
			MainCamera(scan);
			scan.StarBug = Ship(scan).transform;
			Child<ShipProjectiles>(scan.StarBug).ProjectilePrefab = Prefab(Make<LaserFire>("Laser"));
			var manager = Make<ScanningPointManager>();
			points = new[] { Child<ScanningPoint>(manager), Child<ScanningPoint>(manager) };
			// The two points sit at x -2 and x 2, 10 units ahead.
			for (int i = 0; i < 2; i++)
				At(points[i], i * 4f - 2f, 10f).gameObject.AddComponent<BoxCollider>();
		});
		Tap(points[0].transform.position);
		// A tap on the second point while the first is scanning starts nothing.
		Tap(points[1].transform.position);
		Assert.True(points[0].IsScanning);
		Assert.False(points[1].IsScanning);
		// Three seconds finish the running scan.
		EngineHost.RunSeconds(3f);
		Assert.True(points[0].IsScanned);
		Tap(points[1].transform.position);
		EngineHost.RunSeconds(3f);
		Assert.True(points[1].IsScanned);
		// All points scanned with full health gives the top score of 5000.
		EndsWith<ResultsScreenLogic>(5000);
	}

	[Fact]
	public void FreeFlyWinsAtItsTimeObjective()
	{
		PlayStage(() =>
		{
			var fly = Make<FreeFlyLogic>();
			Common(fly);
			fly.ThemeDefs = EpisodeManager.instance.ThemeDefs;
			fly.HUDHealth = Hud();
			// The game has not paused a second after its 2 second objective; the overlay comes
			// later.
			fly.TimeObjective = 2f;
			MainCamera(fly);
		});
		EngineHost.RunSeconds(3f);
		Assert.False(GameMaster.instance.IsPaused());
		EndsWith<ResultsScreenLogic>(5000);
	}

	// ---- Job 18: SlipStream ----

	// A SlipStream stage with three stages of three waves down a tunnel from z 50 to z 0.
	static void SlipStreamStage()
	{
		var game = Make<SlipStream>();
		game.gameObject.AddComponent<AudioSource>();
		game.ThemeDefs = EpisodeManager.instance.ThemeDefs;
		// Three stage definitions, one per stage index tests use, each needing 3 waves 0.5 seconds
		// apart.
		game.StageDefs = new[] { 0, 1, 2 }.Select(i => new SlipStream.StageDefinition { TimeBetweenWaves = 0.5f, WavesToComplete = 3 }).ToArray();
		game.DistanceHUD = Make<DistanceMeter>();
		game.DistanceHUD.Dot = Child<Transform>(game.DistanceHUD);
		// The meter's destination sits at x 90; the dot reads 30 early in the run and 90 at the
		// end.
		game.DistanceHUD.Destination = At(Child<Transform>(game.DistanceHUD), 90f, 0f);
		game.Tutorial = Make<Transform>("Tutorial");
		game.StarBug = Make<ShipLeftRightControl>("Starbug");
		game.StarBug.Target = Ship(game.StarBug).transform;
		game.StartNode = At(Child<Transform>(game), 0f, 50f);
		game.EndNode = Child<Transform>(game);
		game.HUDHealth = Hud();
		game.ExplosionParticles = Child<ParticleSystem>(game);
		game.CameraShakeObj = MainCamera(game).gameObject.AddComponent<CameraShake>();
		Make<LeftRightButtonControls>();
		var defs = game.Definitions = Make<SlipStreamDefinitions>();
		var waves = game.gameObject.AddComponent<WaveManager>();
		waves.StartDelayTime = 0.5f;
		waves.StartNode = game.StartNode;
		waves.EndNode = game.EndNode;
		waves.SpawnParent = game.transform;
		waves.SlipStreamDefs = defs;
		// One "Rock" prefab fills every wave slot, health included.
		waves.AsteroidPrefabs = waves.EnergyPrefabs = waves.DebrisPrefabs = new[] { waves.HealthPrefab = WaveObject<SlipStreamObject>("Rock") };
		// Each wave has two elements spawned 0.1 apart, starting at 180 degrees over a 90 degree
		// range.
		var wave = new[] { new SlipStreamDefinitions.SlipStreamWave { NumElements = 2, SpawnRate = 0.1f, AngleStart = 180f, AngleRange = 90f } };
		// The six wave lists share one array.
		defs.EasyHazardWaves = defs.MediumHazardWaves = defs.EasyDebrisWaves = defs.MediumDebrisWaves = defs.EasyEnergyWaves = defs.PickupWaves = wave;
	}

	[Fact]
	public void SlipStreamRunsItsStageWavesDownTheTunnelToTheResults()
	{
		PlayStage(SlipStreamStage, CommonDefs.EpisodeSubGame.TimeSurf);
		Assert.True(SlipStream.instance.Tutorial.gameObject.activeSelf);
		Transform ship = SlipStream.instance.StarBug.Target;
		Vector3 start = ship.position;
		LeftRightButtonControls.instance.OnPressedLeft();
		EngineHost.RunSeconds(0.5f);
		LeftRightButtonControls.instance.OnReleasedLeft();
		// Holding left for half a second moves the ship more than half a unit toward -x.
		Assert.True(ship.position.x < start.x - 0.5f);
		Until(() => FindObjectOfType<SlipStreamObject>() != null, 1f);
		Transform tunnelObject = FindObjectOfType<SlipStreamObject>().transform;
		Assert.Equal(30f, SlipStream.instance.DistanceHUD.Dot.position.x, 3);
		EngineHost.RunFrames(6);
		// Six frames after spawning, the object has left z 50 but is still beyond z 30.
		Assert.InRange(tunnelObject.localPosition.z, 30f, 48f);
		// The wave sweeps from its start angle: from 180 degrees, on the left of the tunnel.
		Assert.True(tunnelObject.localPosition.x < 0f);
		Assert.False(GameMaster.instance.IsPaused());
		EndsWith<ResultsScreenLogic>(5000);
		Assert.Equal(90f, SlipStream.instance.DistanceHUD.Dot.position.x, 3);
	}

	[Fact]
	public void SlipStreamCameraDrawsTowardTheShipWhileAnObjectWithACamAimComesNear()
	{
		SlipStreamCamFollow follow = null;
		PlayStage(() =>
		{
			SlipStreamStage();
			// The rig starts at x 3, so a pull toward the ship at x 0 shows as x dropping below 2.
			follow = At(Make<SlipStreamCamFollow>("CameraRig"), 3f, -5f);
			follow.Starbug = FindObjectOfType<ShipLeftRightControl>().Target;
		}, CommonDefs.EpisodeSubGame.TimeSurf);
		var obj = Make<SlipStreamObject>("Beacon");
		obj.CamAim = Child<Transform>(obj, "Aim");
		obj.Spawn(SlipStream.instance, Type.Energy, new Vector3(0f, 0f, 6f), new Vector3(0f, 0f, -4f), 1f, 10f, 0f);
		EngineHost.RunSeconds(0.9f);
		float drawn = follow.transform.position.x;
		Assert.True(drawn < 2f);
		// Once the object is gone, the rig moves back out by more than 0.1 within half a second.
		Until(() => obj == null, 1f);
		EngineHost.RunSeconds(0.5f);
		Assert.True(follow.transform.position.x > drawn + 0.1f);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void SlipStreamLaterStagesHaveWavesToo(int stage)
	{
		PlayStage(SlipStreamStage, CommonDefs.EpisodeSubGame.TimeSurf, stage);
		// The tutorial is shown only in the first stage.
		Assert.False(SlipStream.instance.Tutorial.gameObject.activeSelf);
		Until(() => FindObjectOfType<SlipStreamObject>() != null, 1.5f);
		EndsWith<ResultsScreenLogic>();
	}

	[Fact]
	public void SlipStreamPickupsFeedTheShipUpToFullAndTenHitsFail()
	{
		PlayStage(SlipStreamStage, CommonDefs.EpisodeSubGame.TimeSurf);
		Collider ship = SlipStream.instance.StarBug.Target.GetComponent<Collider>();
		// Spawns an object of the given type and triggers it against the ship at once.
		Action<Type> touch = type =>
		{
			var obj = Make<SlipStreamObject>();
			obj.Spawn(SlipStream.instance, type, Vector3.zero, Vector3.forward, 1f, 10f, 0f);
			EngineHost.Trigger(obj.gameObject.AddComponent<BoxCollider>(), ship);
		};
		touch(Type.Health);
		touch(Type.Energy);
		// Health stays at 100 when already full, and one energy pickup shows "1".
		Assert.Equal(100, SlipStream.instance.GetHealth());
		Assert.Equal("1", SlipStream.instance.HUDHealth.EnergyText.text);
		touch(Type.Debris);
		touch(Type.Health);
		Assert.Equal(95, SlipStream.instance.GetHealth());
		// From 95, nine hazards leave the ship alive and unpaused, and the tenth brings health to
		// 0.
		for (int i = 0; i < 9; i++)
			touch(Type.Hazard);
		Assert.False(GameMaster.instance.IsPaused());
		touch(Type.Hazard);
		Assert.Equal(0, SlipStream.instance.GetHealth());
		EndsWith<FailedScreenLogic>();
	}

	// ---- Job 19: pod remote ----

	// A pod stage: the pod driven along +z through a hazard field, with waves ahead of it.
	static void PodStage(float timeLimit)
	{
		var game = Make<PodRemoteLogic>();
		Common(game);
		// One stage whose pod must cover 20 units within the given time.
		game.StageDefs = new[] { new PodRemoteLogic.StageDefinition { TimeLimit = timeLimit, DistanceToTravel = 20 } };
		game.ThemeDefs = EpisodeManager.instance.ThemeDefs;
		game.TextBox = Speech();
		game.Tutorial = Make<Transform>("Tutorial");
		game.TimerText = Make<Text>();
		game.HUDAnims = Make<Animation>();
		game.DistMeter = Make<DistanceMeter>();
		// Dot and destination share one transform.
		game.DistMeter.Dot = game.DistMeter.Destination = Child<Transform>(game.DistMeter);
		game.HUDHealth = Hud();
		game.CameraShakeObj = MainCamera(game).gameObject.AddComponent<CameraShake>();
		var damage = game.gameObject.AddComponent<DamageMaterial>();
		damage.GameDefs = EpisodeManager.instance.Games;
		damage.MaterialObject = game.transform;
		// A renderer with a material gives DamageMaterial something on MaterialObject to work
		// with.
		game.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		Explosions();

		var pod = game.Pod = Make<SlideController>("Pod");
		pod.MaxSpeed = 10f;
		pod.Accel = 20f;
		// Gravity is off so the pod stays in its plane as it drives along z.
		pod.gameObject.AddComponent<Rigidbody>().useGravity = false;
		pod.gameObject.AddComponent<CapsuleCollider>();
		pod.tag = "Player";
		var bumper = pod.gameObject.AddComponent<RigidbodyDamageController>();
		bumper.PodGameLogic = game;
		bumper.gameObject.AddComponent<AudioSource>();
		bumper.HitBig = bumper.HitSmall = new[] { new AudioClip("Hit", 0.2f) };

		var defs = Make<PodWaveDefinitions>();
		defs.GeneralWave = new PodWaveDefinitions.PodWave { SpawnRate = 1000f };
		// Both wave lists share a single one-element wave with a 3 degree spread.
		defs.EasyHazardWaves = defs.EasyEnergyWaves = new[] { new PodWaveDefinitions.PodWave { NumElements = 1, AngleRange = 3f } };
		var waves = game.gameObject.AddComponent<WaveManager>();
		waves.StartDelayTime = 1f;
		waves.PodDefinitions = defs;
		waves.AsteroidPrefabs = waves.EnergyPrefabs = new[] { WaveObject<PodWaveObject>("Rock") };

		var field = Make<HazardField>();
		field.NumHazards = 2;
		// The field spans x -5 to 5 and z 10 to 20; the pod test checks its rocks land in that z
		// range.
		field.TopLeft = At(Child<Transform>(field), -5f, 20f);
		field.BottomRight = At(Child<Transform>(field), 5f, 10f);
		field.HazardPrefabs = new[] { WaveObject<HazardFieldObject>("FieldRock") };
	}

	static void Crash(float speed)
	{
		// A fresh rock is made for each crash, hit at the given speed along z.
		EngineHost.Collide(PodRemoteLogic.instance.Pod.GetComponent<Collider>(), Make<BoxCollider>("Rock"), new Vector3(0f, 0f, speed));
	}

	[Fact]
	public void PodDrivesItsDistanceThroughHazardsWithinTheTimeLimit()
	{
		PlayStage(() => PodStage(30f), CommonDefs.EpisodeSubGame.PodRemote);
		// Two seconds pass the one second wave start delay before driving begins.
		EngineHost.RunSeconds(2f);
		Transform pod = PodRemoteLogic.instance.Pod.transform;
		// A finger held at the screen centre drives the pod forward, more than 1 unit in half a
		// second.
		Input.SetTouches(Finger(1, 640f, TouchPhase.Began));
		EngineHost.RunSeconds(0.5f);
		Assert.True(pod.position.z > 1f);
		Crash(10f);
		// A crash at speed 10 costs 5 health, 100 to 95.
		Assert.Equal(95f, PodRemoteLogic.instance.Health);
		HazardFieldObject fieldRock = FindObjectOfType<HazardFieldObject>();
		Assert.InRange(fieldRock.transform.position.z, 10f, 20f);
		EngineHost.Trigger(fieldRock.GetComponent<Collider>(), pod.GetComponent<Collider>());
		// A field rock costs 10 more, 95 to 85, and is switched off after the hit.
		Assert.Equal(85f, PodRemoteLogic.instance.Health);
		Assert.False(fieldRock.gameObject.activeSelf);
		Until(() => FindObjectOfType<PodWaveObject>() != null, 2f);
		// Wave objects spawn ahead of the pod.
		Assert.True(FindObjectOfType<PodWaveObject>().transform.position.z > pod.position.z);
		// 0.1 + 0.5 * 0.85 health + 0.4 for 15 or more seconds left, of 5000.
		EndsWith<ResultsScreenLogic>(4625);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PodFailsWhenTheTimeRunsOutOrItsHealthReachesZero(bool crash)
	{
		// A 3 second limit, so 2.5 seconds later time has not yet run out.
		PlayStage(() => PodStage(3f), CommonDefs.EpisodeSubGame.PodRemote);
		// A touch the system cancels lets go of the pod, which coasts to a stop.
		Input.SetTouches(Finger(1, 640f, TouchPhase.Began));
		EngineHost.RunFrame();
		Input.SetTouches(Finger(1, 640f, TouchPhase.Canceled));
		EngineHost.RunSeconds(2.5f);
		if (crash)
			Crash(200f);
		Assert.Equal(crash, GameMaster.instance.IsPaused());
		EndsWith<FailedScreenLogic>();
		// Without the crash the cancelled touch never cost health, so the time-out fail leaves it
		// at 100.
		Assert.Equal(crash ? 0f : 100f, PodRemoteLogic.instance.Health);
	}
}
