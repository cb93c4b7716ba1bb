using UnityEngine;

public class ToBeContinuedLogic : MonoBehaviour {

	/// <summary>
	/// Any press moves the episode mission on.
	/// </summary>
	public void OnPressedScreen()
	{
		Debug.Log("OnPressedScreen");
		EpisodeManager.instance.ProgressMission();
	}
		
	// Use this for initialization
	void Start () 
	{		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
