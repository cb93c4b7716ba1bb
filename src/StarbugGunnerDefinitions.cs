/*
 * Holds the gunner stage's scene setup. Awake additively loads the StarbugGunnerCommon scene, and
 * Start passes the spawn parent, camera path, offset, shake and objective time to
 * GunnerLogic.instance when one exists. The wave getters return either the general wave or a
 * random entry from the easy hazard, easy energy or pickup arrays, and each of those arrays must
 * be non-empty.
 */
using UnityEngine;

public class StarbugGunnerDefinitions : MonoBehaviour
{
    public float AheadOfPathDistance = 30f;

    public float TimeOut = 4f;
    public float TimeObjective;
    public float ObjectSpeed = 5f;
    public float LightmapScale = 2f;

    public Transform SpawnParent;
    public Jacovone.PathMagic CameraPath;

    public CameraShake CameraShake;

    public Transform StarbugOffset;
    public Transform ExponoidShip;

    public GunnerWave GeneralWave;

    public GunnerWave[] EasyHazardWaves;
    public GunnerWave[] EasyShipWaves;

    public GunnerWave[] EasyEnergyWaves;
    public GunnerWave[] PickupWaves;

    [System.Serializable]
    public class GunnerWave : WaveManager.BaseWave
    {

    }

    public GunnerWave GetGeneraldWave()
    {
        return GeneralWave;
    }

    public GunnerWave GetEasyHazardWave()
    {
        // The int overload of Random.Range excludes its upper bound, so every index is valid.
        int ind = Random.Range(0, EasyHazardWaves.Length);
        return EasyHazardWaves[ind];
    }

    public GunnerWave GetEasyEnergyWave()
    {
        int ind = Random.Range(0, EasyEnergyWaves.Length);
        return EasyEnergyWaves[ind];
    }

    public GunnerWave GetPickupWave()
    {
        int ind = Random.Range(0, PickupWaves.Length);
        return PickupWaves[ind];
    }

    void Awake()
    {
        GameMaster.LoadSceneAdditive("StarbugGunnerCommon");
    }

    // Use this for initialization
    void Start () {
        GunnerLogic gl = GunnerLogic.instance;
        if (gl)
        {
            gl.HookUpCommonVariables(SpawnParent, CameraPath, this, this.StarbugOffset, this.CameraShake, this.TimeObjective);            
        }
    }

    public void LightmapShip()
    {
    }
}
