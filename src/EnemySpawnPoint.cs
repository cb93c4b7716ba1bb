/*
 * Spawns one enemy character from a shared prefab at this spawn point and drives it each frame
 * until it is killed or despawned. Spawn picks the character's look and gun by enemy type; Update
 * then walks it around its waypoints in a loop until it notices the player. Once it has noticed
 * the player, it turns toward them and, after a delay set by the difficulty, starts firing.
 * Attackers notice the player when close and on camera, while Stealth and Viewer types also need
 * the player within their view angle and the first raycast hit. Spawned and killed attackers are
 * reported to ExploreShipLogic for scoring, and nothing runs until Spawn has been called.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemySpawnPoint : MonoBehaviour
{
	/// <summary>
	/// Type sets both the appearance chosen in Spawn and which detection branch Update uses; NPC
	/// and Sentry never take either detection branch, so they only patrol.
	/// </summary>
	public enum Type {Attacker, Stealth, NPC, Viewer, Sentry};

	public enum AlertTimeType {Easy, Medium, Hard};

	public Type EnemyType;
	public AlertTimeType AlertType;

	[System.Serializable]
	public class WayPoint
	{
		public Transform Node;
		public float WaitTime;
	}

	public WayPoint[] WayPoints;

	private CharacterDefinitions CharacterDefs;
	private Transform Player;
	private TaldaRiaThirdPersonController Character;
	private TaldaRiaCharacterLogic CharacterLogic;
	private Rigidbody CharacterRigid;
	/// <summary>
	/// Makes sure FiringBazookoid(true) is sent only once per activation; both Spawn and Kill clear
	/// it.
	/// </summary>
	private bool isFiring;

	private bool Spawned;
	/// <summary>
	/// Guards RegisterEnemyKilled, so a dead attacker is counted once even though Update keeps
	/// running while its health stays at or below zero.
	/// </summary>
	private bool Killed;
	private bool Activated;
	private bool ReachedWayPoint;
	private bool HasWaypoints;
	/// <summary>
	/// Counts down while standing at a reached node; Reset sets it to 0, so the first node is
	/// chosen on the first patrol frame.
	/// </summary>
	private float WaitTimer;

	private WayPoint CurrentWaypoint;
	private int WayPointIndex;
	private Vector3 WayPointDir;

	private PlayerRunnerController PlayerRunner;

	/// <summary>
	/// Seconds left between activation and firing, loaded from GetAlertTimer when the enemy
	/// activates.
	/// </summary>
	private float AlertTimer;

	/// <summary>
	/// Requires player to carry the components used below; the prefab must have the controller,
	/// logic and Rigidbody components.
	/// </summary>
	public void Spawn(CharacterDefinitions charDefs, Transform player)
	{
		// Calling Spawn again destroys the previous character, so there is at most one character
		// per spawn point.
		if(Spawned)
		{
			Kill ();
		}

		ReachedWayPoint = true;
		isFiring = false;
		CurrentWaypoint = null;
		CharacterDefs = charDefs;
		Player = player;

		PlayerRunner = Player.GetComponent<PlayerRunnerController>();

		Transform spawn = Instantiate(CharacterDefs.GeneralEnemyPrefab);

		Character = spawn.GetComponent<TaldaRiaThirdPersonController>();
		CharacterLogic = spawn.GetComponent <TaldaRiaCharacterLogic>();

		if(EnemyType == Type.NPC)
		{
			CharacterLogic.SetCharacter (CommonDefs.CharacterName.NPCGuy);
			Character.SetNoGun ();
		}
		else if(EnemyType == Type.Sentry)
		{
			CharacterLogic.RemoveTheGun = true;
			CharacterLogic.SetCharacter (CommonDefs.CharacterName.Sentry);
			Character.SetNoGun ();
		
		}
		else if(EnemyType == Type.Viewer)
		{
			CharacterLogic.RemoveTheGun = true;

			// Randomly generate 1 of 3 characters
			int rand = Random.Range (0, 100);

			CommonDefs.CharacterName name = CommonDefs.CharacterName.NPCProf1;
			if(rand > 66)
			{
				name = CommonDefs.CharacterName.NPCProf2;
			}
			else if(rand > 33)
			{
				name = CommonDefs.CharacterName.NPCProf3;
			}

			CharacterLogic.SetCharacter (name);
			Character.SetNoGun ();

			Character.gameObject.tag = "NPC";
		}

		Vector3 charPos = transform.position;
		charPos.y += 0.1f;
		Character.transform.position = charPos;
		Character.transform.rotation = transform.rotation;

		CharacterRigid = Character.GetComponent<Rigidbody>();

		Spawned = true;
		Killed = false;
		Activated = false;
		CharacterRigid.velocity = Vector3.zero;

		if(EnemyType == Type.NPC)
		{
			Character.gameObject.tag = "NPC";
		}

		// A non-NPC with no route gets all position and rotation constraints; Update then turns it
		// by setting the transform directly rather than through physics.
		if(WayPoints.Length == 0 && EnemyType != Type.NPC)
		{
			CharacterRigid.constraints = RigidbodyConstraints.FreezeAll;
		}

		// Each attacker spawn adds to the denominator of the kill ratio in
		// ExploreShipLogic.CalculateScore.
		if(EnemyType == Type.Attacker)
		{
			if(ExploreShipLogic.instance)
			{
				ExploreShipLogic.instance.RegisterEnemySpawned();
			}
		}

		Reset ();
	}

	/// <summary>
	/// Puts the patrol state back at the start of the route: index 0, no wait, not activated. It
	/// must run after Character is assigned because it calls Move on it.
	/// </summary>
	void Reset()
	{
		WaitTimer = 0.0f;
		ReachedWayPoint = true;
		Activated = false;

		WayPointIndex = 0;

		if(WayPoints.Length > 0)
		{
			HasWaypoints = true;
		}

		Character.Move (Vector3.zero, false, false);
	}

	/// <summary>
	/// Disabling the spawn point also destroys its character.
	/// </summary>
	void OnDisable()
	{
		Kill ();
	}

	void Update () {

		if(Spawned)
		{
			float playerdist = Vector3.Distance (Character.transform.position, Player.position);

			// Only an activated enemy is despawned by distance; one that has not activated stays
			// however far away the player goes.
			if(Activated && playerdist >= CharacterDefs.DestroyDistance)
			{
				Kill ();
				return;
			}

			// Living characters take this branch; the else below handles a dead attacker.
			if(Character.m_Health > 0)
			{
				if(EnemyType == Type.Stealth || EnemyType == Type.Viewer)
				{
					CharacterLogic.ShowEnemyHUD (true);
				}

				if(Activated)
				{
					// Update the time
					if(AlertTimer > 0.0f)
					{
						AlertTimer -= Time.deltaTime;

						if(AlertTimer <= 0.0f)
						{
							if(!isFiring)
							{
								isFiring = true;
								Character.FiringBazookoid(isFiring);
							}
						}
					}

					Vector3 lookAtDir = Player.position - Character.transform.position;
					Quaternion lookRot = Quaternion.LookRotation(lookAtDir);
					// The lerp uses a fixed per-frame factor, so each frame closes that fraction
					// of the remaining turn. A factor of 0.1 covers 10% of the angle per frame, so
					// the turn speed depends on frame rate.
					Character.transform.rotation = Quaternion.Lerp (Character.transform.rotation, lookRot, CharacterDefs.LookAtSmoothSpeed);

					Character.Move (Vector3.zero, false, false);

				}
				else
				{

					if(HasWaypoints)
					{
						if(ReachedWayPoint)
						{
							Character.Move (Vector3.zero, false, false);

							WaitTimer -= Time.deltaTime;
							// When the wait ends, the next node is taken and a direction is
							// computed once here. The walk then keeps this fixed direction without
							// steering again until arrival.
							if(WaitTimer <= 0.0f)
							{
								CurrentWaypoint = WayPoints[WayPointIndex];

								ReachedWayPoint = false;

								WayPointDir = CurrentWaypoint.Node.position - Character.transform.position;
								WayPointDir.Normalize ();

								WayPointIndex++;

								// Wraps the route; with three nodes the visits run 0, 1, 2, 0 and
								// so on.
								if(WayPointIndex >= WayPoints.Length)
								{
									WayPointIndex = 0;
								}
							}
						}
						else
						{
							Vector3 moveDir = WayPointDir * CharacterDefs.StealthEnemyWalkSpeed;

							Character.Move (moveDir, false, false);

							// Check for a reached Node
							float nodeDist = Vector3.Distance (Character.transform.position, CurrentWaypoint.Node.position);

							// Arrival uses the full 3D distance, so a node placed too high or low
							// can keep the character from ever arriving.
							if(nodeDist <= CharacterDefs.ReachedPointDistCheck)
							{
								ReachedWayPoint = true;
								WaitTimer = CurrentWaypoint.WaitTime;

								Debug.Log ("Reached waypoint");

								Character.Move (Vector3.zero, false, false);
							}
						}
					}

					if(EnemyType == Type.Attacker)
					{
						// Attackers need only to be within range and on camera; there is no
						// line-of-sight raycast.
						if(playerdist <= CharacterDefs.ActivateDistance && IsOnScreen ())
						{
							Activated = true;
							AlertTimer = GetAlertTimer ();

							if(PlayerRunner != null)
							{
								PlayerRunner.EncounterEnemy (Character);
							}

						}
					}
					else if(EnemyType == Type.Stealth || EnemyType == Type.Viewer)
					{
						if(playerdist <= CharacterDefs.StealthActivateDistance)
						{
							Vector3 lookAtDir = Player.position - Character.transform.position;
							// The height difference is dropped so the view angle and the ray are
							// horizontal, starting from RaycastHeight above the feet.
							lookAtDir.y = 0;
							lookAtDir.Normalize ();

							Vector3 raycastStart = Character.transform.position;
							raycastStart.y += CharacterDefs.RaycastHeight;

							Vector3 raycastEnd = raycastStart + (lookAtDir * CharacterDefs.StealthActivateDistance);

							// Vector3.Angle returns 0 to 180 degrees, so ViewAngleRange acts as a
							// half-width on each side of forward.
							float angleFromForward = Vector3.Angle (Character.transform.forward, lookAtDir);

							// check if we are looking at the player and roughly in the right direction
							if(angleFromForward < CharacterDefs.ViewAngleRange && IsOnScreen ())
							{
								// Do the raycast
								RaycastHit hit;
								if(Physics.Raycast (raycastStart, lookAtDir, out hit, CharacterDefs.StealthActivateDistance))
								{
									// Only the first collider hit counts, so any obstacle between
									// the enemy and the player blocks detection.
									if(hit.transform.CompareTag ("Player"))
									{
										Debug.Log ("We can see the player");

										if(EnemyType == Type.Stealth)
										{
											if(PlayerRunner != null)
											{
												PlayerRunner.EncounterEnemy (Character);
											}
										}
										else if(EnemyType == Type.Viewer)
										{
											// Apply wall-hack damage
											if(PlayerRunner != null)
											{
												// Viewer damage is applied once here, because
												// setting Activated stops all later detection for
												// this spawn.
												PlayerRunner.EncounterViewer (Character, CharacterDefs.ViewerDamageAmount);
											}
										}

										Activated = true;
										AlertTimer = GetAlertTimer ();
									}
								}
							}
						}
					}


				}

			}
			// An attacker's death counts once toward the kill ratio, as its spawn did.
			else if(!Killed && EnemyType == Type.Attacker)
			{
				Killed = true;
				if(ExploreShipLogic.instance)
				{
					ExploreShipLogic.instance.RegisterEnemyKilled();
				}
			}
		}
	}

	/// <summary>
	/// Maps the difficulty to seconds; the default case falls back to the Easy value.
	/// </summary>
	float GetAlertTimer()
	{
		switch(AlertType)
		{
		case AlertTimeType.Easy:
			return CharacterDefs.AlertTimeEasy;
		case AlertTimeType.Medium:
			return CharacterDefs.AlertTimeMedium;
		case AlertTimeType.Hard:
			return CharacterDefs.AlertTimeHard;
		default:
			return CharacterDefs.AlertTimeEasy;
		}
	}

	/// <summary>
	/// Can run when nothing is spawned, as on OnDisable. Killed is left alone, so the kill count
	/// for the current spawn is not reset here.
	/// </summary>
	void Kill()
	{
		if(Character != null)
		{
			Destroy (Character.gameObject);
		}

		Spawned = false;
		Activated = false;
		isFiring = false;

		Debug.Log ("Destroy the character from a spawner");
	}

	/// <summary>
	/// Projects the character's pivot only: z below 0 means behind the camera, and x and y must
	/// fall within the screen's pixel bounds. A character whose pivot is off-screen counts as
	/// off-screen even if part of it shows.
	/// </summary>
	bool IsOnScreen()
	{
		Vector3 cameraPos = Camera.main.WorldToScreenPoint(Character.transform.position);

		bool valid = true;

		if(cameraPos.z < 0)
		{
			valid = false;
		}

		if(cameraPos.x < 0 || cameraPos.x > Screen.width)
		{
			valid = false;
		}

		if(cameraPos.y < 0 || cameraPos.y > Screen.height)
		{
			valid = false;
		}

		return valid;
	}

}
