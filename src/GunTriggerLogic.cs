/*
 * Switches the linked enemy guns on or off, according to TriggerOn, when the player enters this
 * trigger.
 */
using UnityEngine;

public class GunTriggerLogic : MonoBehaviour 
{
	public EnemyShipProjectiles GunProjectiles;
	public bool TriggerOn = true;

	// Use this for initialization
	void Start () 
	{
	
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			GunProjectiles.SetActivated(TriggerOn);
		}
	}
}
