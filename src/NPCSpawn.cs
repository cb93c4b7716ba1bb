using UnityEngine;

/// <summary>
/// Empty spawn component with no behaviour.
/// </summary>
public class NPCSpawn : MonoBehaviour 
{

	// Use this for initialization

	void Start () {

		}
	
	// Update is called once per frame
	void Update () {
	
	}
}
