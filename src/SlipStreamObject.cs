/*
 * Moves one spawned wave object in a straight line from its spawn point, growing it from zero
 * scale. Hazards and debris also spin as they travel. Spawn must be called before the first Update
 * to set the path, speed and kind. The object destroys itself once it passes the end of its path
 * or touches the player, and a touch is reported to the stage logic according to its kind.
 */
using UnityEngine;

public class SlipStreamObject : MonoBehaviour {
    public Transform CamAim;
    private float Speed = 0.5f;
    public float ScaleUpSpeed = 1.0f;

    private Vector2 Offset;
    private float Delta;
    private float ScaleTimer;
    private float StartScale;
    private WaveManager.WaveType Type;
    private Vector3 StartPos;
    private Vector3 EndPos;
    private Vector3 RandomRotation;
    private SlipStream GameLogic;
    private SlipStreamCamFollow CamFollow;

	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// The path ends dist units from start along the direction to target, so target sets only the
    /// heading: start (0,0,0), target (0,0,5) and dist 20 give an end of (0,0,20).
    /// </summary>
    public void Spawn(SlipStream gameLogic, WaveManager.WaveType type, Vector3 start, Vector3 target, float speed, float dist, float rotation)
    {
        GameLogic = gameLogic;
        Type = type;
        Speed = speed;
        StartPos = start;

        // Hazards tumble on all three axes and debris spins only about z. Other kinds keep a zero
        // rotation rate.
        if (Type == WaveManager.WaveType.Hazard)
        {
            RandomRotation = new Vector3(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value) * rotation;
        }
        else if (Type == WaveManager.WaveType.Debris)
        {
            RandomRotation = new Vector3(0, 0, UnityEngine.Random.value) * rotation;
        }

        // The prefab's x scale is kept as the full size for all three axes before the object
        // shrinks to zero.
        StartScale = transform.localScale.x;
        transform.localScale = Vector3.zero;

        Vector3 dir = (target - start).normalized;
        EndPos = start + dir * dist;
        transform.localPosition = StartPos;
        Delta = 0;

        // An object with an aim point draws the tunnel camera toward the ship as it comes near.
        if (CamAim != null)
        {
            CamFollow = FindObjectOfType<SlipStreamCamFollow>();
            if (CamFollow != null)
            {
                CamFollow.Target = CamAim;
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
        // ScaleTimer counts up from 0 and is set to -1 when growth is done, which stops this
        // branch. With ScaleUpSpeed 1 the object is at half size after 0.5 seconds.
        if (ScaleTimer >= 0)
        {
            ScaleTimer += Time.deltaTime;
            if (ScaleTimer >= ScaleUpSpeed)
            {
                ScaleTimer = -1;
                transform.localScale = Vector3.one * StartScale;
            }
            else
            {
                transform.localScale = Vector3.one * StartScale * (ScaleTimer / ScaleUpSpeed);
            }
        }

        // Delta is the fraction of the path covered. At speed 0.5 the trip takes two seconds,
        // after which the object is destroyed.
        Delta += Time.deltaTime * Speed;
        transform.localPosition = Vector3.Lerp(StartPos, EndPos, Delta);

        if (Type == WaveManager.WaveType.Hazard || Type == WaveManager.WaveType.Debris)
        {
            transform.Rotate( RandomRotation * Time.deltaTime);
        }
        if (Delta > 1.0f)
        {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            switch (Type)
            {
                case WaveManager.WaveType.Energy:
                    GameLogic.RegisterEnergyCollect(this.transform);
                    break;
                case WaveManager.WaveType.Health:
                    GameLogic.RegisterHealthCollect(this.transform);
                    break;
                // Any kind other than energy or health counts as a hit.
                default:
                    GameLogic.RegisterHit(this.transform);
                    break;
            }
            Destroy(this.gameObject);
        }
    }
}
