/*
 * Signs the local player in to the platform social API and reports scores to the board named by
 * LeaderboardID. Awake publishes the component as instance and loads the cached name and ID from
 * PlayerPrefs, so they are readable before sign-in finishes. It then starts authentication. On
 * success, ProcessAuthentication overwrites each cached value only with a non-empty one and
 * requests the achievement list, whose size is only logged.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class Leaderboards : MonoBehaviour {
	public string LocalUserName = string.Empty;
	public string GCID = string.Empty;
	// The platform board that SubmitScore reports the total score to; the scene sets it.
	public string LeaderboardID = string.Empty;
	public static Leaderboards instance { get; private set; }

	public void ShowLeaderboards() {
		Social.ShowLeaderboardUI();
	}

	public void SubmitScore(int score) {
		// Widened to long because ReportScore takes a long value.
		long submit = score;
		Social.ReportScore(submit, LeaderboardID, HandleScore);
	}

	void HandleScore(bool success) {
		Debug.Log ("Handled Score " + success);
	}

	public void CompletedAchievement(string name) {
	}

	void HandleAchievement(bool success) {
		Debug.Log ("Handled Achievement " + success);
	}
	// Use this for initialization
	void Awake () {
        instance = this;
        LocalUserName = PlayerPrefs.GetString("LocalUserName", string.Empty);
        GCID = PlayerPrefs.GetString("GCID", string.Empty);
        // Game Center then shows its own banner whenever an achievement completes.
        GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
		Social.localUser.Authenticate(ProcessAuthentication);
	}

	void ProcessAuthentication(bool success) {
		if(success) {
			Debug.Log ("Authenticated, checking achievements");
			
			// Request loaded achievements, and register a callback for processing them
			Social.LoadAchievements( ProcessLoadedAchievements );
            string newName = Social.localUser.userName;
            if(newName != null && newName != string.Empty) {
                LocalUserName = newName;
                PlayerPrefs.SetString("LocalUserName", LocalUserName);
            }
            string newID = Social.localUser.id;
            if(newID != null && newID != string.Empty) {
                GCID = newID;
                PlayerPrefs.SetString("GCID", GCID);
            }
            // Flushes PlayerPrefs to disk even when neither value changed; a failed sign-in writes
            // nothing.
            PlayerPrefs.Save();
            Debug.Log("GCUsername " + LocalUserName + " GCUserID " + GCID);
		}
		else {
			Debug.Log ("Failed to authenticate");
		}
	}

	void ProcessLoadedAchievements (IAchievement[] achievements) {
		if (achievements.Length == 0) {
			Debug.Log ("Error: no achievements found");
		}
		else {
			Debug.Log ("Got " + achievements.Length + " achievements");
		}
	}
}
