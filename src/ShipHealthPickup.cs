/*
 * Hides itself on the first trigger contact from a Player-tagged collider, reporting the pickup to
 * ExploreShipLogic if its instance exists, otherwise to GunnerLogic with the player's transform.
 */
using UnityEngine;

public class ShipHealthPickup : MonoBehaviour {
    public ShipHealthPickup () { }

    void Start () {
    }

    void OnTriggerEnter (Collider other) {
        if (other.CompareTag ("Player")) {
            if (ExploreShipLogic.instance != null) {
                ExploreShipLogic.instance.RegisterCollectHealth ();
            }
            else if (GunnerLogic.instance != null) {
                GunnerLogic.instance.RegisterHealthCollect (other.transform);
            }
            gameObject.SetActive (false);
        }
    }
}
