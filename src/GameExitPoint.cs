using UnityEngine;

public class GameExitPoint : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// ExploreShipLogic takes precedence; GunnerLogic is told only when there is no
	/// ExploreShipLogic.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			if (ExploreShipLogic.instance)
			{
				ExploreShipLogic.instance.ReachedExit();
			}
			else if (GunnerLogic.instance)
			{
				GunnerLogic.instance.ReachedExit();
			}

			Debug.Log("Exit point reached");
		}
	}
}
