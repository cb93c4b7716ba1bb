/*
 * When the player enters this trigger, the explore-ship logic, if present, is told to turn its
 * camera to this object's rotation.
 */
using UnityEngine;

public class CameraRotationPoint : MonoBehaviour 
{

	void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player"))
		{
			Debug.Log("Rotate Cam");
            if (ExploreShipLogic.instance)
			{
				Debug.Log("Rotate Target Cam");
       	 		ExploreShipLogic.instance.SetCameraTargetRotation(this.transform.rotation);
			}
		}
	}
}
