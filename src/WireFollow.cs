/*
 * Keeps the starting offset from Target and eases toward Target plus that offset each LateUpdate.
 */
using UnityEngine;

public class WireFollow : MonoBehaviour
{

	public Transform Target;

	private Vector3 Offset;

	public float Smooth=2.0f;

	void Start()
	{
		Offset = transform.position - Target.position;
	}

	void LateUpdate () 
	{
		transform.position = Vector3.Lerp(transform.position, Target.position + Offset , Time.deltaTime * Smooth);
	}
}
