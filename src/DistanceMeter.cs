/*
 * Moves a marker dot along a straight line from where it first sits toward a destination
 * transform, according to a progress fraction.
 */
using UnityEngine;

public class DistanceMeter : MonoBehaviour {

	public Transform Dot;
	public Transform Destination;
	Vector3 StartPos;
	Vector3 EndPos;
	float StartY;
	bool DotsInitialised = false;
		
	public void SetProgress(float progress)
	{
		// Both end points are captured on the first SetProgress call, not at startup. Moving Dot
		// before that call moves the start of the line.
		if(!DotsInitialised)
		{
			InitialiseDots();
		}
		
		// Values outside 0–1 pin the dot to an end. For example, 0.25 places it a quarter of the
		// way along.
		progress = Mathf.Clamp(progress, 0,1);
		Dot.position = Vector3.Lerp(StartPos, EndPos, progress);
	}
	
	void InitialiseDots()
	{
		StartPos = Dot.position;
		EndPos = Destination.position;
		DotsInitialised = true;
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	// Update is called once per frame
	void Update () 
	{	
	
	}
}
