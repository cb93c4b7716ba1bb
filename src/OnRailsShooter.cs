using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Left half of the screen steers the aim with a drag, right half fires.
/// </summary>
public class OnRailsShooter : MonoBehaviour 
{

	public Transform Starbug;

	public ShipProjectiles ShipFiring;

	public Transform Target;
	public Transform Cursor;
	public Transform WorldTarget;

	public float MovementScale = 0.5f;

	public float CursorSmooth = 5.0f;
	public float Range = 100.0f;

	public float BoarderLimit = 0.1f;
	public float BoarderLowerLimit = 0.1f;

	public float WorldTargetDist = 5;

	private Vector3 TargetPos;
	private Camera GameCamera;

	private bool ScreenPressed = false;
	private Vector2 StartPressedPos;
	private Vector2 TouchPos;

	private Vector3 CenterPos;

	private int FingerID;
	private int FiringFingerID;

	// Use this for initialization
	void Start () 
	{
		TargetPos = Vector3.zero;
		CenterPos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);

		GameCamera = Camera.main;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(SystemInfo.deviceType == DeviceType.Desktop)
		{

			//If we press the mouse down on the left side of the screen we start moving the target
			if(Input.GetMouseButton(0))
			{
				if(ScreenPressed == false)
				{
					// Aiming only starts from a press on the left half; a press held while
					// crossing sides keeps aiming.
					if(Input.mousePosition.x < Screen.width * 0.5f)
					{
						StartPressedPos = Input.mousePosition;
						ScreenPressed = true;
					}
				}
				
				TouchPos = Input.mousePosition;
			}
			else
			{
				ScreenPressed = false;
			}



			if(Input.GetMouseButtonDown(0))
			{
				if(Input.mousePosition.x > Screen.width * 0.5f)
				{
					ShipFiring.OnFireButtonDown();
				}
			}

			if(Input.GetMouseButtonUp(0))
			{
				if(Input.mousePosition.x > Screen.width * 0.5f)
				{
					ShipFiring.OnFireButtonUp ();
				}
			}
		}


		for(int i = 0; i < Input.touchCount; i++)
		{
			if(Input.GetTouch(i).phase == TouchPhase.Began)
			{
				Touch t = Input.GetTouch(i);
				if(t.position.x < Screen.width * 0.5f)
				{
					if(ScreenPressed == false)
					{
						StartPressedPos = t.position;
						TouchPos = t.position;
						ScreenPressed = true;

						FingerID = t.fingerId;

						// Goes on to the other touches this frame once the aiming finger is
						// found.
						continue;
					}
				}
				else
				{
					// Stores the fingerId, so the release check below still matches after
					// other touches end and the firing touch moves to another index.
					FiringFingerID = t.fingerId;
					ShipFiring.OnFireButtonDown();
				}
			}

			if(Input.GetTouch(i).fingerId == FiringFingerID)
			{
				if(Input.GetTouch(i).phase == TouchPhase.Ended || Input.GetTouch(i).phase == TouchPhase.Canceled)
				{
					Touch t = Input.GetTouch(i);
					if(t.position.x > Screen.width * 0.5f)
					{
						ShipFiring.OnFireButtonUp();
					}
				}
			}
		}

		if(ScreenPressed)
		{
			//Check for press end or updating touch position
			for(int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				if(t.fingerId == FingerID)
				{
					if(t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
					{
						ScreenPressed = false;
					}
					
					if(t.phase == TouchPhase.Moved)
					{
						TouchPos = t.position;
					}
					break;
				}
			}
			

			//Get the on screen vector from start touch position to current and apply that at the moment over the fixed point
			float x = TouchPos.x - StartPressedPos.x;
			float y = TouchPos.y - StartPressedPos.y;
			
			// Drag offset is applied relative to screen centre, not to where the finger started,
			// e.g. a 200 pixel drag at scale 0.5 moves the target 100 pixels from centre.
			x *= MovementScale;
			y *= MovementScale;
			// This local shadows the field of the same name.
			Vector3 TargetPos = new Vector3 (CenterPos.x + x, CenterPos.y + y, 0);

			float xBorder = BoarderLimit * Screen.width;
			if(TargetPos.x > Screen.width - xBorder)
				TargetPos.x = Screen.width - xBorder;
			else if(TargetPos.x < xBorder)
				TargetPos.x = (xBorder);

			float yBorder = BoarderLimit * Screen.height;
			float yBorderLow = BoarderLowerLimit * Screen.height;
			if(TargetPos.y > Screen.height - yBorder)
				TargetPos.y = Screen.height - yBorder;
			else if(TargetPos.y < yBorderLow)
				TargetPos.y = (yBorderLow);
	

			Target.position = TargetPos;
		}
		else
		{
			Target.position = CenterPos;
		}

		// Cursor eases toward the target instead of snapping.
		Cursor.position = Vector3.Lerp (Cursor.position, Target.position, Time.deltaTime * CursorSmooth);


		// Projects the cursor WorldTargetDist units in front of the camera.
		WorldTarget.position = GameCamera.ScreenToWorldPoint (new Vector3(Cursor.position.x, Cursor.position.y, WorldTargetDist));

		if(ShipFiring != null)
		{
			ShipFiring.CursorPos = Cursor.position;
		}
	}

}
