using UnityEngine;

public class UIStartMenu : MonoBehaviour
{
	public ThemeDefinitions ThemeDefs;

	// Use this for initialization
	void Start ()
	{
		if (DatabaseInterface.instance)
		{
			// Logs on as soon as the start menu appears so server messages can be ready for the
			// ship screen.
			DatabaseInterface.instance.LogOn();
		}
		// Set large space background
		ThemeDefs.SetSpaceBox(0);
	}

	public void OnPressedStart()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		GameMaster.instance.StartGame();
	}
}
