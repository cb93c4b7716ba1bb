// Stand-in for Standard Assets' CrossPlatformInputManager: reads the engine's Input axes.
namespace UnityStandardAssets.CrossPlatformInput
{
	using UnityEngine;

	public static class CrossPlatformInputManager
	{
		public static float GetAxis(string name)
		{
			return Input.GetAxis(name);
		}
	}
}
