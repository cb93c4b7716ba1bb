/*
 * Each LateUpdate moves this object's position and rotation a frame-time-scaled fraction toward
 * Target, so it trails behind smoothly.
 */
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{

	public Transform Target;

	public float Smooth=2.0f;
	public float RotationSmooth=10.0f;

	void LateUpdate () 
	{
		transform.position = Vector3.Lerp(transform.position, Target.position, Time.deltaTime * Smooth);
		transform.rotation = Quaternion.Lerp(transform.rotation, Target.rotation, Time.deltaTime * RotationSmooth);
	}
}
