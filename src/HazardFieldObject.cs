/*
 * Spins an object about a random axis and, when a collider tagged Player enters its trigger,
 * reports an energy pickup, a health pickup or a hit to PodRemoteLogic according to Type, then
 * deactivates the object.
 */
using UnityEngine;

public class HazardFieldObject : MonoBehaviour 
{
    public WaveManager.WaveType Type;
    public float RotationAmount = 10.0f;

    private Vector3 RandomRotation;
    private PodRemoteLogic GameLogic;

    // Start is called before the first frame update
    void Start()
    {
        // Each component is drawn from [-1, 1] and scaled by RotationAmount; because Update
        // multiplies by deltaTime, these are degrees per second.
        RandomRotation = new Vector3(-1.0f + Random.value * 2.0f, -1.0f + Random.value * 2.0f, -1.0f + Random.value * 2.0f) * RotationAmount;

        GameLogic = PodRemoteLogic.instance;
    }

    // Update is called once per frame
    void Update()
    {
            transform.Rotate(RandomRotation * Time.deltaTime);
    }

    // If the player hits me
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            switch (Type)
            {
                case WaveManager.WaveType.Energy:
                    GameLogic.RegisterEnergyCollect(transform);
                    break;
                case WaveManager.WaveType.Health:
                    GameLogic.RegisterHealthCollect(transform);
                    break;
                // Every wave type other than Energy and Health counts as a hit.
                default:
                    GameLogic.RegisterHit(transform);
                    break;
            }

            KillObject();
        }
    }

    public void KillObject()
    {
        // Deactivating the object stops its updates and further trigger events.
        gameObject.SetActive(false);
    }
}
