/*
 * Holds the player's social identity and opens outside social, store and email links. Awake
 * publishes the singleton and restores UserName from PlayerPrefs, and SetUserName writes it back.
 * Initialise starts the Facebook SDK. Once the SDK is ready, InitCallback runs AuthCallback, which
 * records the user ID and asynchronously fetches the email, name and profile picture.
 * DatabaseInterface reads these fields when it builds its LogOn request. FacebookLogin toggles
 * between logging in and logging out. SendReportEmail builds a support email that carries the
 * platform, version and player identifiers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using System;
using System.Text;

using Facebook;
using Facebook.Unity;

public class SocialHandler : MonoBehaviour 
{
	public static SocialHandler instance { get; private set; }

    void Awake()
	{
		instance = this;

		const string userNameKey = "UserName";

		if(PlayerPrefs.HasKey(userNameKey))
		{
			UserName =  PlayerPrefs.GetString(userNameKey);
		}
	}


	public string UserName ="";
	private bool TwitterShareCheck = false;

	private const string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";

	/// <summary>
	/// Stays "0" until AuthCallback finds an active session.
	/// </summary>
	public string FBUserID= "0";
	public string FBUserEmail=string.Empty;
	public string FBName= string.Empty;

	/// <summary>
	/// Stays null until ProfilePicCallback receives a texture. AsignProfilePic returns false until
	/// then, and the caller's image is left unchanged.
	/// </summary>
	private Sprite ProfilePic;

	public void SetUserName(string name)
	{
		UserName = name;

		const string userNameKey = "UserName";

		PlayerPrefs.SetString(userNameKey,UserName);
		PlayerPrefs.Save();
	}

	public void TwitterShare(string message)
	{
	}
	
	void Update()
	{

	}
	
	public void FacebookShare(string message)
	{
	}

	
	/// <summary>
	/// Acts as a toggle: an active session is logged out; otherwise login is requested with these
	/// read permissions and AuthCallback handles the outcome.
	/// </summary>
	public void FacebookLogin()
	{
		if(Facebook.Unity.FB.IsLoggedIn)
		{
			Facebook.Unity.FB.LogOut ();
		}
		else
		{
			List<string> permissions = new List<string>();
			permissions.Add("public_profile");
			permissions.Add("email");
			permissions.Add("user_friends");
			
			Facebook.Unity.FB.LogInWithReadPermissions(permissions,AuthCallback);
		}
	}

	public bool IsFBLoggedIn()
	{
		return Facebook.Unity.FB.IsLoggedIn;
	}

	public bool AsignProfilePic(Image image)
	{
		if(ProfilePic != null)
		{
			image.sprite = ProfilePic;
			return true;
		}
		return false;
	}

	void GetProfilePic()
	{
		if( Facebook.Unity.FB.IsLoggedIn)
		{
			Facebook.Unity.FB.API("/me/picture?type=square&height=256&width=256", HttpMethod.GET, ProfilePicCallback);
		}
	}

	void ProfilePicCallback(IGraphResult result) 
	{
		if(result.Texture != null)
		{
			// The sprite covers a 256 by 256 rect from the texture's corner, the same size as the
			// request, with its pivot at the bottom-left.
			ProfilePic = Sprite.Create( result.Texture, new Rect(0,0,256,256), Vector2.zero);
		}

	}

	/// <summary>
	/// The result argument is never read; the code checks FB.IsLoggedIn instead. This lets
	/// InitCallback pass null to pick up a session that already exists.
	/// </summary>
	void AuthCallback(ILoginResult result) 
	{
		if (Facebook.Unity.FB.IsLoggedIn) 
		{
			// AccessToken class will have session details
			var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;


			FBUserID = aToken.UserId;


			// The email and name requests run independently and may finish in either order. Each
			// one fills its field only when its reply arrives without an error.
			Facebook.Unity.FB.API("/me?fields=email", HttpMethod.GET, delegate(IGraphResult graphResult) 
			{
				if (!string.IsNullOrEmpty (graphResult.Error)) {
					Debug.Log ("could not get email address");
					return;
				}
 
				FBUserEmail = graphResult.ResultDictionary ["email"] as string;

				Debug.Log ("FB Email " + FBUserEmail);
			});

			Facebook.Unity.FB.API("/me?fields=name", HttpMethod.GET, delegate(IGraphResult graphResult) 
			                {
				if (!string.IsNullOrEmpty (graphResult.Error)) {
					Debug.Log ("could not get email address");
					return;
				}

				FBName = graphResult.ResultDictionary["name"] as string;
				Debug.Log ("FB name " + FBName);
			});

			GetProfilePic();

		}
		else
		{
			Debug.Log("User cancelled login");
		}
	}

	void FBInit()
	{
		if (!Facebook.Unity.FB.IsInitialized) 
		{
			Debug.Log("FB init called");
			// Initialize the Facebook SDK
			Facebook.Unity.FB.Init(InitCallback, OnHideUnity);
		} 
		else 
		{
			// Already initialized, signal an app activation App Event
			Facebook.Unity.FB.ActivateApp();
		}
	}
	
	void InitCallback ()
	{
		if (Facebook.Unity.FB.IsInitialized) 
		{
			// Signal an app activation App Event
			Facebook.Unity.FB.ActivateApp();
			AuthCallback(null);
		} else {
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}
	/// <summary>
	/// The game stays paused at timeScale 0 while hidden. Resuming always sets 1, not whatever
	/// scale was in use before.
	/// </summary>
	void OnHideUnity (bool isGameShown)
	{
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public void Initialise()
	{
		FBInit();
	}

	public void GotoGDFacebook()
	{
		Debug.Log("Open Facebook page");
		// The time is read before and after trying the app link. The web page opens when at most
		// one second of level time is measured between the two reads.
		float originalTime = Time.timeSinceLevelLoad;

		Application.OpenURL("fb://profile/278864205548844");

		if(Time.timeSinceLevelLoad - originalTime <=1.0f)
		{
			Application.OpenURL("http://m.facebook.com/ZalraVel");
		}
	}

	public void GotoGDTwitter()
	{
		Debug.Log("Open Twitter page");
		float originalTime = Time.timeSinceLevelLoad;
		
		Application.OpenURL("twitter://user?screen_name=zalravel");

		if(Time.timeSinceLevelLoad - originalTime <=1.0f)
		{
			Application.OpenURL("http://m.twitter.com/ZalraVel");
		}
	}

	public void RateTheGame()
	{
        Application.OpenURL("market://details?id=uk.co.fenromex.rdxi");
	}

	public void SendReportEmail()
	{
		Debug.Log("Send Report Email");

		string email = "Hi,\n\nI'm having a problem with TaldaRia XI : The Game.\n\nFormat:";

		email+=GetPlatformNumber() + "\n";

		email+= "Version:"+GameMaster.instance.VersionNum+"\n";
		email+= "UID:"+ DatabaseInterface.instance.UniqueID+","+DatabaseInterface.instance.DeviceID+"\n";
		email+= "PlayerID:"+ DatabaseInterface.instance.PlayerID+"\n\n";

		email +="Please enter more information about the problem below:\n\n";
		string address = @"support@zalravel.co.uk";

		string title =MyEscapeURL( "TaldaRia XI - Issue Report");

		string body = MyEscapeURL(email);

		Application.OpenURL("mailto:" + address + "?subject=" + title + "&body=" + body);
	}

	/// <summary>
	/// Always returns 1. The same number appears in the LogOn query and the report email.
	/// </summary>
	public int GetPlatformNumber()
	{
        return 1;
	}

	private string MyEscapeURL (string url) 
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}

	private string Get2LetterLangCodeFromSystemLanguage()
	{

		SystemLanguage inLang =Application.systemLanguage;

		// Languages not listed below keep this default; for example, Japanese gives "EN".
		string outLang = "EN";

		switch(inLang)
		{
		case SystemLanguage.English: outLang = "EN"; break;
		case SystemLanguage.French: outLang = "FR"; break;
		case SystemLanguage.Italian: outLang = "IT"; break;
		case SystemLanguage.German: outLang = "DE"; break;
		case SystemLanguage.Spanish: outLang = "ES"; break;
		case SystemLanguage.Russian: outLang = "RU"; break;
		case SystemLanguage.Portuguese: outLang = "PT"; break;
		}

		Debug.Log("Local Language: "+ outLang);

		return outLang;
	}
}
