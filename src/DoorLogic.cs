/*
 * Plays the door animation on request, and Start must already have cached the Animation.
 */
using UnityEngine;

public class DoorLogic : MonoBehaviour
{
    Animation Anims;
	// Use this for initialization
	void Start ()
    {
        Anims = GetComponent<Animation>();	
	}
	
	public void OpenDoor()
    {
        Anims.Play("SamsaraDoor");
    }
}
