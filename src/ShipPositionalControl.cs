/*
 * Moves Target in the XY plane from the Horizontal and Vertical input axes at Force units per
 * second, keeping it within ClampDist of where it started.
 */
using UnityEngine;

public class ShipPositionalControl : MonoBehaviour {
    public Transform Target;
    public float Force = 10f;
    public float ClampDist = 3f;

    private Vector3 InitialPos;
    private float ClampX;

    public ShipPositionalControl () { }
    void Start () {
        InitialPos = Target.transform.position;

    }

    void Update () {
        // Update orbital position
        Vector3 movement = new Vector3 (UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis ("Horizontal"),
                               UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis ("Vertical"),
                               0f) * Force * Time.deltaTime;
        Vector3 target = Target.position + movement;
        Vector3 diff = target - InitialPos;

        // Example: with ClampDist 3, a requested offset of (4, 0, 0) from InitialPos is cut to (3,
        // 0, 0), so Target stops at the circle's edge.
        Target.position = InitialPos + Vector3.ClampMagnitude(diff, ClampDist);
    }
}
