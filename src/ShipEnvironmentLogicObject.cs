using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One logic group inside a level section; LogicType decides what ActivateSection switches on, and
/// it tracks whether the group is active so repeat activation does nothing.
/// </summary>
public class ShipEnvironmentLogicObject : MonoBehaviour {

    public enum Type {
        Spawners,
        Energy,
        Hazards,
        PathNodes,
        ExitPoint,
        Mesh,
        Health,
        Physics,
        CharacterWaypoints
    }
    public Type LogicType;

    public FollowNodesController PathNodesForCharacter;

    private Vector3 Offset;
    private bool IsActivated;

    /// <summary>
    /// Rest poses of each child Rigidbody, captured once on the first Physics activation and
    /// indexed in GetComponentsInChildren order.
    /// </summary>
    private List<Vector3> PhysicsPositions = new List<Vector3> ();
    private List<Quaternion> PhysicsRotations = new List<Quaternion> ();

    // Returns the difference in distance between this exit point and the END CONNECTION of the sect
    public float GetExitDistanceOffset (ShipEnvironmentObject sect) {
        // Find the Control Point of the Exit or not 
        float dist = 0f;
        if (LogicType == Type.ExitPoint) {
            GameExitPoint gep = GetComponentInChildren<GameExitPoint> (true);

            if (gep != null) {
                // Only the horizontal gap counts; y is zeroed so height differences do not add to
                // the distance.
                Vector3 diff = sect.EndConnection.position - gep.transform.position;
                diff.y = 0f;
                dist = diff.magnitude;
            }
        }
        Debug.Log ("Exit Point diff " + dist); 
        return dist;
    }


    // Calculates the Offset to the origin of the mesh
    public void CalcOffset (ShipEnvironmentObject section) {
        // We need to offset the elements to ConnectTo
        Offset = transform.localPosition;
    }

    // Connect to the Object by restoring the local offset
    public void ConnectTo (ShipEnvironmentObject section) {
        transform.localPosition = Offset;
    }
    // Connect to the obj by placing it at the offset from its position
    public void ConnectAtPosition(Transform obj) {
        transform.position = obj.transform.position + Offset;
    }

    /// <summary>
    /// A second call while active returns early, so spawners and path nodes are not added twice
    /// until DeactivateSection clears the flag.
    /// </summary>
    public void ActivateSection (CharacterDefinitions CharacterDefs, Transform player, bool alreadyVisited) {
        if (IsActivated) {
            Debug.Log ("Section already active");
            return;
        }
        // Find all the resettable objects and reset them
        ActionObject[] actions = transform.GetComponentsInChildren<ActionObject>(true);
        foreach (ActionObject a in actions) {
            a.Reset ();
        }

        if (LogicType == Type.Physics)
        {
            // The rest poses are captured here, so the props must be in their starting poses on
            // the first Physics activation.
            if (LogicType == Type.Physics && PhysicsPositions.Count == 0) {
                SetupPhysicsLists ();
            }
            int count = 0;
            Rigidbody[] bodies = transform.GetComponentsInChildren<Rigidbody>(true);
            foreach(Rigidbody r in bodies)
            {
                Transform t = r.transform;
                // Relies on the same Rigidbody count and order as at capture; adding a body later
                // overruns the stored lists.
                t.localPosition = PhysicsPositions [count];
                t.localRotation = PhysicsRotations [count];
                r.velocity = Vector3.zero;
                r.angularVelocity = Vector3.zero;
                count++;
            }
        }
        // Check if this is a revisit, we need to deal with some LogicTypes in a specific way then
        if (alreadyVisited) {
            if (LogicType == Type.Hazards) {
                gameObject.SetActive(true);
            }
            if (LogicType == Type.Mesh || LogicType == Type.Physics) {
                gameObject.SetActive (true);
            }
            IsActivated = true;
            return;
        }
        // Otherwise, make it active first
        gameObject.SetActive(true);

        if (LogicType == Type.Spawners) {
            var esp = transform.GetComponentsInChildren<EnemySpawnPoint>(true);
            foreach(EnemySpawnPoint sp in esp)
            {
                sp.Spawn (CharacterDefs, player);
            }
        }
        if (LogicType == Type.Energy) {
            var es = transform.GetComponentsInChildren<ShipEnergyPickup>(true);
            foreach(ShipEnergyPickup sp in es)
            {
                sp.gameObject.SetActive (true);
            }
        }
        if (LogicType == Type.Health) {
            var es = transform.GetComponentsInChildren<ShipHealthPickup>(true);
            foreach(ShipHealthPickup sp in es)
            {
                sp.gameObject.SetActive (true);
            }
        }
        if (LogicType == Type.Hazards) {
            var es = transform.GetComponentsInChildren<GunnerObject>(true);
            foreach(GunnerObject sp in es)
            {
                sp.gameObject.SetActive (true);
            }
        }
        if (LogicType == Type.PathNodes) {
            // PathNodesForCharacter
            bool theFirstNode = true;
            var es = transform.GetComponentsInChildren<NodeLogic>(true);
            foreach(NodeLogic nl in es)
            {
                if (theFirstNode) {
                    theFirstNode = false;
                } else {
                    PathNodesForCharacter.AddNode (nl);
                }
            }
        }
        IsActivated = true;
    }

    public void DeactivateSection (){
        gameObject.SetActive (false);
        IsActivated = false;
    }

    /// <summary>
    /// Only Physics groups record poses; other types leave the lists empty.
    /// </summary>
    private void SetupPhysicsLists () {
        if (LogicType == Type.Physics) {
            Rigidbody[] bodies = transform.GetComponentsInChildren<Rigidbody>(true);
            foreach(Rigidbody r in bodies)
            {
                Transform t = r.transform;
                PhysicsPositions.Add (t.localPosition);
                PhysicsRotations.Add (t.localRotation);
            }
        }
    }

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }
}
