// Stand-in for the Facebook SDK's sign-in service (Facebook.Unity.FB and its results): plain, in-process, no network.
// Logs in the local user the host gives with FB.SetLocalUser and answers Graph requests about that user.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		public AccessToken(string userId, IEnumerable<string> permissions)
		{
			UserId = userId;
			Permissions = permissions;
		}
	}

	class FBResult : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get; set; }
		public Texture2D Texture { get; set; }
	}

	public static class FB
	{
		static string userId, userName, userEmail;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		// Stand-in only: the account a login signs in as (null id: no account, so logins are cancelled).
		public static void SetLocalUser(string id, string name, string email)
		{
			userId = id;
			userName = name;
			userEmail = email;
		}

		// Stand-in only: back to not initialised, logged out, no account.
		public static void Reset()
		{
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
			SetLocalUser(null, null, null);
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		/// <summary>
		/// This stub's body is empty, whereas the Facebook SDK logs an app activation event.
		/// </summary>
		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			FBResult result = new FBResult();
			if (!IsInitialized)
			{
				result.Error = "FB.Init has not been called";
			}
			else if (userId == null)
			{
				result.Cancelled = true;
			}
			else
			{
				// Every requested permission is granted at once, with no login dialog, while the
				// Facebook SDK shows a dialog where the user may decline.
				AccessToken.CurrentAccessToken = new AccessToken(userId, new List<string>(permissions ?? new string[0]));
				result.AccessToken = AccessToken.CurrentAccessToken;
				result.ResultDictionary = new Dictionary<string, object> { { "user_id", userId } };
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		/// <summary>
		/// formData is ignored and only GET /me and /me/picture get answers here, while the
		/// Facebook SDK sends requests to the Graph API.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			FBResult result = new FBResult();
			string path = query;
			Dictionary<string, string> args = new Dictionary<string, string>();
			int q = query.IndexOf('?');
			if (q >= 0)
			{
				path = query.Substring(0, q);
				foreach (string pair in query.Substring(q + 1).Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0)
					{
						args[pair.Substring(0, eq)] = pair.Substring(eq + 1);
					}
				}
			}

			if (!IsLoggedIn)
			{
				result.Error = "An active access token must be used to query information about the current user.";
			}
			else if (method == HttpMethod.GET && path == "/me")
			{
				Dictionary<string, object> dict = new Dictionary<string, object> { { "id", userId } };
				string fields;
				args.TryGetValue("fields", out fields);
				foreach (string field in (fields ?? "").Split(','))
				{
					if (field == "name")
					{
						dict["name"] = userName;
					}
					else if (field == "email")
					{
						dict["email"] = userEmail;
					}
				}
				result.ResultDictionary = dict;
			}
			else if (method == HttpMethod.GET && path == "/me/picture")
			{
				string w, h;
				int width = 50, height = 50;
				if (args.TryGetValue("width", out w))
				{
					int.TryParse(w, out width);
				}
				if (args.TryGetValue("height", out h))
				{
					int.TryParse(h, out height);
				}
				// This gives a blank texture of the asked size, where the Facebook SDK returns the
				// user's profile picture.
				result.Texture = new Texture2D(width, height);
				result.ResultDictionary = new Dictionary<string, object>();
			}
			else
			{
				result.Error = "Unsupported request: " + method + " " + path;
			}

			if (callback != null)
			{
				callback(result);
			}
		}
	}
}
