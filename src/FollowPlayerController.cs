/*
 * Makes this character trail the player. Every CaptureTime seconds the player's position is added
 * to a bounded list, and each frame the character walks toward the newest captured point. Once
 * within 0.1 units it snaps to that point and stops. Start must run before Update, because Update
 * reads the player and controller that Start caches.
 */
using UnityEngine;
using System.Collections.Generic;

public class FollowPlayerController : MonoBehaviour
{
	public CharacterDefinitions CharacterDefs;
	public CommonDefs.CharacterName CharacterName = CommonDefs.CharacterName.Einstein;

	public int CaptureNumNodes = 20;				
	public float CaptureTime = 0.25f;
	public float WalkSpeed = 0.5f;
	
	private List<Vector3> WayPointNodes = new List<Vector3>();

	private TaldaRiaThirdPersonController Character;
	private TaldaRiaCharacterLogic CharacterLogic;
	private TaldaRiaThirdPersonController Player;
	private float Timer;

	// Use this for initialization
	void Start () 
	{
		Player = ExploreShipLogic.instance.Player;
		
		CharacterLogic = GetComponent<TaldaRiaCharacterLogic>();
		CharacterLogic.SetCharacter(CharacterName);
		CharacterLogic.RemoveGun();

		Character = GetComponent<TaldaRiaThirdPersonController>();
		Character.SetNoGun();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Capture the players way points
		Timer -= Time.deltaTime;
		if (Timer <= 0.0f)
		{
			Vector3 pos = Player.transform.position;

			WayPointNodes.Add(pos);
			// Removal follows the add, so the list holds at most CaptureNumNodes - 1 entries: with
			// 20, it keeps 19.
			if (WayPointNodes.Count >= CaptureNumNodes)
			{
				WayPointNodes.RemoveAt(0);
			}

			Timer = CaptureTime;
		}

		// Move character to follow waypoints
		{
			// Timer starts at zero, so the first Update captures a point before this index is
			// read, and the list is never empty here.
			Vector3 latestPos = WayPointNodes[WayPointNodes.Count - 1];

			Vector3 toPos = latestPos - Character.transform.position;
			toPos.Normalize();
			Vector3 move = toPos * WalkSpeed;
			Character.Move(move, false, false);

			float dist = Vector3.Distance(Character.transform.position, latestPos);
			if (dist <= 0.1f)
			{
				Debug.Log("Reached follow waypoint");
				Character.transform.position = latestPos;
				Character.Move(Vector3.zero, false, false);
			}
		}


	}
}
