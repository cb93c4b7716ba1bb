/*
 * Drives a modal message box. SetScreen stores a screen type and text, and the OK and Cancel
 * handlers act on that type before always hiding the box through GameMaster.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageScreenLogic : MonoBehaviour {

	public AudioSource UpdateVO;
	public Text Message;
	public enum Type
	{
		Normal,
		AppUpdate,
		ExitGame,
		MainMenu,
		PurchasedEpisode,
		FailedPurchase
	};
	
	private Type ScreenType = Type.Normal;
	
	public void OnPressedOK()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		// Normal and FailedPurchase do nothing extra here. OK just closes the box for them.
		if(ScreenType == Type.AppUpdate)
		{
			SocialHandler.instance.RateTheGame();
		}
		else if (ScreenType == Type.ExitGame)
		{
			Application.Quit();
		}
		else if (ScreenType == Type.MainMenu)
		{
			GameMaster.instance.StartGame();
		}
		else if (ScreenType == Type.PurchasedEpisode)
		{
			GameMaster.instance.HideTabScreen();
			EpisodeManager.instance.ContinueGame();			
		}
		
		GameMaster.instance.HideMessageScreen();
		
	}
	
	public void OnPressedCancel()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
		// For an update notice, Cancel still calls the same RateTheGame as OK.
		if(ScreenType == Type.AppUpdate)
		{
			SocialHandler.instance.RateTheGame();
		}
		GameMaster.instance.HideMessageScreen();
	}
	
	public void SetScreen(string message, Type screenType)
	{
		ScreenType = screenType;
		Message.text = message;
		if(screenType == Type.AppUpdate)
		{
			// An update notice ignores the message passed in, replacing it with fixed text and
			// starting the voice-over.
			Message.text = "GREAT NEWS! THERE'S A NEW UPDATE AVAILABLE TO DOWNLOAD.";
			UpdateVO.Play();
		}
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
