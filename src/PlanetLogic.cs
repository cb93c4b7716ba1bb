using UnityEngine;

public class PlanetLogic : MonoBehaviour 
{
	private Transform theCamera;
	private Vector3 Offset;

	// Use this for initialization
	void Start () 
	{
		theCamera = Camera.main.transform;
		// Keeps the start offset so the backdrop follows the camera position but not its rotation.
		Offset = transform.position - theCamera.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.position = theCamera.position + Offset;

	}
}
