using UnityEngine;

/// <summary>
/// Moves a laser bolt in a straight line from a start to a target at a constant speed in world
/// units per second, destroying itself on arrival.
/// </summary>
public class LaserFire : MonoBehaviour
{
    public Vector3 StartPos;
    public Vector3 TargetPos;
    public float Speed = 1.0f;

    private float DeltaSpeed;
    private float Delta;

    // Start is called before the first frame update
    // !!! Not Used
    void Start()
    {
    }

    // Set the distance to travel between 2 points
    public void Fire(Vector3 start, Vector3 target)
    {
        StartPos = start;
        TargetPos = target;
        float Distance = Vector3.Distance(start, target);

        // Speed is turned into a fraction of the path per second, for example speed 5 over a
        // distance of 10 covers half the path each second; a zero distance divides by zero.
        DeltaSpeed = Speed / Distance;

        transform.position = start;
        transform.LookAt(target);

        Delta = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // While the game is paused the bolt freezes in place.
        if (GameMaster.instance && GameMaster.instance.IsPaused())
        {
            return;
        }

        // Lerps the line between the start pos and end pos at the given speed until it reaches the target
        if (Delta < 1.0f)
        {
            Delta += DeltaSpeed * Time.deltaTime;

            // Delta can overshoot 1 on the last frame, but Lerp clamps it so the bolt lands
            // exactly on the target.
            transform.position = Vector3.Lerp(StartPos, TargetPos, Delta);

            // Reached the target, destroy the object
            if (Delta >= 1.0f)
            {
                Destroy(gameObject);
            }
        }
    }
}
