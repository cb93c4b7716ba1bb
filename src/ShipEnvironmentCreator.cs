using System;
using System.Collections.Generic;
using UnityEngine;

public class ShipEnvironmentCreator : MonoBehaviour
{
    [Serializable]
	public class EnvSection
	{
		public ShipEnvironmentObject Section;
		public ShipEnvironmentLogicObject[] SectionLogicObjects;
	}

	public int LevelMapIndex = 0;
    public float CarSpeed = 8.0f;
    
	public float NextSectionDistance = 32.0f;
	public float NextSectionDistanceJunction = 12.0f;

	public int NumVisibleSections = 2;
	public int MaxCorridorRuns = 4;
	public int WaitSectionsTillEnemySpawns = 2;
	public Transform CorridorSections;
	public Transform JunctionSections;
    public CharacterDefinitions CharacterDefs;
    public CommonDefs.CharacterName PlayerCharacter = CommonDefs.CharacterName.None;

  public Transform PlayerStart;
  public bool RemovePlayerGun = false;
  public bool IsCreeping = false;
  public bool IsDriving = false;
  public bool UseEyeball = false;

  public Transform VehiclePrefab;

  public float PlayerSpeedOverride = -1.0f;
  public float CameraHeightIncrease = 0.0f;
  public float CameraPivotPush = 0.0f;
	//---
	public EnvSection[] LevelMap;
	private List<ShipEnvironmentObject> Corridors = new List<ShipEnvironmentObject>();
	private List<ShipEnvironmentObject> Junctions = new List<ShipEnvironmentObject>();

	public Light[] SceneLights;		// all lights in scene

  public PlayerRunnerController Player;
  public Vector3 AimDirection;

	private int CurrentSectionIndex = 0;	// index into the entire LevelMapSet
	private int SectionCount = 0;							// number of sections we've spawned
	private int CorridorCount = 0;
	private int HadJunction = 0;

  public Transform CurrentEndConnection;

  private int NumSectionAdds = 0;

  private float TotalDistance = 1.0f;
  private float DistanceTravelled = 0.0f;
  private Vector3 PrevPlayerPos;

  /// <summary>
  /// This sums section distances up to and including the first section holding an exit point, minus
  /// that exit's offset. Later sections are never counted. For example, 32 + 32 with an exit offset
  /// of 10 in the second section gives 54.
  /// </summary>
  private void CalcOverallDistance()
  {
    float totalDist = 0;
    int si = 0;
    bool hitExit = false;
    foreach(EnvSection section in LevelMap)
    {
      ShipEnvironmentObject sectionObj = section.Section;
      totalDist += sectionObj.GetDistance();

      // loop through objs looking for exit points
      foreach(ShipEnvironmentLogicObject sectionLogicObj in section.SectionLogicObjects)
      {
        if(sectionLogicObj.LogicType == ShipEnvironmentLogicObject.Type.ExitPoint)
        {
          // exit pos, remove the EndConnection to StartConnection from the section distance
          totalDist -= sectionLogicObj.GetExitDistanceOffset(sectionObj);
          hitExit = true;
          break;
        }
      }

      if(hitExit)
      {
        // we know at this point that there is no more logic parts. If there was another link object after this
        // it would be bad set up, so just exit
        break;
      }

      Debug.Log ( si + ". Sect distance: " + sectionObj.Distance + " - Total " + totalDist);
      ++si;
    }

    TotalDistance = totalDist;
  }

	/// <summary>
	/// Pool sections are initialised and hidden here. Start activates only those named by LevelMap.
	/// </summary>
	void Awake()
	{
		GameMaster.LoadSceneAdditive("ExploreShipCommon");
		foreach(ShipEnvironmentObject section in CorridorSections.GetComponentsInChildren<ShipEnvironmentObject>())
		{
			Corridors.Add(section);
			section.InitialiseLogicalObjects();
			section.gameObject.SetActive(false);
		}

		foreach(ShipEnvironmentObject section in JunctionSections.GetComponentsInChildren<ShipEnvironmentObject>())
		{
			Junctions.Add(section);
			section.InitialiseLogicalObjects();
			section.gameObject.SetActive(false);
		}

    CalcOverallDistance();
	}

	void Start()
	{
    Player = ExploreShipLogic.instance.Player.GetComponent<PlayerRunnerController>();

    Vector3 camPos = Camera.main.transform.position;

    if(CameraHeightIncrease > 0.0f)
    {
      camPos.y += CameraHeightIncrease;
      Camera.main.transform.position = camPos;
    }

    if(CameraPivotPush != 0.0f)
    {
      Vector3 camPivotPos = ExploreShipLogic.instance.CameraPivot.transform.localPosition;
      camPivotPos.z += CameraPivotPush;
      ExploreShipLogic.instance.CameraPivot.transform.localPosition = camPivotPos;
      // This pulls the swap point back by the same amount the camera pivot is pushed, so a
      // distance of 32 with a push of 4 becomes 28.
      NextSectionDistance -= CameraPivotPush;
    }

    if(PlayerSpeedOverride > 0.0f)
    {
      Player.WalkSpeed = PlayerSpeedOverride;
    }

    if(IsCreeping)
    {
      Player.SetCreeping(true);
    }

    // With a GameMaster present, the level always starts from the first map entry.
    if(GameMaster.instance)
    {
      // NOTE: This means that going to play mode won't load the map the designer was working on. THis is deliberate
      LevelMapIndex = 0;
    }

		// This builds entries LevelMapIndex to LevelMapIndex+NumVisibleSections-1. The first is
		// placed at this transform and each later one is chained to the one before. LevelMap must
		// hold at least that many entries.
		for(int count = LevelMapIndex; count < (LevelMapIndex + NumVisibleSections); count++)
		{
			if(count > LevelMapIndex)
			{
				LevelMap[count].Section.ConnectTo(LevelMap[count-1].Section, true);
			}
			else
			{
				LevelMap[count].Section.ConnectAtPosition(transform);
			}

			LevelMap[count].Section.ActivateSection();
      AimDirection = LevelMap[count].Section.StartConnection.transform.forward;		// HACK

			foreach(ShipEnvironmentLogicObject logicObj in LevelMap[count].SectionLogicObjects)
			{
				if(count > LevelMapIndex)
				{
					logicObj.ConnectTo(LevelMap[count].Section);
				}
				else
				{
					logicObj.ConnectAtPosition(transform);
				}

				logicObj.ActivateSection(CharacterDefs, Player.transform, false);
			}

      ++NumSectionAdds;
		}

		SectionCount = 0;
		CorridorCount = 0;
		HadJunction = -1;

    // cutscene care
    if(RemovePlayerGun)
    {
      // remove player gun
      TaldaRiaCharacterLogic gun = Player.GetComponent<TaldaRiaCharacterLogic>();
      gun.RemoveGun();
    }

    if(IsDriving)
    {
      // Driving takes precedence, so PlayerCharacter is ignored when IsDriving is set.
      Player.SetAsDriving(CarSpeed, CharacterDefs.CarMass, VehiclePrefab);
    }
    else if(PlayerCharacter != CommonDefs.CharacterName.None)
    {
      TaldaRiaCharacterLogic charLogic = Player.GetComponent<TaldaRiaCharacterLogic>();
      charLogic.SetCharacter(PlayerCharacter);
    }

    if(UseEyeball)
    {
      ExploreShipLogic.instance.SetUseEyeball(true);
    }

    // determine how far along the player is
    PrevPlayerPos = Player.transform.position;

    // HACK: this is just to work out how far the player is through this level section
    ShipEnvironmentObject lastSect = LevelMap[LevelMapIndex].Section;
    AimDirection = lastSect.EndConnection.transform.forward;
    CurrentEndConnection = lastSect.EndConnection;
    Vector3 start = (PrevPlayerPos - lastSect.StartConnection.transform.position);
    // This projects the offset from the start connection onto the aim axis. An offset of (3,0,5)
    // with aim (0,0,1) becomes (0,0,5), with magnitude 5.
    start = new Vector3(start.x * AimDirection.x, 0.0f, start.z * AimDirection.z);
    
    if(Vector3.Dot(start, AimDirection) > 0.0f)
    {
      // +ve dir
      DistanceTravelled += start.magnitude;
    }
    else
    {
      // -ve dir
      DistanceTravelled -= start.magnitude;
    }

    // The fraction of the level covered: 5 over a total of 54 gives about 0.09.
    float distTrav = DistanceTravelled / TotalDistance;
    
    ExploreShipLogic.instance.SetDistanceTravelled(distTrav);
  }

  void Update()
  {
    Vector3 newPlayerPos = Player.transform.position;

    // exit has end connect, follow this incase we have an offset on the exit, incase the player needs to be moved to where the gameplay should be
    if(CurrentEndConnection != null)
    {
      AimDirection = CurrentEndConnection.transform.forward;
      // A sideways exit with non-positive z has z zeroed, so (0.7,0,-0.7) becomes (0.7,0,0). The
      // aim then follows x only and is not renormalised.
      if(AimDirection.x != 0.0f && AimDirection.z <= 0.0f)
      {
        // exit direction for some reason is always -ve Z, grr - currently player will never want to move to level end state without wanting to go to vehicle
        AimDirection.z = 0.0f;
      }
    }

    Player.SetAimDirection(AimDirection);

		if(ExploreShipLogic.instance)
		{
			// distance travelled is a hack for now. Well until we have non-linear sections, basically there is no distance to end concept as player wanders around
			// for HQ. Therefore we'll track this based on the distance through the ship section.
			Vector3 diffPos = newPlayerPos - PrevPlayerPos;
			// Multiplying each axis by AimDirection keeps only movement along the aim axis and
			// signs it, so walking back lowers the distance. With aim (0,0,1), a step of
			// (0.2,0,0.1) adds 0.1 and a step of -0.1 in z subtracts 0.1.
			diffPos = new Vector3(diffPos.x * AimDirection.x, 0.0f, diffPos.z * AimDirection.z);
			DistanceTravelled += (diffPos.x + diffPos.z);
			float distTrav = DistanceTravelled / TotalDistance;

			ExploreShipLogic.instance.SetDistanceTravelled(distTrav);
		}

    PrevPlayerPos = newPlayerPos;

    // section logic
    Vector3 newPos;
		EnvSection section = LevelMap[LevelMapIndex];
		Transform endConn = section.Section.EndConnection;
		// The swap point sits NextSectionDistance past the current section's end connection, along
		// its forward. An end at z=100 facing +z with a distance of 32 puts it at z=132, and a
		// positive dot means the player has passed it.
		Vector3 endConnPos = endConn.transform.position + (endConn.transform.forward * NextSectionDistance);
		newPos = newPlayerPos - endConnPos;
    if(Vector3.Dot(endConn.transform.forward, newPos.normalized) > 0.0f)
    {
      // player is in front of end connection, apply new sectoion
      Debug.Log("Player in front of end connection");
      ApplySection(true);
    }
    else
    {
      Transform startConn = section.Section.StartConnection;
      // The backward trigger sits one unit short of NextSectionDistance past the start connection.
      // A start at z=100 facing +z with 32 gives z=131, and the player must be behind that point.
      Vector3 startConnPos = startConn.transform.position + (startConn.transform.forward * (NextSectionDistance-1));
      newPos = Player.transform.position - startConnPos;
      if(Vector3.Dot(startConn.transform.forward, newPos.normalized) < 0.0f)
      {
        // player is behind start connection, appaly new section
        ApplySection(false);
      }
    }
  }

  private void ApplySection(bool next)
  {
    if(LevelMapIndex < LevelMap.Length - 1 || next == false)
    {
			// disable current section
      if(next == true)
      {
        // The current section and its logic objects are hidden before the index advances. The
        // window then holds the new current section plus the one attached after it.
        EnvSection section = LevelMap[LevelMapIndex];
        section.Section.DeactivateSection();
        foreach(ShipEnvironmentLogicObject logicObj in section.SectionLogicObjects)
        {
          logicObj.DeactivateSection();
          logicObj.gameObject.SetActive(false);
        }
        section.Section.gameObject.SetActive(false);

        LevelMapIndex++;

        // now we need to create the next section
        EnvSection section2 = LevelMap[LevelMapIndex];

		    if(LevelMapIndex+1 < LevelMap.Length)
        {
          Debug.Log("Activating next section");
          EnvSection section3 = LevelMap[LevelMapIndex+1];
          section3.Section.ConnectTo(section2.Section, true);
          section3.Section.ActivateSection();
          foreach(ShipEnvironmentLogicObject logicObject in section3.SectionLogicObjects)
          {
            logicObject.ConnectTo(section3.Section);
            logicObject.ActivateSection(CharacterDefs, Player.transform, false);
          }

          // The end connection to follow moves to the new current section only when a further
          // section was attached.
          CurrentEndConnection = section2.Section.EndConnection;
        }

        ++NumSectionAdds;
      }
      else
      {
        // -1 deactivating
        if(LevelMapIndex-1 >= 0)
        {
          // The last section has no section attached after it to hide.
          if(LevelMapIndex+1 < LevelMap.Length)
          {
            EnvSection section2 = LevelMap[LevelMapIndex+1];
            section2.Section.DeactivateSection();
            foreach(ShipEnvironmentLogicObject logicObj in section2.SectionLogicObjects)
            {
              logicObj.DeactivateSection();
              logicObj.gameObject.SetActive(false);
            }
            section2.Section.gameObject.SetActive(false);
          }
          
          EnvSection section = LevelMap[LevelMapIndex-1];
          EnvSection section3 = LevelMap[LevelMapIndex];
          LevelMapIndex--;

          Debug.Log("Activating previous section");

          // The previous section is attached behind the current one, and its logic objects are
          // activated with the flag set to true.
          section.Section.ConnectTo(section3.Section, false);
          section.Section.ActivateSection();
          foreach(ShipEnvironmentLogicObject logicObject in section.SectionLogicObjects)
          {
            logicObject.ConnectTo(section.Section);
            logicObject.ActivateSection(CharacterDefs, Player.transform, true);
          }

          CurrentEndConnection = section.Section.EndConnection;
        }
      }
    }
    else
    {
      Debug.Log("Levelmap has ended...");
    }
  }

	public void ProcessShip()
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
