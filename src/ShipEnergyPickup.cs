using UnityEngine;

/// <summary>
/// Energy counterpart of ShipHealthPickup: the player touching it collects one energy.
/// </summary>
public class ShipEnergyPickup : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			// The explore mode takes priority; the gunner mode is reached only when no explore
			// instance exists.
			if (ExploreShipLogic.instance != null)
			{
				ExploreShipLogic.instance.RegisterCollectEnergy();
			}
			else if (GunnerLogic.instance != null)
			{
				GunnerLogic.instance.RegisterEnergyCollect(other.transform);
			}
			// Hidden rather than destroyed, so a section activation can switch it back on.
			gameObject.SetActive(false);
		}
	}
}
