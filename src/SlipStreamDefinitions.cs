/*
 * Holds the designer-filled pools of wave definitions, grouped by kind and difficulty, and hands
 * out a uniformly random entry from a pool on request. Each getter indexes with Random.Range over
 * the array length. A pool must therefore have at least one entry before its getter is called.
 */
using UnityEngine;
using System;

public class SlipStreamDefinitions : MonoBehaviour {


    /// <summary>
    /// A serializable subclass of the wave manager's base wave that adds no fields.
    /// </summary>
    [System.Serializable]
    public class SlipStreamWave : WaveManager.BaseWave
    {
    }

    public SlipStreamWave[] EasyHazardWaves;
    public SlipStreamWave[] MediumHazardWaves;
    public SlipStreamWave[] HardHazardWaves;
    public SlipStreamWave[] EasyDebrisWaves;
    public SlipStreamWave[] MediumDebrisWaves;
    public SlipStreamWave[] HardDebrisWaves;
    public SlipStreamWave[] EasyEnergyWaves;
    public SlipStreamWave[] MediumEnergyWaves;
    public SlipStreamWave[] HardEnergyWaves;
    public SlipStreamWave[] PickupWaves;

    public SlipStreamWave GetEasyHazardWave()
    {
        // Integer Random.Range excludes its upper bound, so with 4 entries the index runs from 0
        // to 3.
        int Index = UnityEngine.Random.Range(0, EasyHazardWaves.Length);
        return EasyHazardWaves[Index];
    }

    public SlipStreamWave GetEasyEnergyWave()
    {
        int Index = UnityEngine.Random.Range(0, EasyEnergyWaves.Length);
        return EasyEnergyWaves[Index];
    }

    public SlipStreamWave GetEasyDebrisWave()
    {
        int Index = UnityEngine.Random.Range(0, EasyDebrisWaves.Length);
        return EasyDebrisWaves[Index];
    }

    public SlipStreamWave GetMediumHazardWave()
    {
        int Index = UnityEngine.Random.Range(0, MediumHazardWaves.Length);
        return MediumHazardWaves[Index];
    }

    public SlipStreamWave GetMediumDebrisWave()
    {
        int Index = UnityEngine.Random.Range(0, MediumDebrisWaves.Length);
        return MediumDebrisWaves[Index];
    }

    public SlipStreamWave GetPickupWave()
    {
        int Index = UnityEngine.Random.Range(0, PickupWaves.Length);
        return PickupWaves[Index];
    }

    // Use this for initialization
    void Start () {
	
	}
}
