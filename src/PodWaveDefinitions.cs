/*
 * Holds inspector-configured wave settings for the pod game, grouped by difficulty and kind, and
 * hands out one wave from each group at random.
 */
using UnityEngine;

public class PodWaveDefinitions : MonoBehaviour {
	public enum WaveType { Random, Wave };
	
	[System.Serializable]
	public class PodWave : WaveManager.BaseWave {
		public WaveType Type;		
		
		public int NumObjectsAtOnce;
		public float DistApart;
		public float DistApartRandom;
		public float XVelocity;
		public float ZVelocity;
		public float WaveFrequency = 1f;
	}
	
	public float TimeObjective;
	
	public PodWave GeneralWave;
	
	public PodWave[] EasyHazardWaves;
	public PodWave[] MediumHazardWaves;
	public PodWave[] EasyEnergyWaves;
	
	public PodWave[] PickupWaves;
	
    public float TimeOut = 4.0f;
	public float DistanceAhead = 5f;
	public float ObjectSpeed = 5.0f;
	
	public PodWave GetGeneraldWave () {
		return GeneralWave;
	}
	
	public PodWave GetEasyHazardWave () {			
		// The int form of Random.Range excludes the upper bound, so every element can be picked.
		// Each array must be non-empty, or indexing throws.
		int index = Random.Range(0, EasyHazardWaves.Length);
		return EasyHazardWaves[index];
	}
	
	public PodWave GetMediumHazardWave () {
		int index = Random.Range(0, MediumHazardWaves.Length);
		return MediumHazardWaves[index];
	}
	
	public PodWave GetEasyEnergyWave () {
		int index = Random.Range(0, EasyEnergyWaves.Length);
		return EasyEnergyWaves[index];
	}
	
	public PodWave GetPickupWave () {
		int index = Random.Range(0, PickupWaves.Length);
		return PickupWaves[index];
	}

	void Awake() {
	}

	// Use this for initialization
	void Start () {		
	}
}
