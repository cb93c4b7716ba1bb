using UnityEngine;

public class GunnerObstacle : MonoBehaviour 
{
	private GunnerLogic GameLogic;

	/// <summary>
	/// Hits use the player's transform, so the explosion plays at the ship.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			GameLogic.RegisterHit(other.transform);
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		// GunnerLogic.instance must be set before this Start runs, or the first hit has no game
		// logic to report to.
		GameLogic = GunnerLogic.instance;
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

}
