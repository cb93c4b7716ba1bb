using UnityEngine;

/// <summary>
/// A beam drawn with a LineRenderer from this object forward, stopping at the first collider within
/// MaxDistance and damaging the player it touches.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class LaserHazard : MonoBehaviour
{
    private LineRenderer LaserLine;
    public float MaxDistance = 20.0f;
    public float Damage = 10.0f;
    public bool IsActive = true;

    // Start is called before the first frame update
    void Start()
    {
        LaserLine = GetComponent<LineRenderer>();
    }

    // Turn the laser on or off
    public void SetLaserActivity(bool onOff)
    {
        LaserLine.enabled = onOff;
        // Hiding the line and skipping Update together stop both the beam's drawing and its
        // damage.
        IsActive = onOff;
    }

    // Update is called once per frame
    void Update() 
    {
        if (!IsActive) 
        {
            return;
        }

        LaserLine.SetPosition(0, transform.position);

        // Raycast from the center point to check whether it has hit something and update the laser accordingly
        RaycastHit hit;

        // The first collider hit ends the beam, so anything in front of the player shields them.
        if (Physics.Raycast(transform.position, transform.forward, out hit, MaxDistance))
        {
            LaserLine.SetPosition(1, hit.point);

            // Handle hitting the player
            Collider c = hit.collider;
            if (c.CompareTag("Player"))
            {
                TaldaRiaThirdPersonController rdc = c.GetComponent<TaldaRiaThirdPersonController>();
                if (rdc)
                {
                    // Take damage over time
                    rdc.HitCharacter(Vector3.zero, Damage * Time.deltaTime);
                }
            }

        }
        else
        {
            // With nothing hit the beam is drawn at its full length.
            Vector3 dir = transform.forward * MaxDistance;
            LaserLine.SetPosition(1, transform.position + dir);
        }
    }
}
