/*
 * Drives a rigidbody forward along the camera's flattened facing while the mouse or one touch is
 * held, and steers it sideways from horizontal drag. Update tracks the press, ramps Speed toward
 * MaxSpeed while pressed and down to zero after release, and sets the velocity each frame.
 * ControlType picks how steering combines with forward motion. Normalised keeps a constant speed,
 * Additional lets sideways drag add speed, and SideObject moves a separate object within
 * ±MaxXBounds and keeps the camera at x zero. SlowPod lets other code cut the current speed.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class SlideController : MonoBehaviour {
    public enum ControlType
    {
        Normalised = 0,
        Additional,
        SideObject,
    }

    public ControlType Control;
    public Transform SideObject;
    public float TurnScreenPercentage = 0.1f;
    public float MaxSpeed = 1.0f;
    public float SideMovement = 15.0f;
    public float SideMovementSmooth = 5.0f;
    public float MaxXBounds = 10.0f;
    public float Accel = 0.5f;
    public float Deaccel = 0.3f;

    private Rigidbody Physics;
    private float Speed = 0.0f;
    private Vector3 MoveVec;
    private Vector3 MoveVecNorm;
    private Transform Cam;
    private bool ScreenPressed = false;
    private Vector2 StartPressedPos;
    private Vector2 TouchPos;
    private Vector2 LastPos;
    private int FingerID;
    private CapsuleCollider Capsule;
    private Vector3 TargetPodPos;

    /// <summary>
    /// amount is clamped to 0..1 and removes that fraction of the speed: 0.25 turns a speed of 0.8
    /// into 0.6, and 1 or more stops the pod.
    /// </summary>
    public void SlowPod(float amount)
    {
        if (amount > 1)
        {
            amount = 1;
        }
        else if (amount <= 0)
        {
            amount = 0;
        }
        Speed *= (1 - amount);
    }

    // Use this for initialization
    void Start () {
        Cam = Camera.main.transform;
        Physics = GetComponent<Rigidbody>();
        Capsule = GetComponent<CapsuleCollider>();

        if (SideObject != null)
        {
            TargetPodPos = SideObject.position;
        }
    }
	
	// Update is called once per frame
	void Update () {
        // While the shared game logic blocks updates, the pod is held still and no input is read.
        if (!CommonGameLogic.instance.CanUpdate())
        {
            Physics.velocity = Vector3.zero;
            return;
        }
        // On desktop the left mouse button stands in for a touch, and the first pressed frame
        // records the drag origin.
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            if (Input.GetMouseButton(0))
            {
                if (!ScreenPressed)
                {
                    StartPressedPos = (Vector2)Input.mousePosition;
                    LastPos = StartPressedPos;
                }
                ScreenPressed = true;
                TouchPos = (Vector2)Input.mousePosition;
            }
            else
            {
                ScreenPressed = false;
            }
        }

        // Only the first finger to begin a touch is tracked, by fingerId, until that finger ends or
        // the system cancels it.
        if (!ScreenPressed)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    Touch touch = Input.GetTouch(i);
                    StartPressedPos = touch.position;
                    this.TouchPos = touch.position;
                    LastPos = this.TouchPos;
                    ScreenPressed = true;
                    FingerID = touch.fingerId;
                    break;
                }
            }
        }
        if (ScreenPressed)
        {
            for (int i = 0; i < Input.touchCount; ++i)
            {
                Touch CheckTouch = Input.GetTouch(i);
                if (CheckTouch.fingerId == FingerID)
                {
                    if (CheckTouch.phase == TouchPhase.Ended || CheckTouch.phase == TouchPhase.Canceled)
                    {
                        ScreenPressed = false;
                    }
                    if (CheckTouch.phase == TouchPhase.Moved)
                    {
                        TouchPos = CheckTouch.position;
                    }
                    break;
                }
            }
            // Speed grows by Accel per second, so with Accel 0.5 and MaxSpeed 1 it takes two
            // seconds of holding to reach full speed.
            Speed += Accel * Time.deltaTime;
            if (Speed > MaxSpeed)
            {
                Speed = MaxSpeed;
            }
            
            // Steering normally comes from the total drag since the press began, so holding a
            // finger off to one side keeps turning. SideObject mode uses only this frame's
            // movement.
            float sidewaysDelta = (TouchPos.x - StartPressedPos.x);
            if (Control == ControlType.SideObject)
            {
                sidewaysDelta = TouchPos.x - LastPos.x;
            }
            // Pixels are scaled by screen width: on a 1000-pixel screen, a 200-pixel drag gives
            // 200 × 0.1 / 1000 × 15 = 0.3.
            sidewaysDelta *= TurnScreenPercentage / Screen.width * SideMovement;
            float forwardDelta = 0.5f;
            Vector3 FlatForward = Vector3.Scale(Cam.forward, new Vector3(1, 0, 1)).normalized;
            // Forward motion contributes a fixed 0.5 before speed is applied.
            MoveVec = forwardDelta * FlatForward;
            MoveVec += sidewaysDelta * Cam.right;
            if (Control == ControlType.Normalised)
            {
                // Normalised mode keeps the heading but fixes the magnitude at Speed, so drag only
                // turns the pod.
                MoveVecNorm = MoveVec.normalized;
                MoveVec = MoveVecNorm * Speed;
            }
            else if (Control == ControlType.Additional)
            {
                // Additional mode keeps the raw vector, so a wide drag makes the pod faster.
                // MoveVecNorm stores the vector for coasting after release.
                MoveVecNorm = MoveVec;
                MoveVec *= Speed;
            }
            else if (Control == ControlType.SideObject)
            {
                MoveVec.x = 0;
                MoveVecNorm = MoveVec;
                MoveVec = forwardDelta * FlatForward;
                MoveVec *= Speed;

                // Only x follows input. The target keeps the side object's current y and z, and x
                // is clamped to ±MaxXBounds before the object eases toward it.
                TargetPodPos = new Vector3(TargetPodPos.x, SideObject.position.y, SideObject.position.z);
                TargetPodPos.x += sidewaysDelta;
                if (TargetPodPos.x < -MaxXBounds)
                {
                    TargetPodPos.x = -MaxXBounds;
                }
                else if (TargetPodPos.x > MaxXBounds)
                {
                    TargetPodPos.x = MaxXBounds;
                }
                SideObject.position = Vector3.Lerp(SideObject.position, TargetPodPos, SideMovementSmooth * Time.deltaTime);
                // The capsule's centre is set to the side object's local position so the collider
                // moves with it.
                Capsule.center = SideObject.localPosition;
            }
            Physics.velocity = MoveVec;
            // LastPos is updated after use so that next frame's SideObject delta measures only
            // fresh movement.
            LastPos = TouchPos;
        }
        else
        {
            // After release the pod coasts along the last MoveVecNorm, losing Deaccel of speed per
            // second until it stops.
            Speed -= Deaccel * Time.deltaTime;
            if (Speed < 0)
            {
                Speed = 0;
            }
            MoveVec = MoveVecNorm * Speed;

            if (Control == ControlType.SideObject)
            {
                // Without input the side object keeps easing toward its last clamped target.
                TargetPodPos = new Vector3(TargetPodPos.x, SideObject.position.y, SideObject.position.z);
                if (TargetPodPos.x < -MaxXBounds)
                {
                    TargetPodPos.x = -MaxXBounds;
                }
                else if (TargetPodPos.x > MaxXBounds)
                {
                    TargetPodPos.x = MaxXBounds;
                }
                SideObject.position = Vector3.Lerp(SideObject.position, TargetPodPos, SideMovementSmooth * Time.deltaTime);
                Capsule.center = SideObject.localPosition;
            }
            Physics.velocity = MoveVec;
        }

        if (Control == ControlType.SideObject)
        {
            Vector3 CamPos = Cam.position;
            CamPos.x = 0;
            Cam.position = CamPos;
        }
    }
}
