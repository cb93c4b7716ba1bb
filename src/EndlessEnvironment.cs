/*
 * Moves the player along negative z at a speed that rises every frame, while LevelMap sections are
 * chained end to end and switched on ahead of it. Awake disables every source section. Start sums
 * the whole map's length for the progress meter and connects NumVisibleSections sections starting
 * at LevelMapIndex. Update advances to the next section once the player passes the current
 * section's end connection, and eases the player toward that section's path.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndlessEnvironment : MonoBehaviour {

	[System.Serializable]
	public class EnvSection
	{
		public ShipEnvironmentObject		Section;
		public ShipEnvironmentLogicObject[]	SectionLogicObjects;
	}
	
	/// <summary>
	/// Index into LevelMap of the section the player is on. Start reads LevelMap up to
	/// LevelMapIndex + NumVisibleSections - 1, so that index must exist.
	/// </summary>
	public int							LevelMapIndex = 0;

	private int							SectionCount = 0;
	private int							NumSectionAdds = 0;
	
	public CharacterDefinitions			CharacterDefs;

	public float						CameraSmooth = 3.0f;

	public float						PlayerSpeed = 1.0f;
	public float						SpeedIncrease = 0.01f;

	public EnvSection[]					LevelMap;

	public DistanceMeter				DistanceHUD;

	public Transform					SourceSections;
	
	public int							NumVisibleSections = 2;

	public Light[]						SceneLights;

	public Transform					Player;

	private float						TotalDistance = 0.0f;
	private float						DistanceTravelled = 0.0f;

	private List<ShipEnvironmentObject>	Sections = new List<ShipEnvironmentObject>();

	public static EndlessEnvironment	instance
	{
		get;
		private set;
	}

	void Awake()
	{
		instance = this;
		// Only children carrying a ShipEnvironmentObject are collected. Each has its logic objects
		// initialised before being set inactive.
		foreach(ShipEnvironmentObject section in SourceSections.GetComponentsInChildren<ShipEnvironmentObject>())
		{
			Sections.Add(section);
			section.InitialiseLogicalObjects();
			section.gameObject.SetActive(false);
		}
	}

	// Use this for initialization
	void Start () 
	{
		foreach (EnvSection section in LevelMap)
		{
			// Sums the distance over the whole map rather than from LevelMapIndex, so starting
			// partway through still measures progress against the full length.
			TotalDistance += section.Section.GetDistance();
		}

		Debug.Log("Total Distance of environment " + TotalDistance);

		for (int i = LevelMapIndex; i < LevelMapIndex + NumVisibleSections; i++)
		{
			if ( i > LevelMapIndex )
			{
				// Later sections attach to the previous section, while the first one is placed at
				// this object's transform. Logic objects attach to their own section instead.
				LevelMap[i].Section.ConnectTo(LevelMap[i - 1].Section, true);
			}
			else
			{
				LevelMap[i].Section.ConnectAtPosition(this.transform);
			}

			LevelMap[i].Section.ActivateSection();
			foreach ( ShipEnvironmentLogicObject logicObject in LevelMap[i].SectionLogicObjects )
			{
				if ( i > LevelMapIndex  )
				{
					logicObject.ConnectTo(LevelMap[i].Section);
				}
				else
				{
					logicObject.ConnectAtPosition(this.transform);
				}

				logicObject.ActivateSection(CharacterDefs, Player, false);
			}
			NumSectionAdds++;
		}
		SectionCount = 0;
	}

	/// <summary>
	/// Does nothing on the last map index, so the final section stays current. Otherwise it
	/// deactivates and hides the section being left, then steps the index. Finally it connects and
	/// activates LevelMap[LevelMapIndex + 1] after the new current section, with that section's
	/// logic objects.
	/// </summary>
	void ApplyNextSection()
	{
		if (LevelMapIndex < LevelMap.Length - 1)
		{
			EnvSection oldSection = LevelMap[LevelMapIndex];

			oldSection.Section.DeactivateSection();
			foreach ( ShipEnvironmentLogicObject logicObject in oldSection.SectionLogicObjects)
			{
				logicObject.DeactivateSection();
				logicObject.gameObject.SetActive(false);
			}

			oldSection.Section.gameObject.SetActive(false);

			LevelMapIndex++;

			if ( LevelMapIndex < LevelMap.Length )
			{
				EnvSection newSection = LevelMap[LevelMapIndex];

				if (LevelMapIndex + 1 < LevelMap.Length)
				{
					EnvSection nextSection = LevelMap[LevelMapIndex+1];
					
					nextSection.Section.ConnectTo(newSection.Section, true);
					
					nextSection.Section.ActivateSection();
					foreach ( ShipEnvironmentLogicObject logicObject in nextSection.SectionLogicObjects)
					{
						logicObject.ConnectTo(nextSection.Section);
						logicObject.ActivateSection(CharacterDefs, Player.transform, false);
					}
				}
				
				NumSectionAdds++;
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		EnvSection currentSection = LevelMap[LevelMapIndex];

		Vector3 playerPos = Player.position;

		// Distance is speed times frame time, so movement does not depend on frame rate. Example:
		// at speed 1.0 and 0.02 s per frame, the player moves 0.02 units toward negative z.
		float travelDist = PlayerSpeed * Time.deltaTime;

		playerPos.z -= travelDist;

		Player.position = playerPos;


		DistanceTravelled += travelDist ;

		// Example: 50 units into a 200-unit map gives 0.25. The value keeps growing past 1 if the
		// player travels beyond the summed distance.
		float progress = DistanceTravelled / TotalDistance;
		if (DistanceHUD != null)
		{
			DistanceHUD.SetProgress(progress);
		}

		// Advances once the player passes the current section's end; the last section stays
		// current past the end of the map.
		if (playerPos.z <= currentSection.Section.EndConnection.position.z) 
		{
			ApplyNextSection();
			currentSection = LevelMap[LevelMapIndex];
		}

		// Reads the path point after any section change, so the player follows the new section
		// from its first frame.
		Vector3 playerLookAtPos = currentSection.Section.GetPathPosition(playerPos);

		//lerp to player position
		Player.position = Vector3.Lerp(Player.position, playerLookAtPos, CameraSmooth * Time.deltaTime );

		// Speed grows linearly with time: with SpeedIncrease 0.01 it rises by 0.6 per minute.
		PlayerSpeed += Time.deltaTime * SpeedIncrease;
	}
	
	public void ProcessEnvironment()
	{
	}	
	
	public void PreLightmapping()
	{
	}
	public void PostLightmapping()
	{
	}
	
	private void SetStaticObjects(bool OnOff, GameObject sections)
	{
	}
}
