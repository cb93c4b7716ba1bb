// Stand-in for Unity's CanvasGroup (engine API): plain state, nothing is drawn.
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
