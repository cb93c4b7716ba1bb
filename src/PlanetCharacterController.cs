/*
 * Steers the character by dragging. While the mouse or a finger is down, it walks forward along
 * the camera's flattened facing and turns by the horizontal drag from where the press began. On
 * release it stops.
 */
using UnityEngine;

public class PlanetCharacterController : MonoBehaviour 
{
	private bool ScreenPressed = false;
	private Vector2 StartPressedPos;

	public float TurnScale = 0.01f;
	public float TurnMax = 0.1f;

	public float WalkSpeed = 1.0f;

	private Vector3 MoveVec;
	private Transform Cam;
	private Vector3 CamForward;

	private TaldaRiaThirdPersonController Character;

	// Use this for initialization
	void Start () 
	{
		ScreenPressed = false;
		Cam = Camera.main.transform;
		Character = GetComponent<TaldaRiaThirdPersonController>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Stays zero unless the mouse is held or a finger is down this frame.
		Vector2 TouchPos = Vector2.zero;
		if(Input.GetMouseButton(0))
		{
			if(ScreenPressed == false)
			{
				StartPressedPos = Input.mousePosition;
			}
			ScreenPressed = true;
			TouchPos = Input.mousePosition;

		}
		else
		{
			ScreenPressed = false;
		}

		for(int i = 0; i < Input.touchCount; i++)
		{
			if(Input.GetTouch(i).phase == TouchPhase.Began)
			{
				StartPressedPos = Input.GetTouch(i).position;
				ScreenPressed = true;
			}

			// Any touch ending stops walking, even if another finger stays down.
			if(Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
			{
				ScreenPressed = false;
			}

			if(Input.GetTouch(i).phase != TouchPhase.Ended)
			{
				// The last touch that hasn't ended sets the position.
				TouchPos = Input.GetTouch(i).position;
			}
		}


		if(ScreenPressed)
		{
			// Dragging 100 pixels right with TurnScale 0.01 gives X 1 against a forward part of
			// 0.5, so the walk leans mostly sideways.
			float X = (TouchPos.x - StartPressedPos.x) * TurnScale;

			float Y = 0.5f;

			if(Cam != null)
			{
				CamForward = Vector3.Scale(Cam.forward, new Vector3(1,0, 1)).normalized;

				MoveVec = Y * CamForward + X * Cam.right;
			}
			else
			{
				MoveVec = Y * Vector3.forward + X * Vector3.right;
			}
			// Normalising keeps the speed at WalkSpeed however far the drag goes.
			MoveVec = MoveVec.normalized * WalkSpeed;

			Character.Move(MoveVec, false, false);
		}
		else
		{
			Character.Move(Vector3.zero, false, false);
		}
	}
}
