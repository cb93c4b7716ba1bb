using UnityEngine;

public class CollectablePlanetObject : MonoBehaviour
{

	// Use this for initialization
	void Start () {
	}

    /// <summary>
    /// Removed on contact with the player; nothing is scored.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        Debug.Log("Triggered");

        if(other.gameObject.CompareTag("Player"))
        {
            Destroy(this.gameObject);
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
