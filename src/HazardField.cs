/*
 * Scatters hazards at random points on the y = 0 plane inside the rectangle spanned by the TopLeft
 * and BottomRight markers, then wraps any hazard that leaves that rectangle to the opposite edge
 * every frame. Start fills the Hazards list once, and Update walks that list each frame. Update
 * reads the markers' positions each frame, so moving a marker moves the wrap bounds. The code
 * expects TopLeft to hold the smaller x and the larger z.
 */
using System.Collections.Generic;
using UnityEngine;

public class HazardField : MonoBehaviour
{
    public Transform TopLeft;
    public Transform BottomRight;
    public Transform[] HazardPrefabs;
    public int NumHazards = 10;
    public float HazardScale = 1.0f;
    private List<Transform> Hazards = new List<Transform>();

    // Start is called before the first frame update
    void Start()
    {
        PopulateField();
    }

    // Populate the initial field of hazards
    private void PopulateField()
    {
        // Both spans are positive when TopLeft sits at min x and max z; for example, TopLeft (-5,
        // _, 5) and BottomRight (5, _, -5) give diffX 10 and diffZ 10.
        float diffX = BottomRight.transform.position.x - TopLeft.transform.position.x;
        float diffZ = TopLeft.transform.position.z - BottomRight.transform.position.z;

        for (int i = 0; i < NumHazards; i++)
        {
            // Only element 0 of HazardPrefabs is ever spawned.
            Transform Item = Instantiate(HazardPrefabs[0]);
            // Random.value lies in [0, 1], so x falls between the two markers' x values and z
            // between their z values.
            float x = TopLeft.transform.position.x + Random.value * diffX;
            float z = BottomRight.transform.position.z + Random.value * diffZ;

            Item.transform.position = new Vector3(x, 0, z);
            Item.transform.localScale = new Vector3(HazardScale, HazardScale, HazardScale);

            Hazards.Add(Item);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // If the objects move past the edge they reappear on the opposite side
        Vector3 TopLeftPos = TopLeft.transform.position;
        Vector3 BottomRightPos = BottomRight.transform.position;
        foreach(Transform t in Hazards)
        {
            Vector3 pos = t.transform.position;
            Vector3 NewPos = pos;
            // X Direction
            if (pos.x < TopLeftPos.x)
            {
                NewPos.x = BottomRightPos.x;
            }
            else if (pos.x > BottomRightPos.x)
            {
                NewPos.x = TopLeftPos.x;
            }

            // Z Direction
            if (pos.z > TopLeftPos.z)
            {
                NewPos.z = BottomRightPos.z;
            }
            else if (pos.z < BottomRightPos.z)
            {
                NewPos.z = TopLeftPos.z;
            }

            t.transform.position = NewPos;
        }
    }
}
