// Stand-in for Unity's TouchScreenKeyboard (engine API): plain state that the host sets in place of the user.
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		// The keyboard opened last, so the host can type into it and finish it.
		public static TouchScreenKeyboard LastOpened { get; private set; }

		public string text { get; set; }
		public bool done { get; set; }
		public bool wasCanceled { get; set; }

		public static TouchScreenKeyboard Open(string text)
		{
			LastOpened = new TouchScreenKeyboard { text = text };
			return LastOpened;
		}
	}
}
