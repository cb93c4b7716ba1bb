/*
 * Inspector table pairing each enemy type with its category.
 */
using UnityEngine;

public class EnemyDefinitions : MonoBehaviour
{
	[System.Serializable]
	public struct SubgameDefinition
	{
		public CommonDefs.EnemyType Type;
		public CommonDefs.EnemyCategory Category;
	}
	public SubgameDefinition[] EnemyDefs;
}
