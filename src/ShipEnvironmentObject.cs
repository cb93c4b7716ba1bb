using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One level segment; sections are chained end to start and the player path runs StartConnection,
/// PathNodes, EndConnection.
/// </summary>
public class ShipEnvironmentObject : MonoBehaviour {
    public Transform StartConnection;
    public Transform EndConnection;

    public Transform LogicSections;

    public Transform[] PathNodes;

    public float Distance;

    private int PathIndex;
    private List<Transform> InternalPath = new List<Transform>();

    public float GetDistance () {
        // Zero marks the value as not yet computed, so a section that really measures zero is
        // recomputed on every call.
        if (Distance == 0f) {
            // we only calculate once
            Vector3 dir = EndConnection.forward;
            // The forward vector acts as an axis mask on the start to end offset. Example: forward
            // (1,0,0) with offset (10,0,4) gives distance 10.
            if (dir.x != 0f && dir.z <= 0f) {
                dir.z = 0f;
            }
            Vector3 diff = EndConnection.position - StartConnection.position;
            diff = new Vector3 (diff.x * dir.x, 0f, diff.z * dir.z);
            Distance = Mathf.Abs (diff.x + diff.z);
        }
        return Distance;
    }

    public void ConnectTo (ShipEnvironmentObject section, bool toEnd) {

        Vector3 shift;
        if (toEnd) {
            // Placing the root at the joint first and then subtracting the shift makes our
            // StartConnection land exactly on the other section's EndConnection.
            transform.rotation = section.EndConnection.rotation;
            transform.position = section.EndConnection.position;
            shift = StartConnection.position - section.EndConnection.position;
        } else {
            transform.rotation = section.StartConnection.rotation;
            // When attaching before a section, the turn between this piece's own start and end is
            // undone, left or right, so its EndConnection meets the other StartConnection.
            float diff = Vector3.SignedAngle (StartConnection.forward, EndConnection.forward, Vector3.up);
            transform.Rotate (new Vector3 (0f, -diff, 0f));
            transform.position = section.StartConnection.position;
            shift = EndConnection.position - section.StartConnection.position;
        }

        // Move the rotated object back to origin, so it lines up with the last section, like a chain
        transform.position -= shift;
    }

    public void InitialiseLogicalObjects () {
        if(LogicSections != null)
        {
            // Run once before any logic object moves, so CalcOffset sees the authored local
            // offsets; every group starts hidden.
            ShipEnvironmentLogicObject[] sectionObjects = LogicSections.transform.GetComponentsInChildren<ShipEnvironmentLogicObject> ();
            foreach (ShipEnvironmentLogicObject o in sectionObjects) {
                o.CalcOffset (this);
                o.gameObject.SetActive (false);
            }
        }
        else
        {
            Debug.Log("Logic sections not setup for "+transform.name);
        }
    }

    public void ConnectAtPosition(Transform obj) {
        // Starting point is always
        // where we bind stuff to the Position
        // and rotation
        transform.rotation = obj.transform.rotation;
        transform.position = obj.transform.position;

        // attach to this position
        Vector3 shift = this.StartConnection.position - obj.transform.position;

        // move us back
        transform.position -= shift;
    }

    public void ActivateSection () {
        // Restart path following at the first segment every time the section is entered.
        PathIndex = 0;
        gameObject.SetActive (true);
    }

    public void DeactivateSection () {
        gameObject.SetActive (false);
    }

    void Awake () {
        // Initialise the character path
        InternalPath.Add(StartConnection);
        if(PathNodes != null)
        {
            foreach(Transform t in PathNodes)
            {
                InternalPath.Add(t);
            }
        }
        InternalPath.Add(EndConnection);
    }

    public Vector3 GetPathPosition (Vector3 playerPos) {
        Vector3 ret = playerPos;
        if (PathIndex < InternalPath.Count - 1) {
            Transform start = InternalPath [PathIndex];
            Transform end = InternalPath [PathIndex + 1];

            // Fraction of the current segment covered, by z only. Example: start z 0, end z 10,
            // player z 4 gives 0.4. Two nodes at equal z divide by zero.
            float vz = (playerPos.z - start.position.z) / (end.position.z - start.position.z);

            ret = Vector3.Lerp (start.position, end.position, vz);
            ret.z = playerPos.z;
            // Moves on to the next segment once the player passes its end; after the last segment
            // the player position is returned unchanged.
            if (vz >= 1f) {
                PathIndex++;
            }
        }
        return ret;
    }

    // Update is called once per frame
    void Update () {
    }

}
