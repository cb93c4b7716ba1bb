/*
 * Builds explore-ship, puzzle, endless and planet levels in code and plays them through
 * EngineHost, checking what the player meets: sections joining and leaving, enemies, hazards,
 * pickups, puzzle triggers, the car, an escort and the score. Small builders make each part as a
 * prefab would hold it. Level and Section lay out sections, and Add places one component in a
 * section's logic group. StartSubGame hands a level builder to PlaySubgame, which runs the story
 * on to the scene "Level". Tests then drive input with Press or the mouse, step frames, and send
 * trigger messages with Touch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Logic = ShipEnvironmentLogicObject.Type;
using Object = UnityEngine.Object;
using C = ConditionLogic;

/// <summary>Jobs 20 to 23: explore ship, level puzzles, endless environment, planet.</summary>
public class ExploreTests : EngineTest
{
	/// <summary>
	/// Makes a T under parent, or at the root when parent is null, and sets only its local z, so x
	/// and y stay 0; with no parent, local z is also world z.
	/// </summary>
	static T At<T>(string name, Transform parent, float z) where T : Component
	{
		T c = Make<T>(name, parent);
		c.transform.localPosition = new Vector3(0f, 0f, z);
		return c;
	}

	/// <summary>
	/// Sends the message from the trigger's collider to the other's. A BoxCollider is added first
	/// when the trigger object has none, while the other side's Collider is passed as found. Pass
	/// "OnTriggerExit" to leave.
	/// </summary>
	static void Touch(Component trigger, Component other, string message = "OnTriggerEnter")
	{
		EngineHost.Trigger(trigger.GetComponent<Collider>() ?? trigger.gameObject.AddComponent<BoxCollider>(), other.GetComponent<Collider>(), message);
	}

	/// <summary>
	/// One touch beginning at (640, 200) for this finger id; later taps in a test use a new id each
	/// time.
	/// </summary>
	static void Press(int finger = 0)
	{
		Input.SetTouches(Input.MakeTouch(finger, new Vector2(640f, 200f), TouchPhase.Began));
	}

	/// <summary>A character as the game's prefabs hold it: body, model and gun with its shot.</summary>
	static TaldaRiaThirdPersonController Character(string name, string tag, CharacterDefinitions defs)
	{
		var body = Make<TaldaRiaThirdPersonController>(name);
		// The tag comes from the argument, so the same builder gives the player, enemies and NPCs.
		body.tag = tag;
		var box = body.gameObject.AddComponent<BoxCollider>();
		// A box 1 by 2 by 1 centred one unit up spans y 0 to 2 from the body's feet.
		box.center = Vector3.up;
		box.size = new Vector3(1f, 2f, 1f);
		var logic = body.gameObject.AddComponent<TaldaRiaCharacterLogic>();
		logic.CharacterDefs = defs;
		logic.CurrentCharacter = Make<Transform>("Model", body.transform);
		logic.GroundHUD = Make<Transform>("GroundHUD", body.transform);
		body.gameObject.AddComponent<AudioSource>();
		var gun = body.gameObject.AddComponent<GunProjectiles>();
		gun.SourceObj = At<Transform>("Muzzle", body.transform, 0.5f);
		gun.ShootSFX = new[] { new AudioClip("Shot", 0.1f) };
		// The shot is built as a scene object and passed to EngineHost.MakePrefab; the gun keeps
		// the transform of what that returns.
		var shot = Make<GunProjectile>("Shot");
		shot.gameObject.AddComponent<Rigidbody>();
		gun.ProjectilePrefab = EngineHost.MakePrefab(shot.gameObject).transform;
		return body;
	}

	static CharacterDefinitions Defs()
	{
		// Definitions with no characters, whose general enemy prefab is a Character tagged Enemy
		// and built from these same definitions.
		var defs = ScriptableObject.CreateInstance<CharacterDefinitions>();
		defs.Characters = new CharacterDefinitions.CharacterDefinition[0];
		defs.GeneralEnemyPrefab = EngineHost.MakePrefab(Character("Enemy", "Enemy", defs).gameObject).transform;
		return defs;
	}

	/// <summary>Boots the first scene and plays its subgame as the given type, in the scene "Level".</summary>
	static void StartSubGame(CommonDefs.EpisodeSubGame type, Action level)
	{
		// Registered first, so the shared scene can be built when the game loads it by name; the
		// first test checks it is among the loaded scenes.
		EngineHost.RegisterScene("ExploreShipCommon", ExploreShipCommon);
		PlaySubgame(type, "Level", level);
	}

	/// <summary>The explore levels' shared scene: the level logic with the player, camera and HUD.</summary>
	static void ExploreShipCommon()
	{
		var logic = Make<ExploreShipLogic>();
		// Read from the running EpisodeManager, so this builder works only after the first scene
		// has booted.
		logic.ThemeDefs = EpisodeManager.instance.ThemeDefs;
		HealthHUD hud = logic.HUDHealth = Make<HealthHUD>("HUD");
		hud.HealthText = Make<Text>("Health", hud.transform);
		hud.EnergyText = Make<Text>("Energy", hud.transform);
		hud.CrossFill = Make<Image>("Fill", hud.transform);
		// The player gets a PlayerRunnerController whose crosshair is a RectTransform under the
		// HUD, and a camera pivot 2 up and 4 back that the SimpleCam, tagged MainCamera, follows.
		Transform player = (logic.Player = Character("Player", "Player", Defs())).transform;
		var runner = player.gameObject.AddComponent<PlayerRunnerController>();
		runner.SpineRotate = Make<Transform>("Spine", player);
		runner.EnemyHUDInteraction = Make<RectTransform>("Crosshair", hud.transform);
		logic.CameraPivot = Make<Transform>("Pivot", player);
		logic.CameraPivot.localPosition = new Vector3(0f, 2f, -4f);
		logic.CameraLogic = Make<SimpleCam>("Camera");
		logic.CameraLogic.gameObject.AddComponent<Camera>().tag = "MainCamera";
		logic.CameraLogic.Target = logic.CameraPivot;
		logic.DistanceHUD = Meter();
		var common = Make<CommonGameLogic>();
		common.GameDefs = EpisodeManager.instance.Games;
		common.HUDCanvas = hud.transform;
	}

	static DistanceMeter Meter()
	{
		// The dot starts at the meter's origin and the goal sits 10 along z; the endless test
		// expects the dot to stop at z 10.
		var meter = Make<DistanceMeter>("Meter");
		meter.Dot = Make<Transform>("Dot", meter.transform);
		meter.Destination = At<Transform>("Goal", meter.transform, 10f);
		return meter;
	}

	/// <summary>A level of sections 8 long along z; the next joins 4 past an end.</summary>
	static ShipEnvironmentCreator Level(int count)
	{
		var creator = Make<ShipEnvironmentCreator>("Level");
		creator.CharacterDefs = Defs();
		creator.NextSectionDistance = 4f;
		creator.CorridorSections = Make<Transform>("Corridors");
		creator.JunctionSections = Make<Transform>("Junctions");
		// Each LevelMap entry holds section i under CorridorSections with no logic objects yet;
		// Add appends to them later.
		creator.LevelMap = Enumerable.Range(0, count).Select(i => new ShipEnvironmentCreator.EnvSection { Section = Section(i, creator.CorridorSections, 8f), SectionLogicObjects = new ShipEnvironmentLogicObject[0] }).ToArray();
		return creator;
	}

	static ShipEnvironmentObject Section(int i, Transform parent, float length)
	{
		// The start connection sits at the section's origin and the end at local z equal to
		// length, so a negative length, as in the endless test, points the section along -z.
		var section = Make<ShipEnvironmentObject>("Section" + i, parent);
		section.StartConnection = Make<Transform>("Start", section.transform);
		section.EndConnection = At<Transform>("End", section.transform, length);
		section.LogicSections = Make<Transform>("Logic", section.transform);
		return section;
	}

	/// <summary>A logic group of the level map's section, holding one T at z in the section.</summary>
	static T Add<T>(ShipEnvironmentCreator creator, int section, Logic type, float z) where T : Component
	{
		// Makes a group named after the logic type under the section's LogicSections and appends
		// it to that entry's SectionLogicObjects. One T is placed in the group at local z,
		// measured from the section's start.
		ShipEnvironmentCreator.EnvSection entry = creator.LevelMap[section];
		var group = Make<ShipEnvironmentLogicObject>(type.ToString(), entry.Section.LogicSections);
		group.LogicType = type;
		entry.SectionLogicObjects = entry.SectionLogicObjects.Append(group).ToArray();
		return At<T>(typeof(T).Name, group.transform, z);
	}

	/// <summary>
	/// World z; the explore levels run forward along +z.
	/// </summary>
	static float Z(Component c) { return c.transform.position.z; }

	[Fact]
	public void ExploreShipChainsSectionsFightsCollectsAndExitsWithAScore()
	{
		// The builder runs inside PlaySubgame, so the level's parts are caught in these locals for
		// the checks below.
		ShipEnvironmentCreator level = null;
		EnemySpawnPoint spawn = null;
		ShipHealthPickup health = null;
		ShipEnergyPickup energy = null;
		GameExitPoint exit = null;
		StartSubGame(CommonDefs.EpisodeSubGame.ExploreShip, () =>
		{
			level = Level(3);
			// Section 1 starts at z 8, so the spawn point is at world z 14 and the pickups at 8
			// and 9; the exit in section 2 is at 16 + 4 = 20.
			spawn = Add<EnemySpawnPoint>(level, 1, Logic.Spawners, 6f);
			spawn.WayPoints = new EnemySpawnPoint.WayPoint[0];
			health = Add<ShipHealthPickup>(level, 1, Logic.Health, 0f);
			energy = Add<ShipEnergyPickup>(level, 1, Logic.Energy, 1f);
			exit = Add<GameExitPoint>(level, 2, Logic.ExitPoint, 4f);
		});
		EngineHost.RunFrame();
		Assert.Contains("ExploreShipCommon", EngineHost.ScenesLoaded);
		TaldaRiaThirdPersonController player = ExploreShipLogic.instance.Player;
		// Single needs exactly one object tagged Enemy: the spawned one, and not the prefab made
		// by Defs.
		var enemy = GameObject.FindGameObjectsWithTag("Enemy").Single().GetComponent<TaldaRiaThirdPersonController>();

		// Walking on, the player meets the enemy, which shoots once its alert time is up.
		Press();
		var crosshair = player.GetComponent<PlayerRunnerController>().EnemyHUDInteraction;
		// The crosshair shows once the walking player nears the enemy, which the next check places
		// past z 5.
		Until(() => crosshair.gameObject.activeSelf);
		Assert.True(Z(player) > 5f);
		Until(() => Object.FindObjectsOfType<GunProjectile>().Any());
		Touch(Object.FindObjectOfType<GunProjectile>(), player);
		// From the full 100 used in the car test's 100 - 15 - 1, one enemy shot leaves 50.
		Assert.Equal(50f, player.m_Health);

		// Two taps fire two shots that kill it.
		for (int i = 1; i <= 2; i++)
		{
			// Each tap comes half a second after the last with a new finger. Two frames let the
			// shot spawn before Last() takes the newest projectile to the enemy.
			EngineHost.RunSeconds(0.5f);
			Press(i);
			EngineHost.RunFrames(2);
			Touch(Object.FindObjectsOfType<GunProjectile>().Last(), enemy);
		}
		// Two hits take the enemy to 0, and a frame later the crosshair hides.
		Assert.Equal(0f, enemy.m_Health);
		EngineHost.RunFrame();
		Assert.False(crosshair.gameObject.activeSelf);

		Touch(health, player);
		Touch(energy, player);
		// The health pickup adds 5, taking 50 to 55, and the energy pickup adds 1, shown as the
		// text "1".
		Assert.Equal(55f, player.m_Health);
		Assert.Equal("1", ExploreShipLogic.instance.HUDHealth.EnergyText.text);

		// Past the second section's join the first goes and the third joins on.
		Press(3);
		// Section 2 must start at z 16, right after two sections of 8.
		Until(() => !level.LevelMap[0].Section.gameObject.activeSelf);
		Assert.True(level.LevelMap[2].Section.gameObject.activeSelf);
		Assert.Equal(16f, Z(level.LevelMap[2].Section), 3);
		Until(() => Z(player) >= Z(exit));
		Touch(exit, player);
		Assert.Empty(EngineHost.Exceptions);
		ScoreManager.GameStageScore score = ScoreManager.instance.AllStagesScore();
		// The expected score uses the same float arithmetic and truncating cast as the sum, (0.1 +
		// 0.55 * 0.6 + 0.3) * 5000, about 3650, so rounding cannot make them differ.
		Assert.Equal((int)((0.1f + 0.55f * 0.6f + 0.3f) * 5000f), score.PerformanceScore);
		Assert.Equal(1, score.EnergyCollected);
		Assert.NotNull(Object.FindObjectOfType<ResultsScreenLogic>());
	}

	[Fact]
	public void WalkingBackFromTheLastSectionsBringsEachPreviousSectionBackInItsPlace()
	{
		ShipEnvironmentCreator level = null;
		Rigidbody crate = null;
		StartSubGame(CommonDefs.EpisodeSubGame.ExploreShip, () =>
		{
			level = Level(3);
			// Rotate works in the end connection's own space, so the end at (0, 0, 8) turns to
			// face -x.
			level.LevelMap[0].Section.EndConnection.Rotate(0f, -90f, 0f);
			// A rigidbody in section 0's physics group, which has to be active again once section
			// 0 returns.
			crate = Add<Rigidbody>(level, 0, Logic.Physics, 2f);
		});
		// The first section turns left, so the later ones run along -x at z 8; each step is one frame at a point.
		Transform player = ExploreShipLogic.instance.Player.transform;
		Func<int, bool> shown = i => level.LevelMap[i].Section.gameObject.activeSelf;
		// Section 1 runs from x 0 to -8 and section 2 from -8 to -16, so the player goes into
		// section 2 and then walks back to -9 and -1.
		foreach (float x in new[] { -5f, -13f, -9f, -1f })
		{
			player.position = new Vector3(x, 0f, 8f);
			EngineHost.RunFrames(2);
		}
		// Back at x -1, sections 0 and 1 show and 2 is gone, and section 0 must return at the
		// origin with no turn.
		Assert.True(shown(0) && shown(1) && !shown(2));
		Assert.Equal(Vector3.zero, level.LevelMap[0].Section.transform.position);
		Assert.Equal(0f, level.LevelMap[0].Section.transform.eulerAngles.y, 3);
		Assert.True(crate.gameObject.activeInHierarchy);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void OnlyKillsOfTheAttackersCountedAsSpawnedCountTowardTheScore()
	{
		GameExitPoint exit = null;
		StartSubGame(CommonDefs.EpisodeSubGame.ExploreShip, () =>
		{
			ShipEnvironmentCreator level = Level(2);
			// Two spawn points at one place, one attacker and one stealth; both enemies are then
			// killed with a hit of 100.
			foreach (EnemySpawnPoint.Type type in new[] { EnemySpawnPoint.Type.Attacker, EnemySpawnPoint.Type.Stealth })
			{
				var spawn = Add<EnemySpawnPoint>(level, 1, Logic.Spawners, 6f);
				spawn.EnemyType = type;
				spawn.WayPoints = new EnemySpawnPoint.WayPoint[0];
			}
			exit = Add<GameExitPoint>(level, 1, Logic.ExitPoint, 7f);
		});
		foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
			enemy.GetComponent<TaldaRiaThirdPersonController>().HitCharacter(Vector3.zero, 100f);
		EngineHost.RunFrames(2);
		Touch(exit, ExploreShipLogic.instance.Player);
		// The full 5000 needs a whole kill share, which holds only if the stealth enemy is not
		// counted among the spawned attackers.
		Assert.Equal(5000, ScoreManager.instance.AllStagesScore().PerformanceScore);
	}

	[Fact]
	public void ASentryShootsAndAStealthGuardOnPatrolSeesThePlayer()
	{
		EnemySpawnPoint guard = null;
		StartSubGame(CommonDefs.EpisodeSubGame.ExploreShip, () =>
		{
			ShipEnvironmentCreator level = Level(2);
			guard = Add<EnemySpawnPoint>(level, 1, Logic.Spawners, 4f);
			guard.EnemyType = EnemySpawnPoint.Type.Stealth;
			// Turned to face -z, toward the oncoming player. The guard stands at world z 12 and
			// its one post at z 10, where it waits 100 seconds.
			guard.transform.Rotate(0f, 180f, 0f);
			guard.WayPoints = new[] { new EnemySpawnPoint.WayPoint { Node = At<Transform>("Post", guard.transform.parent, 2f), WaitTime = 100f } };
			// A sentry at z 5 in section 0 fires the enemy gun's shot prefab.
			var sentry = Add<SentryGunLogic>(level, 0, Logic.Hazards, 5f);
			sentry.CharDefs = level.CharacterDefs;
			sentry.FirePoint = sentry.transform;
			sentry.ProjectilePrefab = level.CharacterDefs.GeneralEnemyPrefab.GetComponent<GunProjectiles>().ProjectilePrefab;
		});
		TaldaRiaThirdPersonController player = ExploreShipLogic.instance.Player;
		Until(() => Object.FindObjectsOfType<GunProjectile>().Any());
		Touch(Object.FindObjectOfType<GunProjectile>(), player);
		// The sentry shot costs 5, taking 100 to 95.
		Assert.Equal(95f, player.m_Health);
		// When the first shot lands, the guard is part-way from z 12 toward its post at 10.
		Assert.InRange(Z(GameObject.FindWithTag("Enemy").transform), 10.5f, 11.5f);
		Press();
		Until(() => player.GetComponent<PlayerRunnerController>().EnemyHUDInteraction.gameObject.activeSelf);
		// The stealth guard sees the player, shown by the crosshair, while the player is still
		// between z 2.5 and 4.
		Assert.InRange(Z(player), 2.5f, 4f);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HazardsHurtThePlayerPastTheLastSectionUntilHealthAtZeroFails()
	{
		ShipEnvironmentCreator level = null;
		ShipParticleHazard steam = null;
		GameExitPoint exit = null;
		StartSubGame(CommonDefs.EpisodeSubGame.ExploreShip, () =>
		{
			level = Level(2);
			Transform laser = Add<LaserHazard>(level, 1, Logic.Hazards, 4f).transform;
			// Raised one unit and turned to face -z, at world z 12.
			laser.localPosition += Vector3.up;
			laser.Rotate(0f, 180f, 0f);
			steam = Add<ShipParticleHazard>(level, 1, Logic.Hazards, 6f);
			steam.HazardType = ShipParticleHazard.Type.Object;
			steam.Damage = 100f;
			exit = Add<GameExitPoint>(level, 1, Logic.ExitPoint, 7f);
		});
		TaldaRiaThirdPersonController player = ExploreShipLogic.instance.Player;
		Press();
		// Section 1 ends at z 16. Past 21, the last section must still be active, and the laser on
		// the way has cost 25 to 50 health.
		Until(() => Z(player) > 21f);
		Assert.Empty(EngineHost.Exceptions);
		Assert.True(level.LevelMap[1].Section.gameObject.activeSelf);
		Assert.InRange(player.m_Health, 50f, 75f);
		Touch(steam, player);
		EngineHost.RunFrames(2);
		// Steam with damage 100 takes the rest; at 0 the failed screen shows, and touching the
		// exit afterwards gives no results screen.
		Assert.Equal(0f, player.m_Health);
		Assert.NotNull(Object.FindObjectOfType<FailedScreenLogic>());
		Touch(exit, player);
		Assert.Null(Object.FindObjectOfType<ResultsScreenLogic>());
	}

	[Fact]
	public void TheCarCoastsAndRunningDownAnNpcHurtsBoth()
	{
		StartSubGame(CommonDefs.EpisodeSubGame.ExploreShip, () =>
		{
			ShipEnvironmentCreator level = Level(2);
			// In driving mode, pressing swaps the character's model for a clone of the car prefab,
			// named "Car(Clone)".
			level.IsDriving = true;
			level.VehiclePrefab = EngineHost.MakePrefab(new GameObject("Car")).transform;
		});
		TaldaRiaThirdPersonController player = ExploreShipLogic.instance.Player;
		var crash = player.gameObject.AddComponent<CarDamage>();
		crash.PlayerLogic = player;
		crash.HitBig = new[] { new AudioClip("Crash", 0.5f) };
		Press();
		EngineHost.RunSeconds(1f);
		Assert.Equal("Car(Clone)", player.GetComponent<TaldaRiaCharacterLogic>().CurrentCharacter.name);
		// A held press drives at 8 along z; after release the car coasts and slows to between 4
		// and 7 a second later.
		Assert.Equal(8f, player.m_Rigidbody.velocity.z, 3);
		Input.SetTouches(Input.MakeTouch(0, new Vector2(640f, 200f), TouchPhase.Ended));
		EngineHost.RunSeconds(1f);
		Assert.InRange(player.m_Rigidbody.velocity.z, 4f, 7f);
		var npc = Character("NPC", "NPC", null);
		// A collision at 20 along z kills the NPC and costs the player 15 plus 1 from the full
		// 100.
		EngineHost.Collide(player.GetComponent<Collider>(), npc.GetComponent<Collider>(), new Vector3(0f, 0f, 20f));
		Assert.Equal(0f, npc.m_Health);
		Assert.Equal(100f - 15f - 1f, player.m_Health);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void EscortWalksItsNodesWithTheirActionsAndTheCameraTurnsAtARotationPoint()
	{
		FollowNodesController escort = null;
		ActionObject hatch = null;
		CameraRotationPoint corner = null;
		StartSubGame(CommonDefs.EpisodeSubGame.ExploreShip, () =>
		{
			ShipEnvironmentCreator level = Level(2);
			escort = Character("Escort", "NPC", level.CharacterDefs).gameObject.AddComponent<FollowNodesController>();
			escort.CharacterName = CommonDefs.CharacterName.Lister;
			escort.CharacterDefs = level.CharacterDefs;
			NodeLogic node = Add<NodeLogic>(level, 0, Logic.PathNodes, 1f);
			// The group's PathNodesForCharacter gives this group's nodes to the escort; the nodes
			// sit at z 1, 3 and 5.
			node.transform.parent.GetComponent<ShipEnvironmentLogicObject>().PathNodesForCharacter = escort;
			foreach (float z in new[] { 3f, 5f })
			{
				node = At<NodeLogic>("Node", node.transform.parent, z);
				node.TriggerActions = new ActionObject[0];
			}
			// Only the last node, at z 5, waits 1 second and triggers the hatch, which starts
			// disabled.
			node.TimeDelay = 1f;
			hatch = Make<ActionObject>("Hatch");
			hatch.Type = ActionObject.ActionType.Activity;
			hatch.IsDisableAtStart = true;
			node.TriggerActions = new[] { hatch };
			corner = Make<CameraRotationPoint>("Corner");
			// The corner is turned 90 degrees about y, so it faces +x.
			corner.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		});
		EngineHost.RunFrame();
		Until(() => hatch.gameObject.activeSelf);
		// The hatch turns on only once the escort reaches the last node, so it stands at z 5 to
		// one decimal place.
		Assert.Equal(5f, Z(escort), 1);

		TaldaRiaThirdPersonController player = ExploreShipLogic.instance.Player;
		Touch(corner, player);
		EngineHost.RunSeconds(3f);
		Press();
		EngineHost.RunSeconds(0.5f);
		// After the corner, the run goes mostly along +x: the x speed is over twice the z speed.
		Assert.True(player.m_Rigidbody.velocity.x > 2f * Mathf.Abs(player.m_Rigidbody.velocity.z));
		Assert.Empty(EngineHost.Exceptions);
	}

	static ActionObject Door(string name)
	{
		// A door with an Animation and 1-second Open and Close clips, so a test can read which
		// clip played last and how many plays there were.
		var door = Make<ActionObject>(name);
		door.gameObject.AddComponent<Animation>();
		door.ActivateClip = new AnimationClip("Open", 1f);
		door.DeactivateClip = new AnimationClip("Close", 1f);
		return door;
	}

	[Fact]
	public void PuzzleSwitchAndPadOpenTheDoorAndTheItemIsCollected()
	{
		TriggerLogic button = null, pad = null;
		ActionObject door = null, bridge = null;
		CollectableItem item = null;
		Collider player = null;
		StartSubGame(CommonDefs.EpisodeSubGame.ExploreShip, () =>
		{
			player = Make<BoxCollider>("Player");
			player.tag = "Player";
			button = Make<TriggerLogic>("Switch");
			pad = Make<TriggerLogic>("Pad");
			pad.TriggerType = TriggerLogic.Type.PressurePad;
			door = Door("Door");
			door.IsDisableAtStart = true;
			bridge = Make<ActionObject>("Bridge");
			bridge.Type = ActionObject.ActionType.Activity;
			bridge.IsDisableAtStart = true;
			var condition = Make<C>();
			// OnOff needs both the switch and the pad: while both hold, the door opens and the
			// bridge (an Activity) is on, and both undo when the pad is left.
			condition.Triggers = new[] { button, pad };
			condition.Condition = C.ConditionType.OnOff;
			condition.ActionObjects = new[] { door, bridge };
			item = Make<CollectableItem>("Item");
			item.CollectableIndex = 3;
			item.gameObject.AddComponent<AudioSource>();
		});
		EngineHost.RunFrame();
		Animation doorAnim = door.GetComponent<Animation>();
		Touch(button, player);
		EngineHost.RunFrame();
		// The switch alone is not enough.
		Assert.False(bridge.gameObject.activeSelf);
		Touch(pad, player);
		EngineHost.RunFrame();
		Assert.Equal("Open", doorAnim.LastPlayed.name);
		Assert.True(bridge.gameObject.activeSelf);
		Touch(pad, player, "OnTriggerExit");
		EngineHost.RunFrame();
		Assert.Equal("Close", doorAnim.LastPlayed.name);
		Assert.False(bridge.gameObject.activeSelf);

		Touch(item, player);
		EngineHost.RunSeconds(0.6f);
		// Unity's == on a destroyed object is true, so this holds once the item is destroyed even
		// though the reference remains.
		Assert.True(item == null);
		// Reload reads the file back, so the check shows the value was saved and not only held in
		// memory.
		PlayerPrefs.Reload();
		Assert.Equal(4, PlayerPrefs.GetInt("CollectedItems"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// Steps: trigger A, B or the overriding O entered (+) or left (-); the door's clips played.
	[Theory]
	[InlineData(C.InputType.AllTriggersOn, C.ConditionType.OneShot, "A+ B+ A- A+", "Open")]
	[InlineData(C.InputType.AllTriggersOn, C.ConditionType.ToggleOn, "A+ B+ A- A+", "Open Open")]
	[InlineData(C.InputType.AnyTriggerOn, C.ConditionType.OnOff, "A+ B+ A- B- A+", "Open Close Open")]
	[InlineData(C.InputType.AnyTriggerOn, C.ConditionType.OnOff, "A+ O+ O-", "Open Close")]
	public void ConditionModesDriveTheDoor(C.InputType input, C.ConditionType mode, string steps, string plays)
	{
		Collider player = null;
		ActionObject door = null;
		EngineHost.BuildScene("Puzzle", () =>
		{
			player = Make<BoxCollider>("Player");
			door = Door("Door");
			var condition = Make<C>();
			condition.Input = input;
			condition.Condition = mode;
			condition.ActionObjects = new[] { door };
			condition.Triggers = new[] { Make<TriggerLogic>("A"), Make<TriggerLogic>("B") };
			// The overriding trigger O is made only when the steps use it.
			if (steps.Contains('O'))
				condition.OverridingTrigger = Make<TriggerLogic>("O");
		});
		Animation anim = door.GetComponent<Animation>();
		var played = new List<string>();
		EngineHost.RunFrame();
		foreach (string step in steps.Split(' '))
		{
			int count = anim.PlayCount;
			// "A+" finds object A and sends OnTriggerEnter, while "A-" sends OnTriggerExit. A clip
			// is recorded only when PlayCount rises, so playing the same clip again still counts.
			Touch(GameObject.Find(step.Substring(0, 1)).transform, player, step[1] == '+' ? "OnTriggerEnter" : "OnTriggerExit");
			EngineHost.RunFrame();
			if (anim.PlayCount > count)
				played.Add(anim.LastPlayed.name);
		}
		// For example, needing all triggers with OneShot, A+ B+ opens the door and the later A- A+
		// plays nothing; with ToggleOn, the second A+ plays Open again.
		Assert.Equal(plays, string.Join(" ", played));
	}

	// States (T on, F off): at start, on entering, on leaving, two seconds later.
	[Theory]
	[InlineData(TriggerLogic.Type.PressurePad, true, "TFTT")]
	[InlineData(TriggerLogic.Type.Timer, false, "FTTF")]
	[InlineData(TriggerLogic.Type.Timer, true, "TFFT")]
	public void TriggerTypesAndInversion(TriggerLogic.Type type, bool inverted, string states)
	{
		Collider player = null;
		TriggerLogic trigger = null;
		EngineHost.BuildScene("Puzzle", () =>
		{
			player = Make<BoxCollider>("Player");
			trigger = Make<TriggerLogic>();
			trigger.TriggerType = type;
			trigger.Inverted = inverted;
		});
		string seen = "";
		// null reads the state at start and "" waits 2 seconds with no message; the other steps
		// wait 0.1 second. For example, a timer that is not inverted reads F, then T on entering,
		// T on leaving, and F after 2 seconds.
		foreach (string message in new[] { null, "OnTriggerEnter", "OnTriggerExit", "" })
		{
			if (!string.IsNullOrEmpty(message))
				Touch(trigger, player, message);
			EngineHost.RunSeconds(message == "" ? 2f : 0.1f);
			seen += trigger.HasTriggered() ? "T" : "F";
		}
		Assert.Equal(states, seen);
	}

	[Fact]
	public void EndlessEnvironmentRunsThePlayerOnFasterThroughSectionsToTheEndOfTheMap()
	{
		EndlessEnvironment endless = null;
		ReticleManager reticles = null;
		EngineHost.BuildScene("Endless", () =>
		{
			reticles = Make<ReticleManager>();
			reticles.NormalReticlePrefab = EngineHost.MakePrefab(new GameObject("Reticle")).transform;
			Make<Camera>().tag = "MainCamera";
			endless = Make<EndlessEnvironment>();
			endless.SourceSections = Make<Transform>("Sections");
			// Sections are 8 long toward -z, so the player runs along -z and section i should
			// start at z -8i.
			endless.LevelMap = Enumerable.Range(0, 3).Select(i => new EndlessEnvironment.EnvSection { Section = Section(i, endless.SourceSections, -8f), SectionLogicObjects = new ShipEnvironmentLogicObject[0] }).ToArray();
			endless.Player = Make<Transform>("Player");
			endless.PlayerSpeed = 4f;
			endless.SpeedIncrease = 1f;
			endless.DistanceHUD = Meter();
		});
		Func<int, bool> shown = i => endless.LevelMap[i].Section.gameObject.activeSelf;
		EngineHost.RunFrame();
		// At first sections 0 and 1 show and 2 does not; past z -8.5, section 0 goes and 2 joins
		// at -16.
		Assert.True(shown(0) && shown(1) && !shown(2));
		Until(() => Z(endless.Player) < -8.5f);
		Assert.True(!shown(0) && shown(1) && shown(2));
		Assert.Equal(-16f, Z(endless.LevelMap[2].Section), 3);
		// The speed has risen from its start of 4.
		Assert.True(endless.PlayerSpeed > 5f);
		Transform dot = endless.DistanceHUD.Dot;
		// Just under a third of the way through the map, the dot stands between 3 and 4.5 on a
		// meter 10 long.
		Assert.InRange(Z(dot), 3f, 4.5f);

		// Past the end of the map the last section stays and the meter stops at its goal.
		Until(() => Z(endless.Player) < -30f);
		Assert.Empty(EngineHost.Exceptions);
		Assert.True(shown(2));
		Assert.Equal(10f, Z(dot), 3);

		// An asteroid that times out here is kept to be spawned again, and comes back with its reticle.
		var rock = Make<GunnerObject>("Rock");
		// The two Spawn calls differ only in their sixth argument, 0.1 and then -1. The first
		// leaves the reticle manager with no children, and the second adds one reticle.
		rock.Spawn(null, WaveManager.WaveType.Asteroid, Vector3.zero, Vector3.zero, 0f, 0.1f, 1f);
		EngineHost.RunSeconds(0.2f);
		Assert.Equal(0, reticles.transform.childCount);
		rock.gameObject.SetActive(true);
		rock.Spawn(null, WaveManager.WaveType.Asteroid, Vector3.zero, Vector3.zero, 0f, -1f, 1f);
		Assert.Equal(1, reticles.transform.childCount);
	}

	[Fact]
	public void PlanetSpawnsEnemiesWalksAndTurnsCollectsAndKeepsTheBackdropWithTheCamera()
	{
		TaldaRiaThirdPersonController player = null;
		Transform cam = null;
		PlanetLogic backdrop = null;
		CollectablePlanetObject crystal = null;
		StartSubGame(CommonDefs.EpisodeSubGame.ExplorePlanet, () =>
		{
			var planet = Make<PlanetGameLogic>();
			planet.CharacterDefs = Defs();
			planet.Spawners = Make<Transform>("Spawners");
			// The spawner sits at z 20, and the enemy appears exactly there.
			At<EnemySpawnPoint>("Spawn", planet.Spawners, 20f).WayPoints = new EnemySpawnPoint.WayPoint[0];
			player = Make<TaldaRiaThirdPersonController>("Player");
			player.tag = "Player";
			player.gameObject.AddComponent<BoxCollider>();
			player.gameObject.AddComponent<PlanetCharacterController>();
			planet.Player = player.transform;
			cam = Make<Camera>("Camera", player.transform).transform;
			cam.tag = "MainCamera";
			cam.localPosition = new Vector3(0f, 2f, -4f);
			backdrop = At<PlanetLogic>("Backdrop", null, 100f);
			crystal = At<CollectablePlanetObject>("Crystal", null, 2f);
		});
		EngineHost.RunFrame();
		Assert.Equal(20f, Z(GameObject.FindWithTag("Enemy").transform), 3);
		// A mouse held at (640, 300) walks the player straight along +z, with x staying 0.
		Input.mousePosition = new Vector3(640f, 300f);
		Input.SetMouseButton(0, true);
		EngineHost.RunSeconds(1f);
		Assert.True(Z(player) > 1f);
		Assert.Equal(0f, player.transform.position.x, 3);
		// Moving the mouse to x 900 turns the player right, to a heading between 10 and 180
		// degrees.
		Input.mousePosition = new Vector3(900f, 300f);
		EngineHost.RunSeconds(1f);
		Assert.True(player.transform.position.x > 0.1f);
		Assert.InRange(player.transform.eulerAngles.y, 10f, 180f);
		// The backdrop keeps its first offset from the camera: it is at z 100, and the camera at
		// (0, 2, -4) from a player at the origin gives (0, -2, 104).
		Assert.Equal(new Vector3(0f, -2f, 104f), backdrop.transform.position - cam.position);
		// A finger held still where it pressed walks straight on.
		Input.SetMouseButton(0, false);
		float heading = player.transform.eulerAngles.y;
		Press();
		EngineHost.RunSeconds(1f);
		// The heading must stay the same to one decimal place.
		Assert.Equal(heading, player.transform.eulerAngles.y, 1);
		Touch(crystal, player);
		EngineHost.RunFrame();
		// The crystal is destroyed once the player touches it.
		Assert.True(crystal == null);
		Assert.Empty(EngineHost.Exceptions);
	}
}
