using UnityEngine;

public class PlanetGameLogic : MonoBehaviour 
{
	public CharacterDefinitions CharacterDefs;
	public Transform Player;
	public Transform Spawners;
	public Transform Collectables;


	// Use this for initialization
	void Start () 
	{
		// Spawns an enemy at every spawn point under Spawners once at start, passing the player
		// for them to use.
		if(Spawners != null)
		{
			//apply to each thing
			EnemySpawnPoint[] Points = Spawners.GetComponentsInChildren<EnemySpawnPoint>();
			foreach(EnemySpawnPoint point in Points)
			{
				point.Spawn(CharacterDefs, Player);
			}
		}

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
