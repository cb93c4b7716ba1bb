// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms, GameCenter): a plain local
// platform. Authentication succeeds as the local user the host sets with Social.SetLocalUser; no UI is drawn.
// Scores reported by the authenticated user are kept per board.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
	}

	public class LocalUser : ILocalUser
	{
		internal string name = "", userId = "";

		public bool authenticated { get; internal set; }
		public string userName { get { return authenticated ? name : ""; } }
		public string id { get { return authenticated ? userId : ""; } }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			if (callback != null)
			{
				callback(true);
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public static class GameCenterPlatform
	{
		// Stand-in only: what the game last asked for.
		public static bool ShowsAchievementBanner { get; private set; }

		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
			ShowsAchievementBanner = value;
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static LocalUser user = new LocalUser();

		// Stand-in only: how many times the leaderboard UI was asked for.
		public static int LeaderboardUIShown { get; private set; }

		// Stand-in only: the last score reported on each board (board id to score).
		public static readonly Dictionary<string, long> ReportedScores = new Dictionary<string, long>();

		public static ILocalUser localUser { get { return user; } }

		// Stand-in only: the name and id the local user has once authenticated.
		public static void SetLocalUser(string userName, string id)
		{
			user.name = userName ?? "";
			user.userId = id ?? "";
		}

		// Stand-in only: signed out, no name or id, nothing shown.
		public static void Reset()
		{
			user = new LocalUser();
			LeaderboardUIShown = 0;
			ReportedScores.Clear();
		}

		// Only the authenticated local user's scores are kept; otherwise the report fails.
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (user.authenticated)
			{
				ReportedScores[board] = score;
			}
			if (callback != null)
			{
				callback(user.authenticated);
			}
		}

		// The local platform has no achievements defined, so none are ever reported.
		public static void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback(new IAchievement[0]);
		}

		public static void ShowLeaderboardUI()
		{
			LeaderboardUIShown++;
		}
	}
}
