/*
 * Reports the player's identity and progress to a remote PHP endpoint as a GET query string, then
 * applies the server's comma-separated key=value reply to local game state. LogOn gathers values
 * from several singletons (SocialHandler, Leaderboards, ScoreManager, EpisodeManager, GameMaster)
 * and sends the request. The WaitForLogOn coroutine waits for the reply and passes each piece to
 * ReadParam. ReadParam may set the player ID, store a message, or change score, energy and episode
 * unlocks; it then saves and raises PendingMessage or PendingChange for other code to act on.
 * Start fills UniqueID and DeviceID, so a LogOn made before Start sends them empty.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class DatabaseInterface : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the most recently awakened DatabaseInterface is the one other scripts
	/// reach.
	/// </summary>
	public static DatabaseInterface instance { get; private set; }

	/// <summary>
	/// Stays 0 until a reply carries a playerID= entry. Each later LogOn sends the value back to
	/// the server.
	/// </summary>
	public int PlayerID = 0;

	public string DeviceID ="";
	public string UniqueID="";

	/// <summary>
	/// ReadParam only sets these flags to true; code that handles the message or change has to
	/// reset them.
	/// </summary>
	public bool PendingMessage=false;
	public bool PendingChange=false;
	public string DBMessage = "";

	void Awake()
	{
		instance = this;
	}

	public void LogOn()
	{
		int platform = SocialHandler.instance.GetPlatformNumber();


		EpisodeManager em = EpisodeManager.instance;

		string paramString = "&playerID=" + PlayerID.ToString();

		paramString += "&deviceID=" + DeviceID;
		paramString += "&uniqueID=" + UniqueID;
		paramString += "&GCID=" +Leaderboards.instance.GCID;
		paramString += "&userName=" + WWW.EscapeURL(Leaderboards.instance.LocalUserName);
		paramString += "&typeName=" + WWW.EscapeURL(SocialHandler.instance.UserName);
		paramString += "&platform=" + platform.ToString();

		paramString += "&vers="+GameMaster.instance.VersionNum;

		// Facebook ID, name and email are added only while a Facebook session is active.
		if(Facebook.Unity.FB.IsLoggedIn)
		{
			paramString+="&fbID="+SocialHandler.instance.FBUserID;
			paramString+="&fbName="+WWW.EscapeURL(SocialHandler.instance.FBName);
			paramString+="&email="+WWW.EscapeURL(SocialHandler.instance.FBUserEmail);
		}

		paramString += "&score=" + ScoreManager.instance.TotalScore.ToString();
		paramString += "&energy=" + ScoreManager.instance.TotalEnergy.ToString();

        paramString += "&eps=" + em.EpisodesUnlocked.ToString();
        // Only the first entry of EpisodeGamesUnlocked is reported, next to the overall episode
        // count.
        paramString += "&ep1=" + em.EpisodeGamesUnlocked[0].ToString();

		paramString += "&numGames=" + ScoreManager.instance.NumGames.ToString();
		paramString += "&numPlays="+ ScoreManager.instance.NumPlays.ToString();

		
		string logString = "https://www.zalravel.co.uk/php/TaldaRia.php?command=LogOn" + paramString;

		Debug.Log("URL sent " + logString);

		WWW www = new WWW(logString);

		// The request runs asynchronously, and LogOn returns before any reply arrives. Results are
		// applied later, inside the coroutine.
		StartCoroutine(WaitForLogOn(www));
	}

	private IEnumerator WaitForLogOn(WWW www) 
	{

		yield return www;
		
		// check for errors
		if (www.error == null) 
		{
			// A reply such as "playerID=42,message=Hi" splits into two entries, and each one is
			// handled on its own.
			string[] logParams = www.text.Split(',');

			foreach(string logParam in logParams)
			{
				ReadParam(logParam);
			}
		} else {
			Debug.Log("WWW Error: " + www.error);    
		}    
	}

	private void ReadParam(string logParam)
	{
        EpisodeManager em = EpisodeManager.instance;

		// Each branch matches one key prefix, then keeps only the text between the first and
		// second '='. If int.Parse meets non-numeric text it throws, and the exception ends the
		// coroutine, so the entries after it are not applied.
		if(logParam.StartsWith("playerID="))
		{
			string[] idSplit = logParam.Split('=');

			if(idSplit.Length>1) PlayerID= int.Parse(idSplit[1]);	
			Debug.Log("Player ID = " + PlayerID);
		}
		else if(logParam.StartsWith("message="))
		{
			string[] messSplit = logParam.Split('=');

			if(messSplit.Length>1)
			{
				// Everything after a second '=' is dropped; for example, "message=a=b" stores "a".
				DBMessage= messSplit[1];	
				PendingMessage=true;
				Debug.Log("DB: Message "+DBMessage);
			}
		}
		else if(logParam.StartsWith("predac="))
		{
			string[] addSplit = logParam.Split('=');
			if(addSplit.Length>1)
			{
				int val = int.Parse(addSplit[1]);	
				ScoreManager.instance.AddPoints(val);
				ScoreManager.instance.SaveGameData();
				PendingChange = true;
				Debug.Log("DB: Adding Score "+val);
			}
		}
		else if(logParam.StartsWith("gromp="))
		{
			string[] setSplit = logParam.Split('=');
			if(setSplit.Length>1)
			{
				int val = int.Parse(setSplit[1]);	
				// Sets the score to an absolute value by adding the difference. For example, with
				// TotalScore 500 and val 800 the call is AddPoints(300); with val 200 it is
				// AddPoints(-300).
				ScoreManager.instance.AddPoints(val - (int)ScoreManager.instance.TotalScore);
				ScoreManager.instance.SaveGameData();
				PendingChange = true;
				Debug.Log("DB: Setting score "+val);
			}
		}
		else if(logParam.StartsWith("wrent1="))
		{
			string[] unlockSplit = logParam.Split('=');
			if(unlockSplit.Length>1)
			{
				int val = int.Parse(unlockSplit[1]);	
		    	// The override can only go up. With a stored override of 7, a value of 5 is
		    	// ignored and nothing is saved.
		    	if(val > em.EpisodeGamesUnlockedOverride[0])
		    	{
					em.EpisodeGamesUnlockedOverride[0] = val;
					ScoreManager.instance.SaveGameData();
					PendingChange = true;
					Debug.Log("DB: Unlocking levels "+val);
		    	}
			}
		}

		else if(logParam.StartsWith("wrent2="))
		{
			string[] unlockSplit = logParam.Split('=');
			if(unlockSplit.Length>1)
			{
				int val = int.Parse(unlockSplit[1]);	
		    	if(val > em.EpisodeGamesUnlockedOverride[1])
		    	{
					em.EpisodeGamesUnlockedOverride[1] = val;
					ScoreManager.instance.SaveGameData();
					PendingChange = true;
					Debug.Log("DB: Unlocking levels "+val);
		    	}
			}
		}
		else if(logParam.StartsWith("bartle="))
		{
			string[] addSplit = logParam.Split('=');
			if(addSplit.Length>1)
			{
				int val = int.Parse(addSplit[1]);	
				ScoreManager.instance.AddEnergy(val);
				ScoreManager.instance.SaveGameData();
				PendingChange = true;
				Debug.Log("DB: Add Energy - "+val);
			}
		}
		else if(logParam.StartsWith("finog="))
		{
			string[] setSplit = logParam.Split('=');
			if(setSplit.Length>1)
			{
				int val = int.Parse(setSplit[1]);	
				// Sets energy to an absolute value by adding the difference, in the same way as
				// the score above.
				ScoreManager.instance.AddEnergy(val - ScoreManager.instance.TotalEnergy);
				ScoreManager.instance.SaveGameData();
				PendingChange = true;
				Debug.Log("DB: Setting energy "+val);
			}
		}
	}

	// Use this for initialization
	void Start () 
	{
		// A GUID is created on the first run only and kept in PlayerPrefs, so UniqueID stays the
		// same across sessions on this install.
		UniqueID = PlayerPrefs.GetString("UniqueID",string.Empty);

		if(UniqueID == string.Empty)
		{
			UniqueID = System.Guid.NewGuid().ToString();
			PlayerPrefs.SetString("UniqueID",UniqueID);
			PlayerPrefs.Save();
		}

		InitPlayerInfo();
	}
	
	private void InitPlayerInfo()
	{
		// Read again on every Start instead of being stored.
		DeviceID= SystemInfo.deviceUniqueIdentifier;
	}
}
