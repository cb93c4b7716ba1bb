/*
 * Stores dialog definitions in five arrays, one per cutscene kind, and picks among them at random.
 * A caller first gets an index, either by tag or by subgame type and category, then passes that
 * index with the same cutscene kind to GetDialogDefinition to fetch the struct. A miss returns -1,
 * which the fetch does not accept. Character portraits come from this component's own table, using
 * the same rules as the character asset.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogDefinitions : MonoBehaviour
{
	public CharacterImages[]		Characters;
	public DialogDef[]				MissionStartDialogs;
	public DialogDef[]				MissionResultDialogs;

	public DialogDef[]				SubgameStartDialogs;
	public DialogDef[]				SubgameResultDialogs;
	public DialogDef[]				IncidentalDialogs;

	[System.Serializable]
	public struct CharacterImages
	{
		public  CommonDefs.CharacterName Character;
		public  Sprite[]		   ImageSources;
	}
	
	[System.Serializable]
	public struct DialogDef
	{
		public string					Tag;
		public float					Repeatability;
		public string					LocationTag;
		public DialogText[]				TextSequence;

		public CommonDefs.SubGameType		SubGameType;
		public CommonDefs.SubGameCategory	SubGameCategory;
	}
	
	[System.Serializable]
	public struct DialogText
	{
		public string					Text;
		public CommonDefs.CharacterName	Character;
		public int						CharacterVariation;
	}

	/// <summary>
	/// Every CutsceneType without its own case reads IncidentalDialogs, including None, Subgame,
	/// TaldaRiaSummary and Incidental. index is not range-checked, so passing -1 from a failed
	/// lookup throws.
	/// </summary>
	public DialogDef GetDialogDefinition(int index, CommonDefs.CutsceneType type)
	{
		DialogDefinitions.DialogDef dialog;
		switch(type)
		{
		case CommonDefs.CutsceneType.MissionStart:
			dialog = MissionStartDialogs[index];
			break;
		case CommonDefs.CutsceneType.MissionResult:
			dialog = MissionResultDialogs[index];
			break;
		case CommonDefs.CutsceneType.SubgameStart:
			dialog = SubgameStartDialogs[index];
			break;
		case CommonDefs.CutsceneType.SubgameResult:
			dialog = SubgameResultDialogs[index];
			break;
		default:
			dialog = IncidentalDialogs[index];
			break;
		}

		return dialog;
	}
	
	/// <summary>
	/// Maps the cutscene kind to an array exactly as GetDialogDefinition does. An index returned
	/// here is therefore valid for that method when called with the same type.
	/// </summary>
	public int GetRandomDialogIndex(string tag, CommonDefs.CutsceneType type)
	{
		int foundIndex = -1;

		switch(type)
		{
		case CommonDefs.CutsceneType.MissionStart:
			foundIndex = FindRandomDialogIndex(tag, MissionStartDialogs);
			break;
		case CommonDefs.CutsceneType.MissionResult:
			foundIndex = FindRandomDialogIndex(tag, MissionResultDialogs);
			break;
		case CommonDefs.CutsceneType.SubgameStart:
			foundIndex = FindRandomDialogIndex(tag, SubgameStartDialogs);
			break;
		case CommonDefs.CutsceneType.SubgameResult:
			foundIndex = FindRandomDialogIndex(tag, SubgameResultDialogs);
			break;
		default:
			foundIndex = FindRandomDialogIndex(tag, IncidentalDialogs);
			break;
		}

		if (foundIndex == -1) Debug.Log("Couldn't find dialog for " + tag);
		
		return foundIndex;
	}

	/// <summary>
	/// Start and result dialogs share one filtering routine; only the array searched differs.
	/// </summary>
	public int GetRandomStartGameDialogIndex(CommonDefs.SubGameType type, CommonDefs.SubGameCategory category)
	{
		Debug.Log("GetRandomStartGameDialogIndex " + type + " - " + category);
		return GetRandomDialogIndex(type, category, SubgameStartDialogs);
	}

	public int GetRandomGameResultsDialogIndex(CommonDefs.SubGameType type, CommonDefs.SubGameCategory category)
	{
		Debug.Log("GetRandomGameResultsDialogIndex " + type + " - " + category);
		return GetRandomDialogIndex(type, category, SubgameResultDialogs);
	}

	/// <summary>
	/// A dialog qualifies when its SubGameType equals type and, in addition, either side's category
	/// is Any or the two categories are equal. Example: for Exploring and ExploreShip, the pairs
	/// (Exploring, Any) and (Exploring, ExploreShip) qualify. (Exploring, ExplorePlanet) and
	/// (Hazard, ExploreShip) do not.
	/// </summary>
	public int GetRandomDialogIndex(CommonDefs.SubGameType type, CommonDefs.SubGameCategory category, DialogDef[] dialogs)
	{
		int foundIndex = -1;
		
		List<int> validDialogs = new List<int>();
		int index = 0;
		foreach (DialogDef def in dialogs)
		{
			if (def.SubGameType == type)
			{
				if (category == CommonDefs.SubGameCategory.Any)
				{
					validDialogs.Add(index);
				}
				else if ( def.SubGameCategory == CommonDefs.SubGameCategory.Any )
				{
					validDialogs.Add(index);
				}
				else if ( category == def.SubGameCategory )
				{
					validDialogs.Add(index);
				}
			}
			index++;
		}

		if ( validDialogs.Count > 0 )
		{
			// Random.Range with int bounds excludes the maximum, so each qualifying index is
			// equally likely and none outside the list can be drawn.
			foundIndex = validDialogs[Random.Range(0, validDialogs.Count)];
		}
		
		
		// -1 is returned when nothing qualifies, including when the array is empty.
		if (foundIndex == -1) Debug.Log("Couldn't find dialog for " + type);
		
		Debug.Log("foundIndex = " + foundIndex);

		return foundIndex;
	}
	
	/// <summary>
	/// Tags are compared with exact, case-sensitive string equality. Several dialogs may share one
	/// tag; one of them is then chosen uniformly.
	/// </summary>
	private int FindRandomDialogIndex(string tag, DialogDef[] defs)
	{ 
		int foundIndex = -1;
		
		List<int> validDialogs = new List<int>();
		int index = 0;
		foreach ( DialogDef def in defs)
		{
			if ( def.Tag == tag )
			{
				validDialogs.Add(index);
			}
			index++;
		}
		
		if ( validDialogs.Count > 0 )
		{
			foundIndex = validDialogs[Random.Range(0, validDialogs.Count)];
		}
		
		return foundIndex;
	}
	
	
	
	/// <summary>
	/// Follows the same Any, None and first-match rules as CharacterDefinitions.GetCharacterSprite,
	/// but reads this component's Characters table.
	/// </summary>
	public Sprite GetCharacterSprite(CommonDefs.CharacterName name, int variation)
	{
		if (name == CommonDefs.CharacterName.Any )
		{
			int index = Random.Range(0, Characters.Length);
			return Characters[index].ImageSources[variation];
		}
		else if ( name == CommonDefs.CharacterName.None ) 
		{
			int index = 0;
			return Characters[index].ImageSources[variation];
		}
		else
		{
			foreach (CharacterImages characterImage in Characters )
			{
				if ( name == characterImage.Character) return characterImage.ImageSources[variation];
			}
		}
		
		Debug.Log("Couldn't find character image " + name + variation);
		
		return null;
	}
	
	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {


	}
}
