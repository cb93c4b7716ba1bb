/*
 * Pulls the camera sideways toward the ship while a target set by a spawned object lies ahead
 * within MaxDist. Otherwise it eases the camera back to its start position. The pull weakens with
 * distance, so with MaxDist 10 a target 2 units ahead gives a pull of 0.8.
 */
using UnityEngine;

public class SlipStreamCamFollow : MonoBehaviour {
    public Transform Target;
    public float Smooth = 2.0f;
    public float ReturnSmooth = 0.5f;
    public float MaxDist = 10.0f;
    public Transform Starbug;
    public float ZOffset = 1.0f;

    private Vector3 OriginalPosition;
    private Vector3 LastTarget;
    private float LastDelta;
    private Vector3 Offset;

    void Start()
    {
        // Any target assigned in the editor is dropped, so only a spawned object can set one.
        Target = null;
        OriginalPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        bool GotTarget = false;
        if (Target != null)
        {
            Vector3 TargetPos = Target.position;
            float Delta = TargetPos.z - (transform.position.z + ZOffset);
            if (Delta > 0 && Delta < MaxDist)
            {
                float pull = 1.0f - (Delta / MaxDist);

                TargetPos = Starbug.transform.position;
                // z is kept, so the camera moves only in x and y toward the ship.
                TargetPos.z = transform.position.z;
                transform.position = Vector3.Lerp(transform.position, TargetPos, Time.deltaTime * (Smooth * pull));
                GotTarget = true;
            }
        }
        if (!GotTarget)
        {
            transform.position = Vector3.Lerp(transform.position, OriginalPosition, Time.deltaTime * ReturnSmooth);
        }
    }
}
