/*
 * Holds the shared enums used as keys in the definition assets and lookups, and helpers that turn
 * a member's name back into its enum value. The class itself holds no state; everything here is a
 * nested type or a static method.
 */
using UnityEngine;

public class CommonDefs : MonoBehaviour
{
	/// <summary>
	/// Unity serializes enum fields by their integer value. Inserting or reordering members in any
	/// of these enums therefore changes what already-saved assets refer to.
	/// </summary>
	public enum Location
	{
		None,
		TaldaRia,
		Starbug,
		Exponoids,
		ExponoidsRimmer,
		TwenticaPlanet,
		TwenticaTown,
		SpeakeasyEntrance,
		Speakeasy,
		ShotGuy,
		ScienceRoom,
		SamsaraDark,
		SamsaraLight,
		KarmaDrive,
		PodMessage,
		DustPiles,
		AsclepiusComputers,
		AsclepiusPipes,
		AsclepiusMedical,
	}

	/// <summary>
	/// The sprite lookups treat Any as a random table entry and None as the first table entry,
	/// rather than as real characters.
	/// </summary>
	public enum CharacterName
	{
		None,
		Any,
		Lister,
		Kryten,
		Rimmer,
		Cat,
		Exponoid,
		ExponoidRimmer,
		ShotGuy,
		Harmony,
		ExponoidClub,
		NPCGuy,
		Einstein,
		BarkerMonitor,
		DustPiles,
		Rachel,
		Jim,
		NPCProf1,
		NPCProf2,
		NPCProf3,
		PodComputer,
		Snacky,
		Asclepius,
		Sentry,
	}
	
	public enum CutsceneType
	{
		None,
		MissionStart,
		SubgameStart,
		Subgame,
		SubgameResult,
		MissionResult,
		TaldaRiaSummary,
		Incidental,
	}
	
	public enum EnemyType
	{
		None,
		Any,
		Simulant,
		Gelf,
		Skutter,
		Rimmer,
	}
	public enum EnemyCategory
	{
		None,
		Character,
	}
	
	/// <summary>
	/// In the subgame dialog filter, Any works as a wildcard. It matches every category whether it
	/// is the requested category or the dialog's own.
	/// </summary>
	public enum SubGameCategory
	{
		None,
		Any,
		TravelOut,
		TravelBack,
		ExplorePlanet,
		ExploreShip,
		ShipCombat,
		FixKryten,
	}
	
	/// <summary>
	/// The dialog filter compares SubGameType by exact equality, so Any here only matches dialogs
	/// whose type is also Any.
	/// </summary>
	public enum SubGameType
	{
		None,
		Any,
		Travelling,
		Exploring,
		Hazard,
		Maintainance,
		Specific
	}

	public enum EpisodeSubGame
	{
		None,
		Gunner,
		TimeSurf,
		ExploreShip,
		ExplorePlanet,
		StarbugControls,
		FixKryten,
		Speakeasy,
		PodRemote,
		Underwater,
		CatLogic,
		KarmaDrive,
		FileSystem,
		Tunnel,
		Surgery
	}
	
	public enum EpisodeGameContent
	{
		None,
		ExponoidScout,
		RimmerHostage,
		SurfToTwentica,
		EMPControls,
		StarbugPieces,
		KrytenRecharge,
		TwenticaEscape,
		TwenticaClub,
		Entrance,
		SurfFromTwentica,
		FindEinstein,
		ProtectEinstein,
		SamsaraPod,
		Samsara,
		MeetRachel,
		SamsaraClues,
		RachelBadLuck,
		Hack,
		SamsaraEscape,
		Asclepius,
		Kryten,
		Snacky,
		HoverBeds,
		ListerStealth,
		Kidneys,
		AsclepiusEscape
	}

	/// <summary>
	/// Enum.Parse is case-sensitive in this form and throws ArgumentException for a name that is
	/// not a member. A numeric string also parses, even when no member has that value.
	/// </summary>
	public static Location GetBackgroundFromString(string str)
	{
		return (Location)System.Enum.Parse(typeof(Location), str);
	}
	public static CharacterName GetCharacterFromString(string str)
	{
		return (CharacterName)System.Enum.Parse(typeof(CharacterName), str);
	}

	public static EpisodeSubGame GetSubGameFromString(string str)
	{
		return (EpisodeSubGame)System.Enum.Parse(typeof(EpisodeSubGame), str);
	}
	
	public static EpisodeGameContent GetGameContentFromString(string str)
	{
		return (EpisodeGameContent)System.Enum.Parse(typeof(EpisodeGameContent), str);
	}
	
}
