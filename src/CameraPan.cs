using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Spins the object around its Y axis at RotateSpeed degrees per second.
/// </summary>
public class CameraPan : MonoBehaviour
{
	public float					RotateSpeed = 1.0f;

	// Use this for initialization
	void Start () {

	}

	
	// Update is called once per frame
	void Update () {

		transform.Rotate(0.0f, RotateSpeed * Time.deltaTime, 0.0f);

	}
}
