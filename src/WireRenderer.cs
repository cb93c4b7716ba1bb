/*
 * Draws a line through PointsParent's descendant transforms in hierarchy order, and updates the
 * vertex positions each LateUpdate so the line follows them as they move.
 */
using UnityEngine;
using System.Collections.Generic;

public class WireRenderer : MonoBehaviour 
{
	public Transform PointsParent;

	private LineRenderer LineRender;
	
	List<Transform> Points = new List<Transform>();

	void Start()
	{
		LineRender = gameObject.GetComponent<LineRenderer>();
		
		bool first = true;

		// GetComponentsInChildren also returns PointsParent itself first, so the first entry is
		// skipped.
		foreach(Transform tr in PointsParent.gameObject.GetComponentsInChildren<Transform>())
		{
			if(first)
			{
				first = false;
				continue;
			}

			Points.Add(tr);

		}

		LineRender.SetVertexCount(Points.Count);
	}

	// Update is called once per frame
	void LateUpdate () 
	{
		int count=0;

		foreach(Transform pos in Points)
		{
			LineRender.SetPosition(count,pos.position);
			count++;
		}

		// The renderer is turned on only once positions have been written, so it does not show
		// before the first update.
		LineRender.enabled = true;
	}
}
