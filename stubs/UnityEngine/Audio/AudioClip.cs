// Stand-in for Unity's AudioClip (engine asset): a name and a length in seconds, no samples.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }

		public AudioClip(string name = "", float length = 0f)
		{
			this.name = name;
			this.length = length;
		}
	}
}
