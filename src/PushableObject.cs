using UnityEngine;

public class PushableObject : MonoBehaviour {
	public GameDefinitions GameDefs;
	Rigidbody Physics;

	// Use this for initialization
	void Start () {
		// Needs a Rigidbody on the same object. Angular drag is half the linear drag, so 2 gives
		// 1.
		Physics = GetComponent<Rigidbody>();
		Physics.drag = GameDefs.PushableDrag;
		Physics.mass = GameDefs.PushableMass;
		Physics.angularDrag = GameDefs.PushableDrag * 0.5f;
	}
	
	// Update is called once per frame
	void Update () {
	}
}
