using UnityEngine;

/// <summary>
/// Copies the main camera's rotation each frame so the object faces the same way the camera does.
/// </summary>
public class Billboard : MonoBehaviour
{
    private Transform CameraTrans;

    // Use this for initialization
    void Start ()
    {
        // Camera.main is read once, so a later camera change is not followed.
        CameraTrans = Camera.main.transform;
    }
    
    // Update is called once per frame
    void Update ()
    {
	    transform.rotation = CameraTrans.rotation;
	}
}
