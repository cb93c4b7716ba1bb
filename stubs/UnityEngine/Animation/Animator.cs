// Stand-in for Unity's Animator and Avatar (engine API): plain parameter state, nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Avatar : Object
	{
	}

	public class Animator : Behaviour
	{
		public Avatar avatar { get; set; }

		Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool value;
			return bools.TryGetValue(name, out value) && value;
		}
	}
}
