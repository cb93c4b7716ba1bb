/*
 * Toggles the tab screen through GameMaster, or does nothing if none exists.
 */
using UnityEngine;

public class TabButton : MonoBehaviour {

	public void OnTabPressed()
	{
		if(GameMaster.instance)
		{
			GameMaster.instance.ToggleTabScreen();
		}
	}
	
	
	
	// Use this for initialization
	void Start () {
		
	}
}
