/*
 * Eases this object's position and rotation toward a target, starting snapped to it. Rotation
 * follows TargetRotation, a public value other code can change, not the target's live rotation.
 */
using UnityEngine;

public class SimpleCam : MonoBehaviour {
    public Transform Target;
    public float Smooth = 2.0f;
    public float RotationSmooth = 0.5f;

    public Quaternion TargetRotation;

    private void Start()
    {
        transform.position = Target.position;
        transform.rotation = Target.rotation;
        TargetRotation = Target.rotation;
    }

    void FixedUpdate () {
        transform.position = Vector3.Slerp(transform.position, Target.position, Time.deltaTime * Smooth);
        transform.rotation = Quaternion.Lerp(transform.rotation, TargetRotation, Time.deltaTime * RotationSmooth);
    }
}
