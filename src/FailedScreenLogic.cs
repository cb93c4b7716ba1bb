using UnityEngine;

public class FailedScreenLogic : MonoBehaviour {

	/// <summary>
	/// Restarts the same game rather than returning to the game start flow.
	/// </summary>
	public void OnTryAgain()
	{
		GameMaster.instance.RestartCurrentGame();
	}
	
	public void OnExit()
	{
		GameMaster.instance.StartGame();
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
