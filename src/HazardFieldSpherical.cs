using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps a fixed count of hazards inside a sphere of radius Range around CenterObj, wrapping strays
/// through the centre and replacing destroyed ones on the surface.
/// </summary>
public class HazardFieldSpherical : MonoBehaviour
{
    public float Range;
    public Transform CenterObj;
    public Transform[] HazardPrefabs;
    public int NumHazards = 15;
    public float HazardScale = 1.0f;
    private List<Transform> Hazards = new List<Transform>();

    // Start is called before the first frame update
    void Start()
    {
        PopulateField();
    }

    private void PopulateField()
    {
        for (int i = 0; i < NumHazards; i++)
        {
            CreateNewHazard(false);
        }
    }

    private void CreateNewHazard(bool onEdge)
    {
        Transform Item = Instantiate(HazardPrefabs[0]);
        // insideUnitSphere gives a point anywhere within the sphere, so the initial spread fills
        // the volume rather than the shell.
        Vector3 pos = Random.insideUnitSphere * Range;

        // If it is meant to be on the edge of the sphere normalise the vector and extend it out to the correct distance
        if (onEdge) 
        {
            pos = pos.normalized * Range;
        }

        // The offset is computed around the origin first and only then moved to the centre
        // object's current position.
        pos += CenterObj.position;

        Hazards.Add(Item);
        GunnerObject go = Item.GetComponent<GunnerObject>();
        go.Spawn(null, WaveManager.WaveType.Hazard, pos, Vector3.zero, 0, -1.0f, HazardScale);
    }

    // Update is called once per frame
    void Update()
    {
        // Comparing squared distances avoids a square root per hazard each frame.
        float RangeSqr = Range * Range;

        List<int> NullRemoved = new List<int>();

        for (int i = 0; i < Hazards.Count; i++)
        {
            Transform t = Hazards[i];

            // Destroyed hazards compare equal to null under Unity's object equality, so their
            // slots are collected here for replacement.
            if (t == null)
            {
                NullRemoved.Add(i);
                continue;
            }

            Vector3 pos = t.transform.position - CenterObj.position;

            float DistanceSqr = pos.sqrMagnitude;
            // If the object is too far away move it to the opposite side of the sphere
            if (DistanceSqr > RangeSqr)
            {
                // Flip the position
                Vector3 NewPos = pos.normalized;
                // Negating the direction sends the hazard to the diametrically opposite point on
                // the surface, for example (Range, 0, 0) becomes (-Range, 0, 0).
                NewPos *= -1.0f;

                // Extend the new vector to the correct distance
                NewPos *= Range;

                Vector3 APos = CenterObj.position + NewPos;
                GunnerObject go = t.GetComponent<GunnerObject>();
                go.Spawn(GunnerLogic.instance, WaveManager.WaveType.Hazard, APos, Vector3.zero, 0, -1.0f, HazardScale);
            }
        }

        // Indices are removed from the highest down so earlier removals do not shift the positions
        // still to be removed.
        for (int j = NullRemoved.Count - 1; j >= 0; j--)
        {
            Hazards.RemoveAt(NullRemoved[j]);
            // Each destroyed hazard is replaced by one on the sphere's surface, keeping the count
            // at NumHazards.
            CreateNewHazard(true);
        }
    }
}
