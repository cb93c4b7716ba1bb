/*
 * Orbits a target point around the camera with horizontal input and raises or lowers it with
 * vertical input, within a band around its starting height. It then eases the ship toward a spot
 * held behind that target. Start records the ship's distance and height relative to the target.
 * Update rebuilds the ship's goal from those offsets every frame.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class ShipRotationalControl : MonoBehaviour {
    public Transform Target;
    public Transform TheShip;
    public Transform GameCamera;
    public float SpeedX = 50.0f;
    public float SpeedY = 5.0f;
    public float ShipSmooth = 4.0f;
    public float ClampHeight = 3.0f;

    private float InitialHeight;
    private float OffsetDistance;
    private float OffsetHeight;

    void Start () {
        // The offsets are taken once from the scene layout, so the ship keeps this spacing from
        // the target for the rest of play.
        OffsetDistance = Vector3.Distance(Target.transform.position, TheShip.transform.position);
        OffsetHeight = TheShip.transform.position.y - Target.transform.position.y;
        InitialHeight = Target.transform.position.y;
    }

    void Update()
    {
        float Horizontal = CrossPlatformInputManager.GetAxis("Horizontal");
        float HoriDelta = Horizontal * SpeedX * Time.deltaTime;

        float Vert = CrossPlatformInputManager.GetAxis("Vertical");
        float VertDelta = Vert * SpeedY * Time.deltaTime;

        Target.RotateAround(GameCamera.position, Vector3.up, HoriDelta);

        float HeightDelta = Target.position.y - InitialHeight;
        // Only movement further out of the band is cancelled: with ClampHeight 3, a target 3.5
        // above its start can still move down when input is negative.
        if (HeightDelta > ClampHeight && VertDelta > 0)
        {
            VertDelta = 0;
        }
        else if (HeightDelta < -ClampHeight && VertDelta < 0)
        {
            VertDelta = 0;
        }

        Target.position += new Vector3(0, VertDelta, 0);

        // The ship sits behind the target along the flattened camera-to-target line and is lifted
        // by the recorded height offset.
        Vector3 targetXZDir = Vector3.Normalize(Target.position - GameCamera.position);
        targetXZDir.y = 0;
        Vector3 desiredPos = Target.position - targetXZDir * OffsetDistance;
        desiredPos.y += OffsetHeight;

        // Lerp by deltaTime times ShipSmooth closes that fraction of the gap each frame, for
        // example 4 × 0.016 ≈ 6%.
        TheShip.position = Vector3.Lerp(TheShip.position, desiredPos, Time.deltaTime * ShipSmooth);
    }
}
