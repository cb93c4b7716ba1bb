/*
 * Inspector data for missions: each one has a tag, an episode index and an ordered sequence of
 * subgames, each given by type, category and tag.
 */
using UnityEngine;

public class MissionDefinitions : MonoBehaviour {
	
	[System.Serializable]
	public struct SubgameDefinition {
		public CommonDefs.SubGameType		Type;
		public CommonDefs.SubGameCategory   Category;
		public string						SubgameTag;
	}

	[System.Serializable]
	public struct MissionDefinition {
		public string 					    MissionTag;
        public int                          EpisodeIndex;
		public SubgameDefinition[]			SubgameSequence;
	}

    public MissionDefinition[]              MissionDefs;

}
