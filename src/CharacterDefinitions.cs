/*
 * Holds character data as a ScriptableObject asset: lookup tables keyed by
 * CommonDefs.CharacterName for prefabs, portrait sprites and speech-box sprites, plus tuning
 * values for enemies and cars. Each lookup walks its array in order and returns from the first
 * entry whose Character matches. When nothing matches, it logs the name and returns null, so
 * callers must handle a null result.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu]
public class CharacterDefinitions : ScriptableObject
{
	public CommonDefs.CharacterName		ChracterTypes;

	public CharacterDefinition[]		Characters;
	public CharacterImage[]				CharacterImages;
	public CharacterImage[]				SpeechBoxImages;

	public Transform					GeneralEnemyPrefab;

	public float						CarScale = 0.9f;
	public float						CarSpeed = 5.0f;
	public float						CarMass = 5.0f;
	
	public float						ActivateDistance = 6.0f;
	public float						StealthActivateDistance = 8.0f;
	public float						DestroyDistance = 30.0f;
	public float						ViewAngleRange = 50.0f;
	public float						AlertTimeEasy = 3.5f;
	public float						AlertTimeMedium = 2.75f;
	public float						AlertTimeHard = 2.0f;
	public float						AlertTime = 1.0f;
	public float						RaycastHeight = 0.25f;
	public float						ReachedPointDistCheck = 1.0f;
	public float						StealthEnemyWalkSpeed = 0.5f;
	public float						LookAtSmoothSpeed = 2.0f;
	
	public float						ViewerDamageAmount = 10.0f;

	public string						SpineBoneName = "Bip002/Bip002 Pelvis/Bip002 Spine/Bip002 Spine1";
	public string						GunBoneName = "Bip002/Bip002 Pelvis/Bip002 Spine/Bip002 Spine1/Bip002 Spine2/Bip002 Neck/Bip002 R Clavicle/Bip002 R UpperArm/Bip002 R Forearm/Bip002 R Hand/Handle/Bazookoid_Gun";

	[System.Serializable]
	public struct CharacterDefinition
	{
		public CommonDefs.CharacterName	Character;
		public Transform				CharacterMesh;
	}
	
	[System.Serializable]
	public struct CharacterImage
	{
		public  CommonDefs.CharacterName Character;
		public	Sprite[]			ImageSources;
	}
	
	
	/// <summary>
	/// Uses a linear scan of Characters, so if a type is listed twice the earlier entry wins.
	/// </summary>
	public Transform GetChracterPrefab(CommonDefs.CharacterName type)
	{
		foreach (CharacterDefinition definition in Characters)
		{
			if (type == definition.Character) return definition.CharacterMesh;
		}
		
		Debug.Log("Couldn't find character mesh for type " + type);
		
		return null;
	}
	
	/// <summary>
	/// variation is used directly as an index into ImageSources, so it must lie within that array.
	/// For Any that means within every entry's array, because any entry can be drawn. An
	/// out-of-range value throws instead of reaching the null return.
	/// </summary>
	public Sprite GetCharacterSprite(CommonDefs.CharacterName name, int variation)
	{
		if (name == CommonDefs.CharacterName.Any)
		{
			// The int overload of Random.Range excludes its upper bound, so index runs from 0 to
			// Length - 1.
			int index = Random.Range(0, CharacterImages.Length);
			return CharacterImages[index].ImageSources[variation];
		}
		else if (name == CommonDefs.CharacterName.None)
		{
			int index = 0;
			// None always takes the first entry in the table, whatever character that entry holds.
			return CharacterImages[index].ImageSources[variation];
		}
		else
		{
			foreach (CharacterImage characterImages in CharacterImages)
			{
				if (name == characterImages.Character) return characterImages.ImageSources[variation];
			}
		}
		
		Debug.Log("Couldn't find character image " + name + variation);
		
		return null;
	}
	
	/// <summary>
	/// Only the first sprite of the matching entry is returned, and that entry must hold at least
	/// one sprite.
	/// </summary>
	public Sprite GetSpeechBoxSprite(CommonDefs.CharacterName name)
	{
		foreach (CharacterImage speechImages in SpeechBoxImages)
		{
			if(name == speechImages.Character ) return speechImages.ImageSources[0];
		}
		
		Debug.Log("Couldn't find speechbox character image " + name);

		return null;
	}
	
	
}
