/*
 * Drives a sentry turret that wakes up after the player has stayed within TriggerRange for
 * ActivateDelay seconds. Once awake, it turns toward the player on the horizontal plane and fires
 * a projectile every FireRate seconds while its own position is on screen. Leaving range clears
 * activation, so the delay starts over when the player returns. The player is found through
 * ExploreShipLogic.instance at Start.
 */
using UnityEngine;

public class SentryGunLogic : MonoBehaviour 
{
    public Transform    ProjectilePrefab;
    public Transform    FirePoint;
    public CharacterDefinitions CharDefs;
    public Transform    ShieldObject;

    public float        TriggerRange        = 5f;
    private bool        Activated           = false;
    public float        ActivateDelay       = 0.5f;
    private float       ActivateTimer       = 0f;

    public float        FireRate            = 0.5f;
    private float       FireTimer           = 0f;

    public float        Health              = 100f;
    public float        Speed               = 200f;

    public bool         HasShield           = true;

    PlayerRunnerController PlayerRunner;
    Transform           Player;

    void Reset()
    {
    }

    /// <summary>
    /// HasShield only changes when a shield object is assigned, so without one the flag keeps its
    /// inspector value.
    /// </summary>
    void SetShield(bool onOff)
    {
        if (ShieldObject)
        {
            ShieldObject.gameObject.SetActive(onOff);
            HasShield = onOff;
        }
    }

    void Start () 
    {
        SetShield(HasShield);

        if (ExploreShipLogic.instance)
        {
            Player = ExploreShipLogic.instance.Player.transform;
            PlayerRunner = Player.GetComponent<PlayerRunnerController>();
        }
        ActivateTimer = ActivateDelay;
        FireTimer = FireRate;
    }

    void Update () 
    {
        float PlayerDist = Vector3.Distance(transform.position, Player.position);

        if (PlayerDist <= TriggerRange)
        {
            if (Activated)
            {
                Vector3 PlayPos = Player.position;
                // Setting the target height to the sentry's own keeps the rotation to yaw only, so
                // the turret never tilts up or down.
                PlayPos.y = transform.position.y;
                Vector3 Diff = PlayPos - transform.position;
                Quaternion lookRotation = Quaternion.LookRotation(Diff);
                // Lerp with a fixed fraction moves a set share of the remaining angle each frame;
                // for example, 0.1 closes a tenth of the gap per frame.
                transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, CharDefs.LookAtSmoothSpeed);

                FireTimer -= Time.deltaTime;
                if (FireTimer <= 0)
                {
                    if (IsOnScreen())
                    {
                        // Shoot projectile

                        Transform bullet = Instantiate(ProjectilePrefab, FirePoint.position, FirePoint.rotation);
                        Rigidbody rigidbody = bullet.GetComponent<Rigidbody>();
                        rigidbody.AddForce(transform.forward * Speed);
                    }

                    // The timer resets even when the shot is skipped off screen, so the next
                    // attempt waits a full FireRate.
                    FireTimer = FireRate;
                }
            }
            else
            {
                ActivateTimer -= Time.deltaTime;
                if (ActivateTimer <= 0)
                    Activated = true;
            }
        }
        else
        {
            Activated = false;
            ActivateTimer = ActivateDelay;
        }
    
    }

    bool IsOnScreen()
    {
        // Only shoot if on screen.
        Vector3 posOnScreen = Camera.main.WorldToScreenPoint(transform.position);

        bool OnScreen = true;
        // Negative z means the point is behind the camera, where x and y can still fall inside the
        // screen bounds.
        if (posOnScreen.z < 0)
            OnScreen = false;

        if (posOnScreen.x < 0 || posOnScreen.x > Screen.width)
            OnScreen = false;

        if (posOnScreen.y < 0 || posOnScreen.y > Screen.height)
            OnScreen = false;

        return OnScreen;
    }
}
