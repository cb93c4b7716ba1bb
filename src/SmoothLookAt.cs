/*
 * Each LateUpdate turns this object part of the way toward facing Target, with Smooth setting how
 * fast.
 */
using UnityEngine;

public class SmoothLookAt : MonoBehaviour 
{
	public Transform Target;

	public float Smooth=4.0f;
	
	// Update is called once per frame
	void LateUpdate () 
	{
		Quaternion targetRotation = Quaternion.LookRotation (Target.position - transform.position);
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Smooth * Time.deltaTime);
	}
}
