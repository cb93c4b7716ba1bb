/*
 * Moves a gunless character along a queue of nodes and damages the player while it can see them.
 * Nodes are queued through AddNode, and Start jumps the character to the first node and drops it.
 * Update then walks toward the head of the queue, waits and plays an idle at each node, and
 * changes walk speed by ConstraintType and player distance. Separately, each frame a distance,
 * angle, on-screen and raycast test applies sight damage. ExploreShipLogic.instance must exist by
 * Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowNodesController : MonoBehaviour
{
	public CharacterDefinitions CharacterDefs;

	public CommonDefs.CharacterName CharacterName = CommonDefs.CharacterName.Einstein;

	public float CanSeeDist = 7.0f;
	/// <summary>
	/// Multiplied by frame time, so this is damage per second of continuous sight; 30 means about
	/// 30 health per second.
	/// </summary>
	public float SeenDamageAmount = 30.0f;
	public float WalkSpeed = 0.5f;
	public float MaxWalkSpeed = 1.0f;
	public float TetherDistance = 10.0f;
	public float SpeedSmooth = 1.0f;

	/// <summary>
	/// MoveInRange speeds up while the player is within TetherDistance and slows otherwise.
	/// FollowThePlayer speeds up only when the character is behind the player and at least
	/// TetherDistance away.
	/// </summary>
	public enum FollowConstraint{MoveInRange, FollowThePlayer};
	public FollowConstraint ConstraintType;

	private TaldaRiaThirdPersonController Character;
	private TaldaRiaCharacterLogic CharacterLogic;

	private TaldaRiaThirdPersonController Player;
	private PlayerRunnerController PlayerController;

	/// <summary>
	/// Route queue: index 0 is the current target and is removed on arrival.
	/// </summary>
	private List<NodeLogic> WayPointNodes = new List<NodeLogic>();

	private float WaitTimer;
	private float CurrWalkSpeed;

	private PlayerRunnerController PlayerRunner;

	/// <summary>
	/// Duplicates are ignored, and call order sets the route order. Nodes must be added before
	/// Start for the first node to serve as the start position.
	/// </summary>
	public void AddNode(NodeLogic node)
	{
		if(WayPointNodes.IndexOf (node) >= 0)
		{
			Debug.Log ("Node already in the way point list");
			return;
		}
		
		WayPointNodes.Add (node);
	}

	void Start()
	{
		CurrWalkSpeed = WalkSpeed;

		Player = ExploreShipLogic.instance.Player;
		PlayerController = Player.GetComponent<PlayerRunnerController>();

		PlayerRunner = Player.GetComponent<PlayerRunnerController>();

		CharacterLogic = GetComponent<TaldaRiaCharacterLogic>();
		CharacterLogic.SetCharacter (CharacterName);
		CharacterLogic.RemoveGun ();

		Character = GetComponent<TaldaRiaThirdPersonController>();
		Character.SetNoGun ();

		// Jump to the start node, IF one exists
		if(WayPointNodes.Count > 0)
		{
			Character.transform.position = WayPointNodes[0].transform.position;
			WayPointNodes.RemoveAt (0);
		}
	}

	void Update()
	{
		// Points from the player toward the character.
		Vector3 dirFromPlayer = Character.transform.position - Player.transform.position;
		Vector3 dirPlayerisFacing = PlayerController.GetAimDirection();

		float dist = dirFromPlayer.magnitude;

		// Y is cleared after dist is taken, so dist stays 3D while the facing test below is
		// horizontal.
		dirFromPlayer.y = dirPlayerisFacing.y = 0.0f;

		// During a wait, speed adjustment is skipped too, so CurrWalkSpeed holds its value.
		if(WaitTimer > 0.0f)
		{
			Character.Move (Vector3.zero, false, false);
			WaitTimer -= Time.deltaTime;
		}
		else if(WayPointNodes.Count > 0)
		{
			NodeLogic nextpoint = WayPointNodes[0];

			Vector3 targetpos = nextpoint.transform.position;
			
			Vector3 dir = targetpos - Character.transform.position;
			dir.Normalize ();
			
			Vector3 targetspeed = dir * CurrWalkSpeed;
			
			Character.Move (targetspeed, false, false);
			
			// Ignore the Y's
			targetpos.y = Character.transform.position.y;
			
			// Arrival ignores height and uses a 0.1 unit radius; on arrival the character snaps to
			// the node and rotation is frozen.
			float nodedist = Vector3.Distance (Character.transform.position, targetpos);
			
			if(nodedist <= 0.1f)
			{
				WaitTimer = nextpoint.TimeDelay;

				// Play an animation
				if((int)nextpoint.IdleAnimIndex > 0)
				{
					Character.PlayIdleAnimation ((int)nextpoint.IdleAnimIndex);
				}

				nextpoint.ReachedNode ();

				WayPointNodes.RemoveAt (0);										
				
				Debug.Log ("Reached follow waypoint");
				
				Character.m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
				Character.transform.position = targetpos;
				Character.Move (Vector3.zero, false, false);
			}

			if(ConstraintType == FollowConstraint.MoveInRange)
			{
				// Adjust the speed based on player distance
				if(dist <= TetherDistance)
				{
					// Speed ramps linearly within 0 to MaxWalkSpeed. For example, with SpeedSmooth
					// 1, going from 0.5 to 1.0 takes half a second.
					CurrWalkSpeed += SpeedSmooth * Time.deltaTime;
					if(CurrWalkSpeed > MaxWalkSpeed)
					{
						CurrWalkSpeed = MaxWalkSpeed;
					}
				}
				else
				{
					CurrWalkSpeed -= SpeedSmooth * Time.deltaTime;
					if(CurrWalkSpeed < 0.0f)
					{
						CurrWalkSpeed = 0.0f;
					}
				}
			}
			else if(ConstraintType == FollowConstraint.FollowThePlayer)
			{
				float val = Vector3.Dot (dirPlayerisFacing.normalized, dirFromPlayer.normalized);

				Debug.Log ("Follow dot = " + val);

				// A negative dot means the character lies behind the direction the player is
				// aiming.
				if(val < 0.0f)
				{
					dirFromPlayer.x *= dirPlayerisFacing.x;
					dirFromPlayer.z *= dirPlayerisFacing.z;

					// Adjust the speed based on player distance
					if(dist >= TetherDistance)
					{
						CurrWalkSpeed += SpeedSmooth * Time.deltaTime;
						if(CurrWalkSpeed > MaxWalkSpeed)
						{
							CurrWalkSpeed = MaxWalkSpeed;
						}
					}
					else
					{
						CurrWalkSpeed -= SpeedSmooth * Time.deltaTime;
						if(CurrWalkSpeed < 0.0f)
						{
							CurrWalkSpeed = 0.0f;
						}
					}
				}
				else
				{
					CurrWalkSpeed -= SpeedSmooth * Time.deltaTime;
					if(CurrWalkSpeed < 0.0f)
					{
						CurrWalkSpeed = 0.0f;
					}
				}
			}
		}

		// The sight check runs whether the character is waiting, walking or has finished the
		// route.
		if(dist <= CanSeeDist)
		{
			Vector3 lookAtDir = Player.transform.position - Character.transform.position;
			lookAtDir.y = 0;
			lookAtDir.Normalize ();
			
			Vector3 raycastStart = Character.transform.position;
			raycastStart.y += CharacterDefs.RaycastHeight;
			
			float angleFromForward = Vector3.Angle (Character.transform.forward, lookAtDir);
			
			// check if we are looking at the player and roughly in the right direction
			if(angleFromForward < CharacterDefs.ViewAngleRange && IsOnScreen ())
			{
				// Do the raycast
				RaycastHit hit;
				if(Physics.Raycast (raycastStart, lookAtDir, out hit, CanSeeDist))
				{
					if(hit.transform.CompareTag ("Player"))
					{
						Debug.Log ("We can see the player");

						if(PlayerRunner != null)
						{
							PlayerRunner.EncounterViewer (Character, SeenDamageAmount * Time.deltaTime);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Same test as the spawner's: the pivot must be in front of the camera and inside the screen's
	/// pixel bounds.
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
