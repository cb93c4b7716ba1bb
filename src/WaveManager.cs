/*
 * Spawns timed waves of hazards, debris, energy and health pickups for whichever of three game
 * logics sits on the same object: slip stream, gunner or pod. Start finds that logic and caches
 * what it needs. Update advances a timer by frame time, or by the pod's DeltaDistance. Once the
 * current wave's duration plus WaveWaitTime has passed, Update calls StartNewWave, which rolls a
 * wave from the matching definitions by difficulty and health. Update then releases the wave's
 * elements one per SpawnRate interval, alongside a steady stream from the gunner's or pod's
 * general wave. SpawnNewObject instantiates a prefab for each element and works out its start
 * point, direction or velocity for the active logic.
 */
using System;
using UnityEngine;

public class WaveManager : MonoBehaviour {
    /// <summary>
    /// One wave's spawn settings. AngleStart, AngleRange and Rotation-style angles are read in
    /// degrees where they are converted. The pod game instead uses AngleRange and RandomRangeAmount
    /// as horizontal distances.
    /// </summary>
    [Serializable]
    public class BaseWave {
        [Tooltip("How many elements you want in the wave to appear")]
        public float NumElements;

        [Tooltip("The rate at which you want the elements to spawn")]
        public float SpawnRate;

        [Tooltip("The starting angle for where you want the wave to start")]
        public float AngleStart;
        /// <summary>
        /// Upper bound of a random extra start angle; it is added after the degree conversion, so
        /// it counts in radians.
        /// </summary>
        public float RandomStartAmount;

        [Tooltip("The amount of angle you want to cover during the wave")]
        public float AngleRange;
        /// <summary>
        /// Gunner: radius around the path point where elements start. Pod: extra random width or
        /// amplitude added to AngleRange. The slip stream branch here does not read it.
        /// </summary>
        public float RandomRangeAmount;

        /// <summary>
        /// Base spin passed only to slip stream objects; RandomRotation adds between 0 and that
        /// much more.
        /// </summary>
        public float Rotation;
        public float RandomRotation;

        [Tooltip("Just aim at Starbug and ignore the angle definitions")]
        public bool AimAtStarbug;

        /// <summary>
        /// Used only for Hazard spawns, in place of a random asteroid prefab.
        /// </summary>
        public Transform PrefabOverride;

        /// <summary>
        /// Gunner passes it straight through; the pod uses it only when above zero, otherwise 1.
        /// </summary>
        public float Scale = 1.0f;
    }

    public Transform[] EnergyPrefabs;
    public Transform[] AsteroidPrefabs;
    public Transform[] DebrisPrefabs;
    public Transform HealthPrefab;
    /// <summary>
    /// Slip stream reads 0, 1 and 2; any other value picks no slip stream wave and leaves
    /// CurrentWave as it was. The pod treats 0 as easy and anything else as medium.
    /// </summary>
    public int      DifficultyIndex        = 0;
    public float    StartDelayTime         = 3.0f; //Allow for the first wave to start after this time
    public float    WaveWaitTime           = 2.0f; //Wait time after a wave before starting a new one
    public Transform    SpawnParent;
    public Transform    StartNode;
    public Transform    EndNode; 
    /// <summary>
    /// Speed given to every slip stream object except debris, which uses DebrisSpeed; the other
    /// logics ignore both.
    /// </summary>
    public float        EnergySpeed         = 1.0f;
    public float        DebrisSpeed         = 0.5f;
    public SlipStreamDefinitions SlipStreamDefs;
    public StarbugGunnerDefinitions GunnerDefinitions;
    public PodWaveDefinitions PodDefinitions;
	/// <summary>
	/// Gunner only: spawns are placed a fixed distance ahead of the current position on this path.
	/// </summary>
	public Jacovone.PathMagic Path;
	public Vector3 PathOffset = Vector3.zero;

    public enum WaveType {
        Hazard,
        Debris,
        Energy,
        Pickup,
        Health,
        // The gunner's asteroids are spawned as Hazard (from AsteroidPrefabs), so GunnerObject's
        // Asteroid is the same value.
        Asteroid = Hazard
    }

    private SlipStream SlipStreamGameLogic;
    private GunnerLogic GunnerGameLogic;
    private PodRemoteLogic PodGameLogic;
    /// <summary>
    /// Distance from StartNode to EndNode, passed to every slip stream object.
    /// </summary>
    private float       ElementDistance;
    /// <summary>
    /// Starbug's local position at Start; the centre that slip stream targets circle around.
    /// </summary>
    private Vector3     StarbugStartPos;
    /// <summary>
    /// Time, or pod distance, since the current wave started. It also sets element placement
    /// through WaveTimer / WaveTime.
    /// </summary>
    private float       WaveTimer;
    /// <summary>
    /// Duration of the current wave, NumElements times SpawnRate; before the first wave it holds
    /// StartDelayTime.
    /// </summary>
    private float       WaveTime;
    private float       LastSpawn;
    /// <summary>
    /// Elements of the current wave spawned so far, compared against the wave's NumElements.
    /// </summary>
    private int         NumWaveElements;
    /// <summary>
    /// In radians; fixed for the whole wave so that only timeNormalised moves the elements around.
    /// </summary>
    private float       AngleStart;
    private bool        StartedWaves;
    private BaseWave    CurrentWave;
    private WaveType    Type;
    /// <summary>
    /// Background wave for gunner or pod that spawns hazards beside the current wave; stays null
    /// for slip stream. With both present, the pod's wave wins.
    /// </summary>
    private BaseWave    GeneralWave;
    private float       GeneralLastSpawn;
    /// <summary>
    /// Once set, each branch that would give energy gives a hazard wave instead, except in the pod
    /// game, which does not read this flag.
    /// </summary>
    private bool        StopCreatingEnergyWaves;

    public void StopEnergySpawns() {
        StopCreatingEnergyWaves = true;
    }

	void Start() {
        SlipStreamGameLogic = GetComponent<SlipStream>();
        if(SlipStreamGameLogic) {
            // StartNode and EndNode are only needed when the slip stream logic is present.
            ElementDistance     = Vector3.Distance(StartNode.position, EndNode.position);
            StarbugStartPos     = SlipStreamGameLogic.StarBug.transform.localPosition;
        }

        GunnerGameLogic = GetComponent<GunnerLogic>();
        if(GunnerGameLogic) {
            GeneralWave = GunnerDefinitions.GetGeneraldWave();
        }

        PodGameLogic = GetComponent<PodRemoteLogic>();
        if(PodGameLogic) {
            GeneralWave = PodDefinitions.GetGeneraldWave();
        }

        StartedWaves = false;
		// The first wave starts once WaveTimer passes StartDelayTime plus WaveWaitTime, 3 + 2 = 5
		// seconds by default.
		WaveTime        = StartDelayTime;
		WaveTimer       = 0.0f;
	}

    /// <summary>
    /// Sets CurrentWave and Type only when it returns true. Below 80 health the integer roll, 0 to
    /// 99, must exceed 50, so the chance is 49 in 100.
    /// </summary>
    private bool DoSlipStreamHealthWave() {
        //Only return true if there's actually a health wave to display
        if(SlipStreamGameLogic.GetHealth() < 80) {
            float r = UnityEngine.Random.Range(0, 100);
            if(r > 50) {
                CurrentWave = SlipStreamDefs.GetPickupWave();
                Type = WaveType.Health;
                return true;
            }
        }
        return false;
    }
	
	public void StartNewWave() {
        // An integer from 0 to 99, used by every branch below.
        int roll = UnityEngine.Random.Range(0, 100);
        if(SlipStreamGameLogic) {
            //Adjust probabilities based on the difficulty
            if(DifficultyIndex == 0) {
                //Mainly energy with the odd enemy
                if(roll > 50) {
                    CurrentWave = SlipStreamDefs.GetEasyHazardWave();
                    Type = WaveManager.WaveType.Hazard;
                }
                else if(DoSlipStreamHealthWave()){
                    
                }
                else {
                    if(!StopCreatingEnergyWaves) {
                        CurrentWave = SlipStreamDefs.GetEasyEnergyWave();
                        Type = WaveManager.WaveType.Energy;
                    } else {
                        CurrentWave = SlipStreamDefs.GetEasyHazardWave();
                        Type = WaveManager.WaveType.Hazard;
                    }
                }
            } else if(DifficultyIndex == 1) { 
                //More enemies and obstacles, still enough energy
                if(roll > 66) {
                    CurrentWave = SlipStreamDefs.GetMediumHazardWave();
                    Type = WaveManager.WaveType.Hazard;
                } else if(roll > 33) {
                    CurrentWave = SlipStreamDefs.GetEasyDebrisWave();
                    Type = WaveManager.WaveType.Debris;
                } else if(DoSlipStreamHealthWave()) {
                    
                }else {
                    if(!StopCreatingEnergyWaves) {
                        CurrentWave = SlipStreamDefs.GetEasyEnergyWave();
                        Type = WaveManager.WaveType.Energy;
                    } else {
                        CurrentWave = SlipStreamDefs.GetMediumHazardWave();
                        Type = WaveManager.WaveType.Hazard;
                    }
                }
            } else if(DifficultyIndex == 2) 
            { 
                //Mission complete, max obstacles and enemies, low energy?
                if(roll > 66) 
                {
                    CurrentWave = SlipStreamDefs.GetMediumHazardWave();
                    Type = WaveManager.WaveType.Hazard;
                } 
                else if(roll > 33) 
                {
                    CurrentWave = SlipStreamDefs.GetMediumDebrisWave();
                    Type = WaveManager.WaveType.Debris;
                } 
                else if(DoSlipStreamHealthWave()) 
                {
                    
                }
                else 
                {
                    if(StopCreatingEnergyWaves) {
                        CurrentWave = SlipStreamDefs.GetMediumHazardWave();
                        Type = WaveManager.WaveType.Hazard;                        
                    } else {
                        CurrentWave = SlipStreamDefs.GetEasyEnergyWave();
                        Type = WaveManager.WaveType.Energy;
                    }
                }
            }
        } else if(GunnerGameLogic) {
            // Rolls 31 to 99 (69%) give a hazard; the rest lean toward health as the ship gets
            // weaker.
            if(roll > 30) {
                CurrentWave = GunnerDefinitions.GetEasyHazardWave();
                Type = WaveManager.WaveType.Hazard;
            } else {
                //Check whether the ship health is really low, if so only pickups
                if(GunnerGameLogic.GetShipHealth() < 20) {
                    CurrentWave = GunnerDefinitions.GetPickupWave();
                    Type        = WaveManager.WaveType.Health;
                } else {
                    bool ExtraPickup = false;
                    // Between 20 and 80 health a second roll above 50 gives a pickup. At 80 or
                    // more, r is forced to 0, so energy or hazard follows. For example, health 50
                    // with r 70 gives a pickup.
                    if(GunnerGameLogic.GetShipHealth() < 80) {
                        ExtraPickup = true;
                    }
                    int r = UnityEngine.Random.Range(0,100);
                    if(!ExtraPickup) {
                        r = 0;
                    }
                    if(r > 50) {
                        CurrentWave = GunnerDefinitions.GetPickupWave();
                        Type        = WaveManager.WaveType.Health;
                    } else {
                        if(!StopCreatingEnergyWaves) {
                            CurrentWave = GunnerDefinitions.GetEasyEnergyWave();
                            Type = WaveManager.WaveType.Energy;
                        } else {
                            CurrentWave = GunnerDefinitions.GetEasyHazardWave();
                            Type = WaveManager.WaveType.Hazard;
                        }
                    }
                }
            }
        }
        else if(PodGameLogic) {
            // Rolls above 50 give an easy hazard (49%). At higher difficulty, rolls above 40 give
            // a medium hazard (59%). The rest give energy.
            if(DifficultyIndex == 0) {
                if(roll > 50) {
                    CurrentWave = PodDefinitions.GetEasyHazardWave();
                    Type = WaveManager.WaveType.Hazard;
                } else {
                    CurrentWave = PodDefinitions.GetEasyEnergyWave();
                    Type = WaveManager.WaveType.Energy;
                }
            }
            else {
                if(roll > 40) {
                    CurrentWave = PodDefinitions.GetMediumHazardWave();
                    Type = WaveManager.WaveType.Hazard;
                } else {
                    CurrentWave = PodDefinitions.GetEasyEnergyWave();
                    Type = WaveManager.WaveType.Energy;
                }
            }
        }
        // Resets the counters so Update starts the new wave from its first element.
        WaveTimer       = 0.0f;
        LastSpawn       = 0.0f;
        NumWaveElements = 0;
        // The wave's start angle in degrees, as its AngleRange, plus a random offset in 0 to
        // RandomStartAmount; SpawnNewObject adds it to the angle in radians.
        AngleStart      = CurrentWave.AngleStart * Mathf.Deg2Rad + UnityEngine.Random.value * CurrentWave.RandomStartAmount;
        //Hard to calculate the time required since how they're spread over all the lanes, so effectively we come 
        //at a lane, spawn the elements, then move to the next lane
        WaveTime        = CurrentWave.NumElements * CurrentWave.SpawnRate;
        // Update spawns nothing until this is set, so the start delay passes with no elements.
        StartedWaves    = true;
    }
	
	void Update() {
        // The pod game advances by PodGameLogic.DeltaDistance instead of frame time, so every pod
        // interval is measured in that unit.
        if(PodGameLogic) {
            WaveTimer += PodGameLogic.DeltaDistance;
        } else {
		    WaveTimer += Time.deltaTime;
        }

        // Stays true until StartNewWave resets WaveTimer, so a wave held back below is retried
        // every frame. RegisterWaveCompleted is asked again on each of those frames.
        if(WaveTimer >= WaveTime+WaveWaitTime) {
            bool StartWave = true;
            //If the gamelogic has a reference to the existing slipstream, check if we're in the middle of a wave, in which
            //case don't start a new one
            if(SlipStream.instance) {
                if(SlipStream.instance.RegisterWaveCompleted()) {
                    StartWave = false;
                }
            }
            if(StartWave)
		        StartNewWave();
        }
		
		if(StartedWaves) {
            //Only spawn a new object if all the previous ones have been spawned
            if(NumWaveElements < CurrentWave.NumElements) {
                if(PodGameLogic) {
                    LastSpawn += PodGameLogic.DeltaDistance;
                } else {
                    LastSpawn += Time.deltaTime;
                }

                // Strict greater-than. Leftover time is dropped rather than carried, because
                // LastSpawn resets to 0. For example, with SpawnRate 0.5 and 0.2 s frames, spawns
                // come every 0.6 s.
                if(LastSpawn > CurrentWave.SpawnRate) {
                    // With 4 elements at rate 0.5, WaveTime is 2. Spawns fall just after 0.5, 1,
                    // 1.5 and 2 s, giving fractions near 0.25, 0.5, 0.75 and slightly over 1.
                    SpawnNewObject(CurrentWave,Type, WaveTimer / WaveTime);
                    LastSpawn         = 0.0f;
                    NumWaveElements++;
                }
            }

            // Runs only after the first wave has started. It ignores the current wave's element
            // count and uses a random position fraction.
            if(GeneralWave != null) {
                if(PodGameLogic) {
                    GeneralLastSpawn += PodGameLogic.DeltaDistance;
                } else {
                    GeneralLastSpawn += Time.deltaTime;
                }
                if(GeneralLastSpawn > GeneralWave.SpawnRate) {
                    SpawnNewObject(GeneralWave, WaveManager.WaveType.Hazard, UnityEngine.Random.value);
                    GeneralLastSpawn = 0.0f;
                }
            }
		}
	}
    /// <summary>
    /// Picks a prefab by type, then instantiates it under SpawnParent. Placement is handled by the
    /// first logic present, checked in the order slip stream, gunner, pod.
    /// </summary>
    private void SpawnNewObject(BaseWave wave, WaveType type, float timeNormalised) {
        Transform newObj;
        float speed = EnergySpeed;

        // Asteroid shares Hazard's value; Debris and Pickup both take the final branch and get a
        // random debris prefab.
        if(type == WaveType.Hazard) {
            if(wave.PrefabOverride != null) {
                newObj = wave.PrefabOverride;
            } else {
                int i = UnityEngine.Random.Range(0, AsteroidPrefabs.Length);
                newObj = AsteroidPrefabs[i];
            }
        } else if(type == WaveType.Energy) {
            int i = UnityEngine.Random.Range(0, EnergyPrefabs.Length);
            newObj = EnergyPrefabs[i];
        } else if(type == WaveType.Health) {
            newObj = HealthPrefab;
        }
        else {
            int i = UnityEngine.Random.Range(0, DebrisPrefabs.Length);
            newObj = DebrisPrefabs[i];
        }

        Transform NewItem = Instantiate(newObj);
        NewItem.SetParent(SpawnParent);

        float Rotation    = wave.Rotation;
        // Random.value is 0 to 1, so the spin lies between Rotation and Rotation plus
        // RandomRotation.
        Rotation          += UnityEngine.Random.value * wave.RandomRotation;

        if(SlipStreamGameLogic) {
            SlipStreamObject streamObject   = NewItem.GetComponent<SlipStreamObject>();
            Vector3          toPoint;
            ShipLeftRightControl starbug   = SlipStreamGameLogic.StarBug;
            if(type == WaveType.Debris) {
                //Available lanes=0,1,2
                //Make sure it is in the centre lane
                toPoint = StarbugStartPos;
                // Debris also moves at DebrisSpeed instead of EnergySpeed.
                speed = DebrisSpeed;
            }
            else if(wave.AimAtStarbug) {
                toPoint = starbug.Target.localPosition;
            } else {
                float angleRange   = wave.AngleRange * Mathf.Deg2Rad;
                float currentAngle = timeNormalised * angleRange;
                currentAngle      += AngleStart;
                // For example, with AngleRange 90, a start angle of 0 and timeNormalised 0.5, the
                // angle is 0.785 rad (45°). The target is then the start position plus 0.707 times
                // OrbitRadius on both x and y.
                toPoint      = StarbugStartPos + new Vector3(Mathf.Cos(currentAngle) * starbug.OrbitRadius, Mathf.Sin(currentAngle) * starbug.OrbitRadius, 0);
            }
            // Every slip stream object starts at StartNode and travels toward toPoint.
            streamObject.Spawn(SlipStreamGameLogic,type, StartNode.localPosition, toPoint, speed, ElementDistance,Rotation);
        } else if(GunnerGameLogic) {
            GunnerObject gunnerObject = NewItem.GetComponent<GunnerObject>();
            Vector3 toPoint;
            //Place the object along the path
			float ahead = GunnerDefinitions.AheadOfPathDistance / Path.TotalDistance;
			float currentPos = Path.currentPos + ahead;
			if(currentPos > 1f) {
				currentPos--;
			}
			// computePositionAtPos gives a point in the path's local space; TransformPoint turns
			// it into world space.
			Vector3 worldpos = Path.transform.TransformPoint(Path.computePositionAtPos(currentPos));
			worldpos += PathOffset;

            // An AngleRange of zero scatters start points inside a sphere of RandomRangeAmount.
            // Otherwise they sweep an XY circle of that radius as the wave progresses.
            if(wave.AngleRange == 0.0f) {
                toPoint = worldpos + UnityEngine.Random.insideUnitSphere * wave.RandomRangeAmount;
            } else {
                float angleRange   = wave.AngleRange * Mathf.Deg2Rad;
                float currentAngle = timeNormalised * angleRange;
                currentAngle      += AngleStart;
                toPoint = worldpos + new Vector3(Mathf.Cos(currentAngle) * wave.RandomRangeAmount, Mathf.Sin(currentAngle) * wave.RandomRangeAmount, 0);
            }
			// Points from the start point back to the path point, so the object flies in toward
			// the spot ahead on the path.
			Vector3 dir = (worldpos-toPoint).normalized;
            gunnerObject.Spawn(GunnerGameLogic, type, toPoint, dir, GunnerDefinitions.ObjectSpeed, GunnerDefinitions.TimeOut,wave.Scale);
        } else if(PodGameLogic) {
            PodWaveObject podObject = NewItem.GetComponent<PodWaveObject>();
            Vector3 toPoint;

            //Calculate where the X position for the object should be
            PodWaveDefinitions.PodWave localWave = (PodWaveDefinitions.PodWave)wave;
            SlideController pod                  = PodGameLogic.Pod;
            Vector3 worldpos                     = pod.transform.position;
            worldpos.z  += PodDefinitions.DistanceAhead;
            // The spawn point is DistanceAhead beyond the pod in z, centred at x 0 before any
            // offset.
            worldpos.x = 0;
            if(localWave.Type == PodWaveDefinitions.WaveType.Random) {
                // For example, with AngleRange 4, RandomRangeAmount 2 and random values 0.75 and
                // 0.5, the offset is 0.5 times 5, which is 2.5.
                float random = (-1.0f + UnityEngine.Random.value * 2.0f) * (localWave.AngleRange + UnityEngine.Random.value * localWave.RandomRangeAmount);
                worldpos.x += random;
            } else if(localWave.Type == PodWaveDefinitions.WaveType.Wave) {
                float amp = localWave.AngleRange + UnityEngine.Random.value * localWave.RandomRangeAmount;
                // The phase is the wave's progress fraction times WaveFrequency, in radians, so a
                // frequency of 2π gives one full sine swing across the wave.
                float pos = (WaveTimer / WaveTime) * localWave.WaveFrequency;
                float x = Mathf.Sin(pos) * amp;
                worldpos.x += x;
            }
            
            //If there is a local scale for the wave use it, or else use the default
            float useScale = 1.0f;
            if(wave.Scale > 0.0f) {
                useScale = wave.Scale;
            }

            Vector3 executeVelocity = Vector3.zero;
            // Moving objects ignore the rolled offset except to pick a side. If it fell on the
            // pod's −x side, the object starts at +AngleRange and moves in −x; otherwise it starts
            // at −AngleRange and moves in +x. ZVelocity applies only in this case.
            if(localWave.XVelocity > 0.0f) {
                float useVelocity = localWave.XVelocity;
                if(worldpos.x < pod.transform.position.x) {
                    //Start at the far left
                    worldpos.x = localWave.AngleRange;
                    useVelocity *= -1f;
                } else {
                    //Start at the far right
                    worldpos.x = -localWave.AngleRange;
                }
                executeVelocity = new Vector3(useVelocity, 0, localWave.ZVelocity);
            }
            //Work out the world pos of the object
            podObject.Spawn(type, worldpos, executeVelocity, PodDefinitions.TimeOut,useScale);
        }
    }
}
