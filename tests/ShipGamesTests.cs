using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 16 to 19: the gunner, ship scan and free fly, SlipStream and pod remote games.</summary>
public class ShipGamesTests : EngineTest
{
	// The first scene, with one episode whose current sequence is the given subgame (its scene "Stage"), then the
	// subgame started the way the story starts it.
	static void PlayStage(CommonDefs.EpisodeSubGame type, int stage, int numStages, Action build)
	{
		EngineHost.RegisterScene("Stage", build);
		EngineHost.BuildScene("Main", () =>
		{
			FirstScene.Build();
			var episodes = UnityEngine.Object.FindObjectOfType<EpisodeManager>();
			episodes.Games.EpisodeGames[0] = new GameDefinitions.EpisodeGameDefinition { SubGameType = type, GameTitle = "GAME", SceneName = "Stage", NumStages = numStages, StagesAreDifferentScenes = false };
			episodes.Games.GameIntroTextPrefab = EngineHost.MakePrefab(new GameObject("Intro").AddComponent<RectTransform>().gameObject).transform;
			episodes.Episodes.Episodes[0].Sequences[1].SubGame = type;
			episodes.Episodes.Episodes[0].Sequences[1].Content = CommonDefs.EpisodeGameContent.None;
		});
		Until(() => SceneManager.GetActiveScene().name == "StartupLogos");
		EpisodeManager.instance.SequenceIndex = 1;
		EpisodeManager.instance.StageIndex = stage;
		EpisodeManager.instance.ContinueGame();
		Until(() => SceneManager.GetActiveScene().name == "Stage");
	}

	static void Until(Func<bool> done, float seconds = 10f)
	{
		for (float t = 0f; t < seconds && !done(); t += 1f / 30f)
			EngineHost.RunFrame(1f / 30f);
		Assert.True(done(), string.Join("\n", Debug.Lines.Where(l => !l.Contains("   at ")).Take(40)) + EngineHost.Exceptions.FirstOrDefault());
	}

	static T Child<T>(Component parent, string name = null) where T : Component
	{
		return Make<T>(name, parent.transform);
	}

	static Transform Prefab(GameObject go)
	{
		return EngineHost.MakePrefab(go).transform;
	}

	static HealthHUD Hud()
	{
		var hud = Make<HealthHUD>();
		hud.HealthText = Child<Text>(hud);
		hud.CrossFill = Child<Image>(hud);
		hud.EnergyText = Child<Text>(hud, "Energy");
		return hud;
	}

	// A wave object prefab: a trigger box with the given game's object script.
	static Transform WaveObject<T>(string name) where T : Component
	{
		var obj = Make<T>(name);
		obj.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		return Prefab(obj.gameObject);
	}

	static Collider Ship(Component parent)
	{
		var ship = Child<BoxCollider>(parent, "Starbug");
		ship.tag = "Player";
		ship.gameObject.layer = LayerMask.NameToLayer("Player");
		return ship;
	}

	static Camera MainCamera(Component parent)
	{
		var cam = Child<Camera>(parent, "Main Camera");
		cam.tag = "MainCamera";
		return cam;
	}

	static ExplosionManager Explosions()
	{
		var explosions = Make<ExplosionManager>();
		explosions.ExplosionDefs = ScriptableObject.CreateInstance<ExplosionDefinitions>();
		explosions.ExplosionDefs.ExplosionParticles = Prefab(Make<ParticleSystem>("Boom").gameObject);
		return explosions;
	}

	static void Touch(int id, float x, TouchPhase phase, float y = 360f)
	{
		Input.SetTouches(Input.MakeTouch(id, new Vector2(x, y), phase));
	}

	static void Tap(Vector3 world)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(world);
		Touch(1, screen.x, TouchPhase.Began, screen.y);
		EngineHost.RunFrame();
		Touch(1, screen.x, TouchPhase.Ended, screen.y);
		EngineHost.RunFrame();
	}

	// ---- Job 16: the gunner ----

	// "StarbugGunnerCommon": the gunner's logic, waves, HUD, reticles and the on-rails shooter carrying the camera.
	static void GunnerCommon()
	{
		var logic = Make<GunnerLogic>();
		logic.gameObject.AddComponent<AudioSource>();
		logic.ThemeDefs = EpisodeManager.instance.ThemeDefs;
		logic.CameraHeightOffset = 0f;
		logic.CameraRotation = 0f;
		logic.Explosion = logic.GetComponent<AudioSource>();
		logic.ScanLaser = Child<LineRenderer>(logic);
		logic.ExplosionParticles = Child<ParticleSystem>(logic);
		logic.HUDHealth = Hud();
		var gunHud = Make<GunHUD>();
		gunHud.HealthText = Child<Text>(gunHud);
		gunHud.GunFill = Child<Image>(gunHud);
		gunHud.gameObject.SetActive(false);
		logic.GunHUDs = new[] { gunHud };
		logic.ScanningHUD = Make<Transform>("ScanningHUD");
		logic.ScanningText = Child<Text>(logic.ScanningHUD);
		logic.ScanningFill = Child<Image>(logic.ScanningHUD);
		logic.ScanningAnims = Child<Animation>(logic.ScanningHUD);
		var waves = logic.gameObject.AddComponent<WaveManager>();
		waves.StartDelayTime = 0.5f;
		waves.WaveWaitTime = 0.5f;
		waves.AsteroidPrefabs = new[] { WaveObject<GunnerObject>("Asteroid") };
		waves.EnergyPrefabs = new[] { WaveObject<GunnerObject>("Energy") };
		waves.HealthPrefab = WaveObject<GunnerObject>("Health");
		logic.gameObject.AddComponent<CommonGameLogic>().HUDCanvas = Make<Transform>("HUD");
		var reticles = Make<ReticleManager>();
		reticles.NormalReticlePrefab = Prefab(new GameObject("Reticle"));
		reticles.GunPlacementReticlePrefab = Prefab(new GameObject("GunReticle"));
		Explosions();

		var shooter = Make<OnRailsShooter>("Rails");
		MainCamera(shooter);
		shooter.Starbug = Ship(shooter).transform;
		shooter.Target = Make<Transform>("Target");
		shooter.Cursor = Make<Transform>("Cursor");
		shooter.Cursor.position = new Vector3(640f, 360f, 0f);
		shooter.WorldTarget = Make<Transform>("WorldTarget");
		shooter.ShipFiring = Child<ShipProjectiles>(shooter.Starbug);
		shooter.ShipFiring.InputType = ShipProjectiles.Type.FireButton;
		shooter.ShipFiring.ProjectilePrefab = Prefab(Make<LaserFire>("Laser").gameObject);
		logic.OnRailsShooterObj = shooter;
	}

	// A gunner stage: its definitions, the path along +z the shooter rides and what lies on it.
	static StarbugGunnerDefinitions GunnerStage(float timeObjective = 0f)
	{
		EngineHost.RegisterScene("StarbugGunnerCommon", GunnerCommon);
		var defs = Make<StarbugGunnerDefinitions>();
		defs.TimeObjective = timeObjective;
		defs.SpawnParent = Child<Transform>(defs, "Spawned");
		defs.CameraPath = Make<Jacovone.PathMagic>("Path");
		defs.CameraPath.Waypoints = new[] { Vector3.zero, new Vector3(0f, 0f, 1000f) };
		defs.CameraPath.loop = false;
		defs.CameraPath.velocity = 1f;
		defs.CameraShake = Make<CameraShake>();
		defs.StarbugOffset = Child<Transform>(defs, "StarbugOffset");
		var wave = new StarbugGunnerDefinitions.GunnerWave { NumElements = 1, SpawnRate = 0.1f, Scale = 1f };
		defs.GeneralWave = new StarbugGunnerDefinitions.GunnerWave { SpawnRate = 1000f };
		defs.EasyHazardWaves = defs.EasyEnergyWaves = defs.PickupWaves = new[] { wave };
		return defs;
	}

	static Vector3 Ahead(float z)
	{
		return GunnerLogic.instance.OnRailsShooterObj.transform.position + new Vector3(0f, 0f, z);
	}

	static void FireAtCentre()
	{
		Touch(1, 1000f, TouchPhase.Began);
		EngineHost.RunFrame();
		Touch(1, 1000f, TouchPhase.Ended);
		EngineHost.RunFrame();
	}

	[Fact]
	public void GunnerScansEveryPointOnThePathAndWins()
	{
		ScanningPoint point = null;
		Collider rock = null;
		PlayStage(CommonDefs.EpisodeSubGame.Gunner, 0, 1, () =>
		{
			GunnerStage();
			point = Child<ScanningPoint>(Make<ScanningPointManager>(), "ScanPoint");
			point.gameObject.AddComponent<BoxCollider>();
			point.transform.position = new Vector3(0f, 0f, 8f);
			rock = Make<BoxCollider>("Rock");
			rock.gameObject.AddComponent<GunnerObstacle>();
		});
		Until(() => UnityEngine.Object.FindObjectOfType<GunnerObject>() != null, 3f);
		GunnerObject spawned = UnityEngine.Object.FindObjectOfType<GunnerObject>();
		Assert.True(spawned.transform.position.z > 25f);

		FireAtCentre();
		Assert.True(point.IsScanning);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<LaserFire>());

		// A hit on the way cancels that scan; the next one runs to the end.
		EngineHost.Trigger(rock, GunnerLogic.instance.StarBug.GetComponent<Collider>());
		Assert.Equal(90, GunnerLogic.instance.GetShipHealth());
		Assert.True(EngineHost.Exceptions.Count == 0, EngineHost.Exceptions.FirstOrDefault()?.ToString());
		Assert.False(point.IsScanning);
		FireAtCentre();
		EngineHost.RunSeconds(3.1f);
		Assert.True(point.IsScanned);
		Assert.Empty(EngineHost.Exceptions);
		Until(() => GameMaster.instance.IsPaused(), 3f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ResultsScreenLogic>());
		// 0.1 + 0.5 * 0.9 health + 0.4 * one of two scans, of 5000.
		Assert.Equal(3750, ScoreManager.instance.AllStagesScore().PerformanceScore);
	}

	static Collider StarbugCollider()
	{
		return GunnerLogic.instance.StarBug.GetComponent<Collider>();
	}

	[Fact]
	public void GunnerWinsOnceEveryActivatedGunIsDestroyed()
	{
		EnemyShipProjectiles gun = null;
		Collider trigger = null;
		PlayStage(CommonDefs.EpisodeSubGame.Gunner, 0, 1, () =>
		{
			GunnerStage();
			gun = Make<EnemyShipProjectiles>("Gun");
			gun.gameObject.AddComponent<BoxCollider>();
			gun.transform.position = new Vector3(0f, 0f, 8f);
			gun.Activated = false;
			gun.DamageWhenHit = 50;
			gun.ExplosionPoint = gun.transform;
			gun.ProjectilePrefab = Prefab(Make<Rigidbody>("GunShot").gameObject);
			var gunTrigger = Make<GunTriggerLogic>();
			gunTrigger.GunProjectiles = gun;
			trigger = gunTrigger.gameObject.AddComponent<BoxCollider>();
		});
		EngineHost.RunFrame();
		Assert.Null(GameObject.Find("GunReticle(Clone)"));
		EngineHost.Trigger(trigger, StarbugCollider());
		EngineHost.RunSeconds(2.1f);
		Assert.NotNull(GameObject.Find("GunReticle(Clone)"));
		Assert.NotNull(GameObject.Find("GunShot(Clone)"));
		GunHUD hud = GunnerLogic.instance.GunHUDs[0];
		Assert.True(hud.gameObject.activeSelf);

		FireAtCentre();
		Assert.Equal("50", hud.HealthText.text);
		Assert.False(GameMaster.instance.IsPaused());
		FireAtCentre();
		Assert.Equal("0", hud.HealthText.text);
		EngineHost.RunFrame();
		Assert.Null(GameObject.Find("GunReticle(Clone)"));
		Assert.Empty(EngineHost.Exceptions);
		Until(() => GameMaster.instance.IsPaused(), 3f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ResultsScreenLogic>());
	}

	[Fact]
	public void GunnerPickupsShotOrTouchedGiveEnergyAndHealthUpToFull()
	{
		GunnerObject cell = null;
		Collider health = null, energy = null, rock = null;
		PlayStage(CommonDefs.EpisodeSubGame.Gunner, 0, 1, () =>
		{
			GunnerStage();
			cell = Make<GunnerObject>("Cell");
			cell.gameObject.AddComponent<BoxCollider>();
			cell.tag = "Energy";
			health = Make<BoxCollider>("HealthPickup");
			health.gameObject.AddComponent<ShipHealthPickup>();
			energy = Make<BoxCollider>("EnergyPickup");
			energy.gameObject.AddComponent<ShipEnergyPickup>();
			rock = Make<BoxCollider>("Rock");
			rock.gameObject.AddComponent<GunnerObstacle>();
		});
		cell.Spawn(GunnerLogic.instance, WaveManager.WaveType.Energy, Ahead(6f), Vector3.zero, 0f, -1f, 1f);
		EngineHost.RunSeconds(0.6f);
		FireAtCentre();
		EngineHost.RunSeconds(0.6f);
		Assert.True(cell == null);
		Assert.Equal("1", GunnerLogic.instance.HUDHealth.EnergyText.text);
		EngineHost.Trigger(energy, StarbugCollider());
		Assert.Equal("2", GunnerLogic.instance.HUDHealth.EnergyText.text);

		EngineHost.Trigger(health, StarbugCollider());
		Assert.Equal(100, GunnerLogic.instance.GetShipHealth());
		Assert.False(health.gameObject.activeSelf);
		EngineHost.Trigger(rock, StarbugCollider());
		EngineHost.Trigger(rock, StarbugCollider());
		health.gameObject.SetActive(true);
		EngineHost.Trigger(health, StarbugCollider());
		Assert.Equal(85, GunnerLogic.instance.GetShipHealth());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData("exit")]
	[InlineData("time")]
	[InlineData("health")]
	public void GunnerEndsAtTheExitAtTheTimeObjectiveOrWithNoHealth(string end)
	{
		Collider exit = null, rock = null;
		PlayStage(CommonDefs.EpisodeSubGame.Gunner, 0, 1, () =>
		{
			GunnerStage(end == "time" ? 2f : 0f);
			exit = Make<BoxCollider>("Exit");
			exit.gameObject.AddComponent<GameExitPoint>();
			rock = Make<BoxCollider>("Rock");
			rock.gameObject.AddComponent<GunnerObstacle>();
		});
		EngineHost.RunFrame();
		if (end == "exit")
			EngineHost.Trigger(exit, StarbugCollider());
		for (int i = 0; end == "health" && i < 10; i++)
			EngineHost.Trigger(rock, StarbugCollider());
		EngineHost.RunSeconds(1f);
		Assert.False(GameMaster.instance.IsPaused());
		Until(() => GameMaster.instance.IsPaused(), 3f);
		Assert.Equal(end == "health", UnityEngine.Object.FindObjectOfType<FailedScreenLogic>() != null);
		Assert.Equal(end != "health", UnityEngine.Object.FindObjectOfType<ResultsScreenLogic>() != null);
	}

	[Fact]
	public void HazardFieldWrapsAndReplacesItsHazardsWhichStillHitTheShip()
	{
		HazardFieldSpherical field = null;
		PlayStage(CommonDefs.EpisodeSubGame.Gunner, 0, 1, () =>
		{
			GunnerStage();
			field = Make<HazardFieldSpherical>();
			field.Range = 20f;
			field.NumHazards = 3;
			field.CenterObj = Make<Transform>("Centre");
			field.HazardPrefabs = new[] { WaveObject<GunnerObject>("FieldRock") };
		});
		Func<GunnerObject[]> rocks = () => UnityEngine.Object.FindObjectsOfType<GunnerObject>().Where(r => r.name == "FieldRock(Clone)").ToArray();
		EngineHost.RunFrame();
		field.CenterObj.position = new Vector3(0f, 0f, 100f);
		EngineHost.RunFrame();
		Assert.Equal(3, rocks().Length);
		Assert.All(rocks(), r => Assert.InRange(r.transform.position.z, 79f, 121f));
		EngineHost.Trigger(rocks()[0].GetComponent<Collider>(), StarbugCollider());
		Assert.Equal(90, GunnerLogic.instance.GetShipHealth());
		EngineHost.RunFrames(2);
		Assert.Equal(3, rocks().Length);
		Assert.Empty(EngineHost.Exceptions);
	}

	// ---- Job 17: ship scan and free fly ----

	[Fact]
	public void ShipScanScansTappedPointsOneAtATimeAndWinsWhenAllAreScanned()
	{
		ScanningPoint[] points = null;
		PlayStage(CommonDefs.EpisodeSubGame.Gunner, 0, 1, () =>
		{
			var scan = Make<ShipScan>();
			scan.gameObject.AddComponent<AudioSource>();
			scan.gameObject.AddComponent<CommonGameLogic>().HUDCanvas = Make<Transform>("HUD");
			scan.ThemeDefs = EpisodeManager.instance.ThemeDefs;
			scan.HUDHealth = Hud();
			scan.ScanLaser = Child<LineRenderer>(scan);
			scan.ScanningHUD = Make<Transform>("ScanningHUD");
			scan.ScanningText = Child<Text>(scan.ScanningHUD);
			scan.ScanningFill = Child<Image>(scan.ScanningHUD);
			scan.ScanningAnims = Child<Animation>(scan.ScanningHUD);
			MainCamera(scan);
			scan.StarBug = Ship(scan).transform;
			var guns = Child<ShipProjectiles>(scan.StarBug);
			guns.ProjectilePrefab = Prefab(Make<LaserFire>("Laser").gameObject);
			var manager = Make<ScanningPointManager>();
			points = new[] { Child<ScanningPoint>(manager), Child<ScanningPoint>(manager) };
			for (int i = 0; i < 2; i++)
			{
				points[i].gameObject.AddComponent<BoxCollider>();
				points[i].transform.position = new Vector3(i * 4f - 2f, 0f, 10f);
			}
		});
		Tap(points[0].transform.position);
		Tap(points[1].transform.position);
		Assert.True(points[0].IsScanning);
		Assert.False(points[1].IsScanning);
		EngineHost.RunSeconds(3f);
		Assert.True(points[0].IsScanned);
		Tap(points[1].transform.position);
		EngineHost.RunSeconds(3f);
		Assert.True(points[1].IsScanned);
		Assert.Empty(EngineHost.Exceptions);
		Until(() => GameMaster.instance.IsPaused(), 3f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ResultsScreenLogic>());
		Assert.Equal(5000, ScoreManager.instance.AllStagesScore().PerformanceScore);
	}

	[Fact]
	public void FreeFlyWinsAtItsTimeObjective()
	{
		PlayStage(CommonDefs.EpisodeSubGame.Gunner, 0, 1, () =>
		{
			var fly = Make<FreeFlyLogic>();
			fly.gameObject.AddComponent<CommonGameLogic>().HUDCanvas = Make<Transform>("HUD");
			fly.ThemeDefs = EpisodeManager.instance.ThemeDefs;
			fly.HUDHealth = Hud();
			fly.TimeObjective = 2f;
			MainCamera(fly);
		});
		EngineHost.RunSeconds(3f);
		Assert.False(GameMaster.instance.IsPaused());
		Assert.Empty(EngineHost.Exceptions);
		Until(() => GameMaster.instance.IsPaused(), 2f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ResultsScreenLogic>());
		Assert.Equal(5000, ScoreManager.instance.AllStagesScore().PerformanceScore);
	}

	// ---- Job 18: SlipStream ----

	// A SlipStream stage with three stages of waves down a tunnel from z 50 to z 0.
	static void SlipStreamStage()
	{
		var game = Make<SlipStream>();
		game.gameObject.AddComponent<AudioSource>();
		game.ThemeDefs = EpisodeManager.instance.ThemeDefs;
		game.StageDefs = new[] { 3, 3, 3 }.Select(n => new SlipStream.StageDefinition { TimeBetweenWaves = 0.5f, WavesToComplete = n }).ToArray();
		game.DistanceHUD = Make<DistanceMeter>();
		game.DistanceHUD.Dot = Child<Transform>(game.DistanceHUD, "Dot");
		game.DistanceHUD.Destination = Child<Transform>(game.DistanceHUD, "Destination");
		game.DistanceHUD.Destination.position = new Vector3(90f, 0f, 0f);
		game.Tutorial = Make<Transform>("Tutorial");
		game.StarBug = Make<ShipLeftRightControl>("Starbug");
		game.StarBug.Target = Ship(game.StarBug).transform;
		game.StartNode = Child<Transform>(game, "Start");
		game.StartNode.position = new Vector3(0f, 0f, 50f);
		game.EndNode = Child<Transform>(game, "End");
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
		waves.AsteroidPrefabs = new[] { WaveObject<SlipStreamObject>("Rock") };
		waves.EnergyPrefabs = new[] { WaveObject<SlipStreamObject>("Energy") };
		waves.DebrisPrefabs = new[] { WaveObject<SlipStreamObject>("Debris") };
		waves.HealthPrefab = WaveObject<SlipStreamObject>("Health");
		var wave = new[] { new SlipStreamDefinitions.SlipStreamWave { NumElements = 2, SpawnRate = 0.1f, AngleRange = 90f } };
		defs.EasyHazardWaves = defs.MediumHazardWaves = defs.EasyDebrisWaves = defs.MediumDebrisWaves = defs.EasyEnergyWaves = defs.PickupWaves = wave;
	}

	[Fact]
	public void SlipStreamRunsItsStageWavesDownTheTunnelToTheResults()
	{
		PlayStage(CommonDefs.EpisodeSubGame.TimeSurf, 0, 1, SlipStreamStage);
		Assert.True(SlipStream.instance.Tutorial.gameObject.activeSelf);
		Transform ship = SlipStream.instance.StarBug.Target;
		Vector3 start = ship.position;
		LeftRightButtonControls.instance.OnPressedLeft();
		EngineHost.RunSeconds(0.5f);
		LeftRightButtonControls.instance.OnReleasedLeft();
		Assert.True(ship.position.x < start.x - 0.5f);
		Until(() => UnityEngine.Object.FindObjectOfType<SlipStreamObject>() != null, 1f);
		Transform tunnelObject = UnityEngine.Object.FindObjectOfType<SlipStreamObject>().transform;
		Assert.Equal(30f, SlipStream.instance.DistanceHUD.Dot.position.x, 3);
		EngineHost.RunFrames(6);
		Assert.InRange(tunnelObject.localPosition.z, 30f, 48f);
		Assert.False(GameMaster.instance.IsPaused());
		Until(() => GameMaster.instance.IsPaused(), 2f);
		Assert.Equal(90f, SlipStream.instance.DistanceHUD.Dot.position.x, 3);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ResultsScreenLogic>());
		Assert.Equal(5000, ScoreManager.instance.AllStagesScore().PerformanceScore);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(2)]
	public void SlipStreamLaterStagesHaveWavesToo(int stage)
	{
		PlayStage(CommonDefs.EpisodeSubGame.TimeSurf, stage, stage + 1, SlipStreamStage);
		EngineHost.RunFrame();
		Assert.False(SlipStream.instance.Tutorial.gameObject.activeSelf);
		Until(() => UnityEngine.Object.FindObjectOfType<SlipStreamObject>() != null, 1.5f);
		Assert.Empty(EngineHost.Exceptions);
		Until(() => GameMaster.instance.IsPaused(), 3f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ResultsScreenLogic>());
	}

	[Fact]
	public void SlipStreamPickupsFeedTheShipUpToFullAndTenHitsFail()
	{
		PlayStage(CommonDefs.EpisodeSubGame.TimeSurf, 0, 1, SlipStreamStage);
		EngineHost.RunFrame();
		Collider ship = SlipStream.instance.StarBug.Target.GetComponent<Collider>();
		Action<WaveManager.WaveType> touch = type =>
		{
			var obj = Make<SlipStreamObject>();
			obj.Spawn(SlipStream.instance, type, Vector3.zero, Vector3.forward, 1f, 10f, 0f);
			EngineHost.Trigger(obj.gameObject.AddComponent<BoxCollider>(), ship);
		};
		touch(WaveManager.WaveType.Health);
		touch(WaveManager.WaveType.Energy);
		Assert.Equal(100, SlipStream.instance.GetHealth());
		Assert.Equal("1", SlipStream.instance.HUDHealth.EnergyText.text);
		touch(WaveManager.WaveType.Debris);
		touch(WaveManager.WaveType.Health);
		Assert.Equal(95, SlipStream.instance.GetHealth());
		for (int i = 0; i < 9; i++)
			touch(WaveManager.WaveType.Hazard);
		Assert.False(GameMaster.instance.IsPaused());
		touch(WaveManager.WaveType.Hazard);
		Assert.Equal(0, SlipStream.instance.GetHealth());
		Assert.True(GameMaster.instance.IsPaused());
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<FailedScreenLogic>());
		Assert.Empty(EngineHost.Exceptions);
	}

	// ---- Job 19: pod remote ----

	// A pod stage: the pod driven along +z through a hazard field, with waves ahead of it.
	static void PodStage(float timeLimit)
	{
		var game = Make<PodRemoteLogic>();
		game.gameObject.AddComponent<CommonGameLogic>().HUDCanvas = Make<Transform>("HUD");
		game.StageDefs = new[] { new PodRemoteLogic.StageDefinition { TimeLimit = timeLimit, DistanceToTravel = 20 } };
		game.ThemeDefs = EpisodeManager.instance.ThemeDefs;
		game.TextBox = Make<CharacterTextBox>();
		game.TextBox.TextBox = Child<SpeechBox>(game.TextBox);
		game.TextBox.SpeechBoxObj = Child<CharacterSpeechBox>(game.TextBox);
		game.TextBox.Sequences = new CharacterTextBox.TextBoxSequence[0];
		game.Tutorial = Make<Transform>("Tutorial");
		game.TimerText = Make<Text>();
		game.HUDAnims = Make<Animation>();
		game.DistMeter = Make<DistanceMeter>();
		game.DistMeter.Dot = Child<Transform>(game.DistMeter, "Dot");
		game.DistMeter.Destination = Child<Transform>(game.DistMeter, "Destination");
		game.HUDHealth = Hud();
		game.CameraShakeObj = MainCamera(game).gameObject.AddComponent<CameraShake>();
		var damage = game.gameObject.AddComponent<DamageMaterial>();
		damage.GameDefs = EpisodeManager.instance.Games;
		var skin = game.gameObject.AddComponent<MeshRenderer>();
		skin.sharedMaterial = new Material();
		damage.MaterialObject = skin.transform;
		Explosions();

		game.Pod = Make<SlideController>("Pod");
		game.Pod.MaxSpeed = 10f;
		game.Pod.Accel = 20f;
		game.Pod.gameObject.AddComponent<Rigidbody>().useGravity = false;
		game.Pod.gameObject.AddComponent<CapsuleCollider>();
		game.Pod.tag = "Player";
		var bumper = game.Pod.gameObject.AddComponent<RigidbodyDamageController>();
		bumper.PodGameLogic = game;
		bumper.gameObject.AddComponent<AudioSource>();
		bumper.HitBig = bumper.HitSmall = new[] { new AudioClip("Hit", 0.2f) };

		var defs = Make<PodWaveDefinitions>();
		var wave = new PodWaveDefinitions.PodWave { NumElements = 1, SpawnRate = 0.1f, AngleRange = 3f };
		defs.GeneralWave = new PodWaveDefinitions.PodWave { SpawnRate = 1000f };
		defs.EasyHazardWaves = defs.EasyEnergyWaves = new[] { wave };
		var waves = game.gameObject.AddComponent<WaveManager>();
		waves.StartDelayTime = 1f;
		waves.PodDefinitions = defs;
		waves.AsteroidPrefabs = new[] { WaveObject<PodWaveObject>("Rock") };
		waves.EnergyPrefabs = new[] { WaveObject<PodWaveObject>("Energy") };

		var field = Make<HazardField>();
		field.NumHazards = 2;
		field.TopLeft = Child<Transform>(field, "TopLeft");
		field.TopLeft.position = new Vector3(-5f, 0f, 20f);
		field.BottomRight = Child<Transform>(field, "BottomRight");
		field.BottomRight.position = new Vector3(5f, 0f, 10f);
		field.HazardPrefabs = new[] { WaveObject<HazardFieldObject>("FieldRock") };
	}

	static void HoldTouch()
	{
		Touch(1, 640f, TouchPhase.Began);
		EngineHost.RunFrame();
	}

	[Fact]
	public void PodDrivesItsDistanceThroughHazardsWithinTheTimeLimit()
	{
		PlayStage(CommonDefs.EpisodeSubGame.PodRemote, 0, 1, () => PodStage(30f));
		EngineHost.RunSeconds(2f);
		Transform pod = PodRemoteLogic.instance.Pod.transform;
		HoldTouch();
		EngineHost.RunSeconds(0.5f);
		Assert.True(pod.position.z > 1f);
		EngineHost.Collide(pod.GetComponent<Collider>(), Make<BoxCollider>("Rock"), new Vector3(0f, 0f, 10f));
		Assert.Equal(95f, PodRemoteLogic.instance.Health);
		HazardFieldObject fieldRock = UnityEngine.Object.FindObjectOfType<HazardFieldObject>();
		Assert.InRange(fieldRock.transform.position.z, 10f, 20f);
		EngineHost.Trigger(fieldRock.GetComponent<Collider>(), pod.GetComponent<Collider>());
		Assert.Equal(85f, PodRemoteLogic.instance.Health);
		Assert.False(fieldRock.gameObject.activeSelf);
		Until(() => UnityEngine.Object.FindObjectOfType<PodWaveObject>() != null, 2f);
		Assert.True(UnityEngine.Object.FindObjectOfType<PodWaveObject>().transform.position.z > pod.position.z);
		Assert.Empty(EngineHost.Exceptions);
		Until(() => GameMaster.instance.IsPaused(), 6f);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<ResultsScreenLogic>());
		// 0.1 + 0.5 * 0.85 health + 0.4 for 15 or more seconds left, of 5000.
		Assert.Equal(4625, ScoreManager.instance.AllStagesScore().PerformanceScore);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void PodFailsWhenTheTimeRunsOutOrItsHealthReachesZero(bool crash)
	{
		PlayStage(CommonDefs.EpisodeSubGame.PodRemote, 0, 1, () => PodStage(3f));
		EngineHost.RunSeconds(2.5f);
		if (crash)
			EngineHost.Collide(PodRemoteLogic.instance.Pod.GetComponent<Collider>(), Make<BoxCollider>("Rock"), new Vector3(0f, 0f, 200f));
		Assert.Equal(crash, GameMaster.instance.IsPaused());
		Until(() => GameMaster.instance.IsPaused(), 3f);
		Assert.Equal(crash ? 0f : 100f, PodRemoteLogic.instance.Health);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<FailedScreenLogic>());
		Assert.Empty(EngineHost.Exceptions);
	}
}
