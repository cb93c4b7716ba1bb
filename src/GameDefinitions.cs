using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class GameDefinitions : ScriptableObject
{
	[System.Serializable]
	public class GameScript
	{
		public string Dialogue;
		public CommonDefs.CharacterName Character;
	}

	[System.Serializable]
	public class EpisodeGameDefinition
	{
		public CommonDefs.EpisodeSubGame SubGameType;
		public CommonDefs.EpisodeGameContent SubGameContent;
		public string GameTitle;
		public string SceneName;
		public int NumStages;
		public bool StagesAreDifferentScenes = true;
		// The intro scripts for the games, one per stage
		public List<GameScript> GameScripts = new List<GameScript>();
	}

	[System.Serializable]
	public struct GameDefinition
	{
		public CommonDefs.SubGameType SubGameType;
		public CommonDefs.SubGameCategory SubGameCategory;
		public string SceneName;
	}

	public Transform GameIntroTextPrefab;
	public Color DamageColour;
	public int[] EpisodeGameStartIndex;
	public float DamageFadeTime = 0.5f;
	public float CrosshairSpeed = 1f;
	public float CrosshairWidth = 1f;
	public float CrosshairWidthReduction = 0.02f;
	public float CrosshairMinWidth = 0.5f;
	public float PushableDrag = 4f;
	public float PushableMass = 0.5f;
	public int NumCollectableItems = 12;
	public EpisodeGameDefinition[] EpisodeGames;
	public GameDefinition[] Games;

	/// <summary>
	/// Returns null when no title matches, so callers must check.
	/// </summary>
	public EpisodeGameDefinition FindGameFromTitle(string title)
	{
		foreach(var game in EpisodeGames)
		{
			if (game.GameTitle == title)
			{
				return game;
			}
		}
		Debug.Log("Couldn't find game from title "+title);
		return null;
	}

	public EpisodeGameDefinition GetSubgame(CommonDefs.EpisodeSubGame type, CommonDefs.EpisodeGameContent content)
	{
		foreach (EpisodeGameDefinition gd in EpisodeGames)
		{
			if (gd.SubGameType == type && gd.SubGameContent == content)
			{
				return gd;
			}
		}

		Debug.Log("Couldn't find sub game for "+type+" "+content);
		// Returns the first entry when nothing matches, so EpisodeGames must not be empty.
		return EpisodeGames[0];
	}

	// Pick a random subgame
	// Type is the type of game
	// Category is the generic category of the game
	public GameDefinition GetSubgame(CommonDefs.SubGameType type, CommonDefs.SubGameCategory category)
	{
		int index = -1;
		List<int> validindices = new List<int>();
		int i=0;
		foreach(var game in Games)
		{
			if (game.SubGameType == type)
			{
				// If its the category 'Any' list them all as valid
				if (game.SubGameCategory==CommonDefs.SubGameCategory.Any)
				{
					validindices.Add(i);
				}
				else
				{
					// If the category is any, list them all as valid
					if (category == CommonDefs.SubGameCategory.Any)
					{
						validindices.Add(i);
					} 
					else if (game.SubGameCategory == category) // if not any, verify the categories push the subgame into the list as valid
					{
						validindices.Add(i);
					}
				}
			}
			i++;
		}
		// Pick one at random from the list
		if (validindices.Count > 0)
		{
			index = validindices[Random.Range(0,validindices.Count)];
		}

		// With no match, index stays -1 and this indexing throws.
		return Games[index];
	}

}
