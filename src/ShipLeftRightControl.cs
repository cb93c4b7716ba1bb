/*
 * Moves Target around a circle of OrbitRadius in the XY plane, centred on Target's starting
 * position, with the left and right buttons turning the angle at Speed radians per second.
 */
using UnityEngine;

public class ShipLeftRightControl : MonoBehaviour {
    public float OrbitRadius = 3f;

    public Transform Target;
    public float Speed = 2f;


    private float CurrentAngle;
    private Vector3 StartOffset;

    public ShipLeftRightControl () {}
    void Start () {
        StartOffset = Target.position;
        // start it to the look right
        CurrentAngle = Mathf.PI * 0.5f;
    }

    void Update () {
        LeftRightButtonControls lrb = LeftRightButtonControls.instance;
        if (lrb) {
            if (lrb.IsLeftPressed) {
                CurrentAngle += Speed * Time.deltaTime;
            } else if (lrb.IsRightPressed) {
                CurrentAngle -= Speed * Time.deltaTime;
            }
        }

        // At the start angle of pi/2 the offset is (0, OrbitRadius, 0), so the first Update lifts
        // Target OrbitRadius units above where it began.
        Vector3 cameraPos = new Vector3 (Mathf.Cos (CurrentAngle) * OrbitRadius, Mathf.Sin (CurrentAngle) * OrbitRadius, 0);
        Target.position = StartOffset + cameraPos;
    }
}
