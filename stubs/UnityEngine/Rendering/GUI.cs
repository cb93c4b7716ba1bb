// Stand-in for Unity's immediate-mode GUI (engine API): plain state; DrawTexture only records its last call.
namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		// Record for tests: the last texture drawn, where, and in which colour.
		public static Texture LastTexture { get; private set; }
		public static Rect LastRect { get; private set; }
		public static Color LastColor { get; private set; }

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			LastTexture = image;
			LastRect = position;
			LastColor = color;
		}
	}
}
