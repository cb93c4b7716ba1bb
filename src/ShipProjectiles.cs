/*
 * Fires lasers toward a screen point, either where a touch or mouse press begins or at CursorPos
 * while Space or the fire button handlers keep firing on. Each shot raycasts from the main camera,
 * sends HitByLaser to whatever it hits and, unless the hit is tagged Scan or Energy, spawns
 * ProjectilePrefab and hands its LaserFire the start and target positions.
 */
using UnityEngine;

public class ShipProjectiles : MonoBehaviour {

    public enum Type {
        TouchScreenPos,
        FireButton
    }

    public Transform TargetObj;
    public Transform ProjectilePrefab;
    public Vector2 CursorPos;

    public Type InputType;

    public float MaxDistance = 50f;
    public float FireRate = 1f;

    private Camera GameCamera;
    private Vector3 TargetPos;

    private bool IsFiring;
    private float FiringTimer;
    private int IgnoreLayers;

    public ShipProjectiles () { }
    void Start () {
        // Inverting the mask makes the raycast hit every layer except Player, Ignore Raycast and
        // Hazards.
        IgnoreLayers = ~(LayerMask.GetMask ("Player") | LayerMask.GetMask ("Ignore Raycast") | LayerMask.GetMask ("Hazards"));

        GameCamera = Camera.main;
        // CursorPos starts at the screen centre, e.g. (960, 540) on a 1920 by 1080 screen.
        CursorPos = new Vector2 (Screen.width * 0.5f, Screen.height * 0.5f);
    }

    public void OnFireButtonDown () {
        IsFiring = true;
        FiringTimer = 0f;
    }
    public void OnFireButtonUp () {
        IsFiring = false;
    }

    void Update () {
        if (GameMaster.instance && GameMaster.instance.IsPaused()) return;

        Vector2 pos = new Vector2 (0f, 0f);
        if (InputType == Type.TouchScreenPos) {
            // Clearing the flag each frame means touch mode can only shoot on a frame where a
            // press begins, and only if FiringTimer has also run out, so presses closer together
            // than FireRate are dropped.
            IsFiring = false;
            // handle mouse on pc
            if (SystemInfo.deviceType == DeviceType.Desktop && Input.GetMouseButtonDown (0)) {
                IsFiring = true;
                pos = Input.mousePosition;
            }
            // A touch that began this frame overrides the mouse position, and only the first such
            // touch is used.
            for (int i = 0; i < Input.touchCount; i++) {
                if (Input.GetTouch (i).phase == TouchPhase.Began) {
                    IsFiring = true;
                    pos = Input.GetTouch (i).position;
                    break;
                }
            }
        } else if (InputType == Type.FireButton) {
            if (Input.GetKeyDown (KeyCode.Space)) {
                IsFiring = true;
                FiringTimer = 0f;
            } else if (Input.GetKeyUp (KeyCode.Space)) {
                IsFiring = false;
            }
            pos = CursorPos;
        }

        // The timer keeps falling while not firing; a Space press or OnFireButtonDown zeroes it so
        // the first shot is immediate, then with FireRate 1 holding fires about once a second.
        FiringTimer -= Time.deltaTime;
        if (IsFiring) {
            Ray ray = GameCamera.ScreenPointToRay(pos);
            RaycastHit hit;
            bool fire = false;
            if (FiringTimer <= 0f) {
                fire = true;
                FiringTimer = FireRate;
            }
            if (fire) {
                if (Physics.Raycast (ray, out hit, Mathf.Infinity, IgnoreLayers)) {
                    // The target is the hit object's transform position, not the point where the
                    // ray struck it.
                    TargetPos = hit.transform.position;

                    // If we have hit a scan object, not doing anything at all
                    if (hit.transform.CompareTag ("Scan")) {
                        fire = false;
                    }
                    // Check if we hit an energy pickup
                    // We need to turn off the non interactive fire particle of the targeting laser
                    // the interactive one is added later by the energy logic
                    else if (hit.transform.CompareTag ("Energy")) { 
                        fire = false;
                    }

                    // Check if this is a hittable objec
                    hit.transform.gameObject.SendMessage ("HitByLaser", null, SendMessageOptions.DontRequireReceiver);
                } else {
                    // On a miss the target is MaxDistance along the ray from the camera.
                    TargetPos = GameCamera.transform.position + ray.direction * MaxDistance;
                }

                if (fire) {
                    // Spawn the projectile
                    Transform ts = Object.Instantiate (ProjectilePrefab);
                    LaserFire lf = ts.GetComponent<LaserFire> ();
                    if (lf) {
                        // The shot travels from this object's position, not from the camera the
                        // ray started at.
                        lf.Fire (transform.position, TargetPos);
                    }
                }

            }
        }
    }
}
