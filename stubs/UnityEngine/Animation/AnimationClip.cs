// Stand-in for Unity's AnimationClip (engine asset): a name and a length in seconds, no curves.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }

		public AnimationClip(string name = "", float length = 0f)
		{
			this.name = name;
			this.length = length;
		}
	}
}
