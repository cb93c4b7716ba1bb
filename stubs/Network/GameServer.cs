// Stand-in for the game's own server (the LogOn command DatabaseInterface sends): in-process, plain.
// It gives each new device the next player id and answers in the comma-separated key=value form.
using System;
using System.Collections.Generic;
using System.Net;

public static class GameServerStandIn
{
	// Stand-in only: the host name the stand-in answers for.
	public static string Host = "www.zalravel.co.uk";
	// Stand-in only, set by tests: a reply text to send instead of the server's own (null: none).
	public static string Reply;
	// Stand-in only, set by tests: an error to fail every request with (null: none).
	public static string Error;
	// Stand-in only: the parameters of the last request received.
	public static Dictionary<string, string> LastQuery { get; private set; }

	static readonly Dictionary<string, int> playerByDevice = new Dictionary<string, int>();
	static int lastPlayerID;

	// Stand-in only: forgets all players and test settings.
	public static void Reset()
	{
		Host = "www.zalravel.co.uk";
		Reply = null;
		Error = null;
		LastQuery = null;
		playerByDevice.Clear();
		lastPlayerID = 0;
	}

	internal static bool Handles(Uri uri)
	{
		return string.Equals(uri.Host, Host, StringComparison.OrdinalIgnoreCase);
	}

	internal static void Answer(Uri uri, out string reply, out string error)
	{
		Dictionary<string, string> query = new Dictionary<string, string>();
		foreach (string pair in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = eq < 0 ? pair : pair.Substring(0, eq);
			query[WebUtility.UrlDecode(key)] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		LastQuery = query;
		reply = "";
		error = Error;
		if (error != null)
		{
			return;
		}
		if (Reply != null)
		{
			reply = Reply;
			return;
		}

		string command;
		query.TryGetValue("command", out command);
		if (command != "LogOn")
		{
			error = "400 Bad Request";
			return;
		}
		reply = "playerID=" + LogOn(query);
	}

	static int LogOn(Dictionary<string, string> query)
	{
		string value;
		int playerID = 0;
		if (query.TryGetValue("playerID", out value))
		{
			int.TryParse(value, out playerID);
		}
		if (playerID > 0 && playerID <= lastPlayerID)
		{
			return playerID;
		}
		string device;
		query.TryGetValue("deviceID", out device);
		if (!playerByDevice.TryGetValue(device ?? "", out playerID))
		{
			playerID = ++lastPlayerID;
			playerByDevice[device ?? ""] = playerID;
		}
		return playerID;
	}
}
