// Stand-in for the PathMagic asset's path component (Jacovone.PathMagic): a polyline through Waypoints in the
// object's local space. While playing it moves currentPos (0..1) at velocity units per second and puts Target there.
using UnityEngine;

namespace Jacovone
{
	public class PathMagic : MonoBehaviour
	{
		// Host-settable: the path's points, in this object's local space.
		public Vector3[] Waypoints = new Vector3[0];
		public Transform Target;
		public float velocity = 1f;
		public bool loop = true;
		public bool playOnStart = true;
		public float currentPos;

		public bool IsPlaying { get; private set; }

		public float TotalDistance
		{
			get
			{
				float total = 0f;
				for (int i = 1; i < PointCount(); i++)
				{
					total += Vector3.Distance(Point(i - 1), Point(i));
				}
				return total;
			}
		}

		public void Play()
		{
			IsPlaying = true;
		}

		public void Pause()
		{
			IsPlaying = false;
		}

		void Start()
		{
			if (playOnStart)
			{
				Play();
			}
			UpdateTarget();
		}

		void Update()
		{
			float total = TotalDistance;
			if (IsPlaying && total > 0f)
			{
				currentPos += velocity * Time.deltaTime / total;
				if (loop)
				{
					currentPos -= Mathf.Floor(currentPos);
				}
				else if (currentPos >= 1f)
				{
					currentPos = 1f;
					IsPlaying = false;
				}
			}
			UpdateTarget();
		}

		void UpdateTarget()
		{
			if (Target != null)
			{
				Target.position = transform.TransformPoint(computePositionAtPos(currentPos));
			}
		}

		// The local-space point at pos (0 = first waypoint, 1 = end), by distance along the path.
		public Vector3 computePositionAtPos(float pos)
		{
			if (Waypoints == null || Waypoints.Length == 0)
			{
				return Vector3.zero;
			}
			float left = Mathf.Clamp01(pos) * TotalDistance;
			for (int i = 1; i < PointCount(); i++)
			{
				Vector3 a = Point(i - 1), b = Point(i);
				float length = Vector3.Distance(a, b);
				if (left <= length && length > 0f)
				{
					return Vector3.Lerp(a, b, left / length);
				}
				left -= length;
			}
			return Point(PointCount() - 1);
		}

		// A looping path closes back to its first waypoint.
		int PointCount()
		{
			return Waypoints.Length + (loop && Waypoints.Length > 1 ? 1 : 0);
		}

		Vector3 Point(int i)
		{
			return Waypoints[i % Waypoints.Length];
		}
	}
}
