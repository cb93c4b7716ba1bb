/*
 * A draggable clamp that follows the mouse in world space while dragged. On release it snaps onto
 * the connector if its clamp point is within DistCheck, then locks, plays the shut animation and
 * reports to the Kryten logic. Each frame, the top chain is pinned to the rope point.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClampLogic : MonoBehaviour 
{
	public Transform NippleConnector;
	public Transform ClampPoint;
	public Transform TopChain;
	public Transform RopePoint;
	public Transform NippleParticles;
	public FixKrytenLogic KrytenLogic;
	public float DistCheck = 0.1f;
	private Vector3 LastPos;
	private bool Connected;
	private Animation Anim;
	private Vector3 ClampOffset;

	// Use this for initialization
	void Start () 
	{
		Anim = GetComponent<Animation>();
		// Stores the offset from the pivot to the clamp point, so snapping places the clamp point,
		// not the pivot, on the connector.
		ClampOffset = ClampPoint.position - this.transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		TopChain.position = RopePoint.position;
	}

	public void OnStartDrag()
	{
		LastPos = MouseToScreenCanvas(Input.mousePosition);
	}
	public void OnDrag()
	{
		if(!Connected)
		{
			Vector3 loc = MouseToScreenCanvas(Input.mousePosition);
			// Moves by the change since the last event, so the clamp keeps its offset from the
			// cursor instead of jumping to it.
			Vector3 delta = loc - LastPos;
			this.transform.position = this.transform.position + delta;
			LastPos = MouseToScreenCanvas(Input.mousePosition);
		}
	}
	public void OnEndDrag()
	{
		if(!Connected)
		{
			float dist = Vector3.Distance(ClampPoint.position, NippleConnector.position);
			if(dist <= DistCheck)
			{
				Debug.Log("Clamp & Nipple attached!");
				// The snap keeps the current z, so the clamp stays on its depth plane.
				Vector3 pos = NippleConnector.position - ClampOffset;
				pos.z = this.transform.position.z;
				this.transform.position = pos;
				Connected = true;
				Anim.Play("BlackClampShut");
				KrytenLogic.ClampedNipple(0);

			}
		}
	}

	public void DoSparks()
	{
		NippleParticles.gameObject.SetActive(true);
	}

	/// <summary>
	/// Reads the mouse itself and projects it from the main camera at depth 20, so drag deltas are
	/// world units on that plane.
	/// </summary>
	Vector3 MouseToScreenCanvas(Vector3 pos)
	{
		pos = Input.mousePosition;
		pos.z = 20f;
		return Camera.main.ScreenToWorldPoint(pos);
	}
}
