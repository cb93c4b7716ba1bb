/*
 * Turns mouse or touch input into movement for the player's character each frame, and switches to
 * a fixed aim-and-fire mode while an enemy encounter is active. Update first collects a press,
 * from the mouse on desktop or from one tracked touch. It then does one of three things: sweeps a
 * crosshair over the current enemy, converts the drag into a camera-relative move vector, or lets
 * a car coast to a stop. The public methods set flags that Update reads on later frames. Awake
 * dereferences SpineRotate, EnemyHUDInteraction and sibling components, so they must exist.
 */
using UnityEngine;

public class PlayerRunnerController : MonoBehaviour
{
	/// <summary>
	/// ForwardOnly has no branch of its own in Update, so it keeps v at 0.5 and leaves WalkSpeed
	/// unchanged.
	/// </summary>
	public enum Type
	{
		ForwardOnly,
		AllDirections,
		Thumbstick,
	}

	public Type ControlType;
	public CommonDefs.CharacterName CharacterName = CommonDefs.CharacterName.Lister;

	public float TurnScreenPercentage = 0.1f;
	public float ForwardScreenPercentage = 0.1f;
	public float FireTurnScale = 0.005f;
	public float AimingScale = 1.5f;
	public float TurnMax = 0.1f;
	public float MaxAimAmount = 5;
	public float IgnoreTouchToFar = 10;

	public float MoveAngleClamp = 80;

	public Transform SpineRotate;

	public float WalkSpeed = 1;
	/// <summary>
	/// Fraction of screen height that a mostly vertical drag must exceed in one frame to flip
	/// GoingForward in AllDirections mode.
	/// </summary>
	public float ForwardBackInputAmount = 0.01f;
	public float ThumbstickSpeedMult = 0.01f;

	public float WalkAccel = 0.1f;

	/// <summary>
	/// Units per second added to WalkSpeed while a car is steered, and removed once the press ends.
	/// </summary>
	public float CarAccel = 0.5f;
	public float CarDeaccel = 0.3f;

	/// <summary>
	/// Persists across frames, so the walking direction only changes when a large enough swipe
	/// happens.
	/// </summary>
	bool GoingForward = true;

	bool HasGun = true;

	bool EncounteredEnemy = false;
	public RectTransform EnemyHUDInteraction;
	TaldaRiaThirdPersonController CurrentEnemy;

	bool ScreenPressed = false;
	Vector2 StartPressedPos;
	Vector2 LastTouchPos;
	Vector2 TouchPos;
	int FingerID;

	Vector3 MoveVec;
	Vector3 MoveVecNorm;
	Vector3 AimDirection;

	bool IsCreeping = false;

	float EncounterEnemyTimer = 0;
	float EncounterCrossHairWidth = 0;

	/// <summary>
	/// Copied from WalkSpeed in Start; after that WalkSpeed holds the current speed and this is its
	/// ceiling.
	/// </summary>
	float MaxWalkSpeed;

	Transform Cam;
	Vector3 CamForward;
	TaldaRiaThirdPersonController Character;
	TaldaRiaCharacterLogic CharacterLogic;
	GunProjectiles Projectiles;
	Vector3 OriginalSpineRotation;

	float AimRotate = 0;
	bool WasFiring = false;
	bool IsFiring = false;

	bool IsCar = false;

	public void SetAsDriving(float speed, float mass, Transform prefab)
	{
		CharacterLogic.SetAsDriving(prefab);
		Character.SetAsDriving(speed, mass);
		IsCar = true;
	}

	public void RemoveGun()
	{
		HasGun = false;
		Character.SetNoGun();
	}

	public void SetCreeping(bool onOff)
	{
		IsCreeping = onOff;
	}

	public void SetAimDirection(Vector3 aimDir)
	{
		AimDirection = aimDir;
	}

	public Vector3 GetAimDirection()
	{
		return AimDirection;
	}

	/// <summary>
	/// CurrentEnemy is stored even without a gun, but encounter mode and the HUD only start with
	/// one, and the crosshair sweep restarts at full width.
	/// </summary>
	public void EncounterEnemy(TaldaRiaThirdPersonController enemy)
	{
		CurrentEnemy = enemy;

		if (HasGun)
		{
			EncounterEnemyTimer = 0;
			EncounteredEnemy = true;

			GameDefinitions GameDefs = CommonGameLogic.instance.GameDefs;

			EncounterCrossHairWidth = GameDefs.CrosshairWidth;

			EnemyHUDInteraction.gameObject.SetActive(true);
		}
	}

	public void EncounterViewer(TaldaRiaThirdPersonController enemy, float amount)
	{
		Character.HitCharacter(Vector3.zero, amount);
	}

	void Awake()
	{
		EnemyHUDInteraction.gameObject.SetActive(false);
		ScreenPressed = false;

		Cam = Camera.main.transform;
		Character = GetComponent<TaldaRiaThirdPersonController>();
		Projectiles = GetComponent<GunProjectiles>();

		OriginalSpineRotation = SpineRotate.localRotation.eulerAngles;

		CharacterLogic = GetComponent<TaldaRiaCharacterLogic>();
		CharacterLogic.SetCharacter(CharacterName);
	}

	void Start()
	{
		Character.SetCreeping(IsCreeping);
		MaxWalkSpeed = WalkSpeed;
	}

	public void FireBazookoid()
	{
		Projectiles.Fire();
	}

	public void OnFireDown()
	{
		if (HasGun && !IsFiring)
		{
			Debug.Log("OnFireDown");
			IsFiring = true;
			AimRotate = 0;
		}
	}

	public void OnFireUp()
	{
		if (HasGun && IsFiring)
		{
			Debug.Log("OnFireUp");
			IsFiring = false;
			AimRotate = 0;
		}
	}

	void Update()
	{
		// While updates are paused the character is told to stand still, and no input state
		// changes.
		if (!CommonGameLogic.instance.CanUpdate())
		{
			Character.Move(Vector3.zero, false, false);
			return;
		}

		bool encounteredEnemyDown = false;

		// A dead player stops firing and hides the HUD; returning here also skips the LastTouchPos
		// update.
		if (Character.m_Health <= 0)
		{
			IsFiring = false;

			EnemyHUDInteraction.gameObject.SetActive(false);
			EncounteredEnemy = false;
			return;
		}

		// On desktop, in an encounter, only the frame the button goes down counts as a tap;
		// otherwise holding the button acts like a touch whose first frame sets the start point.
		if (SystemInfo.deviceType == DeviceType.Desktop)
		{
			if (EncounteredEnemy)
			{
				if (Input.GetMouseButtonDown(0))
				{
					encounteredEnemyDown = true;
					TouchPos = Input.mousePosition;
					LastTouchPos = TouchPos;
				}
			}
			else
			{
				if (Input.GetMouseButton(0))
				{
					if (!ScreenPressed)
					{
						StartPressedPos = Input.mousePosition;
						LastTouchPos = StartPressedPos;
					}

					ScreenPressed = true;
					TouchPos = Input.mousePosition;
				}
				else
				{
					ScreenPressed = false;
				}
			}
		}

		if (EncounteredEnemy)
		{
			int count = Input.touchCount;
			for (int i = 0; i < count; i++)
			{
				Touch lTouch = Input.GetTouch(i);

				if (Input.GetTouch(i).phase == TouchPhase.Began)
				{
					TouchPos = lTouch.position;
					encounteredEnemyDown = true;
					break;
				}
			}
		}
		else
		{
			// Tracking starts only from a touch that began this frame, and its fingerId is kept so
			// other fingers are ignored.
			if (ScreenPressed == false)
			{
				// Track a single touch as a direction control.
				int count = Input.touchCount;
				for (int i = 0; i < count; i++)
				{
					Touch lTouch = Input.GetTouch(i);

					if (Input.GetTouch(i).phase == TouchPhase.Began)
					{
						StartPressedPos = lTouch.position;
						TouchPos = lTouch.position;
						LastTouchPos = lTouch.position;
						ScreenPressed = true;

						FingerID = lTouch.fingerId;

						break;
					}
				}
			}
		}

		// The crosshair width shrinks per second down to the minimum, and the aim point swings
		// along the camera's right axis; with width 2 and a sine of 0.5 it sits 1 unit right of
		// the enemy.
		if (EncounteredEnemy)
		{
			EncounterEnemyTimer += Time.deltaTime;
			GameDefinitions GameDefs = CommonGameLogic.instance.GameDefs;
			EncounterCrossHairWidth -= GameDefs.CrosshairWidthReduction * Time.deltaTime;
			if (EncounterCrossHairWidth <= GameDefs.CrosshairMinWidth)
			{
				EncounterCrossHairWidth = GameDefs.CrosshairMinWidth;
			}

			Vector3 lPos = CurrentEnemy.transform.position;
			Vector3 lRightVec = Camera.main.transform.right;
			lPos += lRightVec * (Mathf.Sin(EncounterEnemyTimer * GameDefs.CrosshairSpeed) * EncounterCrossHairWidth);

			Vector3 viewPos = Camera.main.WorldToViewportPoint(lPos);
			EnemyHUDInteraction.anchorMin = viewPos;
			EnemyHUDInteraction.anchorMax = viewPos;

			Character.Move(Vector3.zero, false, false);
			Character.transform.LookAt(lPos);

			// Firing lasts only for the frame of a tap, because every other frame resets it to
			// false.
			if (HasGun)
			{
				if (encounteredEnemyDown)
				{
					IsFiring = true;
				}
				else
				{
					IsFiring = false;
				}
				Character.FiringBazookoid(IsFiring);
			}

			// Clearing ScreenPressed makes a still-held mouse start a fresh drag with a new start
			// point.
			if (CurrentEnemy.m_Health <= 0)
			{
				EncounteredEnemy = false;

				IsFiring = false;
				ScreenPressed = false;
				Character.FiringBazookoid(IsFiring);

				EnemyHUDInteraction.gameObject.SetActive(false);
			}
		}
		else if (ScreenPressed)
		{
			// Track a single touch as a direction control.
			int count = Input.touchCount;
			for (int i = 0; i < count; i++)
			{
				Touch lTouch = Input.GetTouch(i);

				if (lTouch.fingerId == FingerID)
				{
					if (lTouch.phase == TouchPhase.Ended || lTouch.phase == TouchPhase.Canceled)
					{
						ScreenPressed = false;
					}
					if (lTouch.phase == TouchPhase.Moved)
					{
						TouchPos = lTouch.position;
					}
					break;
				}
			}

			// Drag offset from the press start, scaled by screen width: 200 px right on a 1000 px
			// screen with 0.1 gives 200*0.1/1000*75 = 1.5.
			float h = TouchPos.x - StartPressedPos.x;

			h *= (TurnScreenPercentage / Screen.width) * 75;

			float v = 0.5f;

			if (!IsCar)
			{
				// Calculate the direction.
				float horizontalChange = TouchPos.x - LastTouchPos.x;
				float verticalChange = TouchPos.y - LastTouchPos.y;
				float minScreenSwap = ForwardBackInputAmount * Screen.height;

				// The swipe is measured since the last frame, and only mostly vertical swipes
				// change direction.
				if (ControlType == Type.AllDirections)
				{
					if (Mathf.Abs(verticalChange) > Mathf.Abs(horizontalChange))
					{
						if (verticalChange > minScreenSwap)
						{
							GoingForward = true;
						}
						else if (verticalChange < -minScreenSwap)
						{
							GoingForward = false;
						}
					}

					if (!GoingForward)
					{
						v *= -1;
					}

					WalkSpeed = MaxWalkSpeed;
				}
				else if (ControlType == Type.Thumbstick)
				{
					// An offset of (30,40) gives magnitude 50, speed 50*0.01 = 0.5 (capped at
					// MaxWalkSpeed), and direction (0.6,0.8).
					Vector2 change = TouchPos - StartPressedPos;
					WalkSpeed = change.magnitude * ThumbstickSpeedMult;
					change.Normalize();

					v = change.y;
					h = change.x;

					if (WalkSpeed > MaxWalkSpeed)
					{
						WalkSpeed = MaxWalkSpeed;
					}
				}
			}

			if (IsCar)
			{
				WalkSpeed += CarAccel * Time.deltaTime;
				if (WalkSpeed > MaxWalkSpeed)
				{
					WalkSpeed = MaxWalkSpeed;
				}

				// Steering scales from 0.1 at standstill to about 0.9 at top speed.
				h *= 0.1f + (WalkSpeed / MaxWalkSpeed) * 0.79999995f;
			}
			
			if (Cam != null)
			{
				MoveVec = Vector3.zero;

				// While firing, no move is sent this frame; otherwise forward is flattened to the
				// ground plane, and normalizing means only WalkSpeed sets the length.
				if (!IsFiring)
				{
					AimRotate = 0;

					CamForward = Vector3.Scale(Cam.forward, new Vector3(1, 0, 1)).normalized;
					MoveVec = v * CamForward;
					MoveVec += h * Cam.right;

					MoveVecNorm = MoveVec.normalized;

					MoveVec = MoveVecNorm * WalkSpeed;
					Character.Move(MoveVec, false, false);
				}
			}
		}
		else if(IsCar)
		{
			// After release a car keeps its last direction and slows until the speed reaches 0.
			WalkSpeed -= CarDeaccel * Time.deltaTime;
			if (WalkSpeed < 0)
			{
				WalkSpeed = 0;
			}

			MoveVec = MoveVecNorm * WalkSpeed;
			Character.Move(MoveVec, false, false);
		}
		else
		{
			Character.Move(Vector3.zero, false, false);
		}

		// Stored every frame so the swipe deltas above cover one frame only.
		LastTouchPos = TouchPos;
	}
}
