using UnityEngine;

/// <summary>
/// Button targets for the startup scene, which load the next scene by name.
/// </summary>
public class StartupLogosLogic : MonoBehaviour
{
    public void LoadSpoilersScreen()
    {
        GameMaster.LoadScene("Spoilers");
    }

    public void StartGame()
    {
        GameMaster.LoadScene("StartScreen");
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
