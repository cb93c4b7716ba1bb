// Stand-in for Unity's WWW (engine API): no request leaves the machine. The game server's URLs are answered
// at once by GameServerStandIn; any other URL fails with "no network". isDone is true right after construction.
using System;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		public string url { get; private set; }
		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public override bool keepWaiting { get { return !isDone; } }

		public WWW(string url)
		{
			this.url = url;
			string reply, failure;
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && GameServerStandIn.Handles(uri))
			{
				GameServerStandIn.Answer(uri, out reply, out failure);
			}
			else
			{
				reply = "";
				failure = "no network";
			}
			text = failure == null ? reply : "";
			error = failure;
			isDone = true;
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}

		public void Dispose()
		{
		}
	}
}
