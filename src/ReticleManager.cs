using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts a reticle over each registered target while the target is on screen: asteroids get the
/// Normal reticle and enemy guns the GunPlacement one. The reticles are made as children of this
/// object (a screen-space canvas), placed at the target's screen position every frame.
/// </summary>
public class ReticleManager : MonoBehaviour
{
	public enum ReticleType
	{
		Normal,
		GunPlacement,
	}

	public Transform NormalReticlePrefab;
	public Transform GunPlacementReticlePrefab;

	public static ReticleManager instance { get; private set; }

	class Reticle
	{
		public int Handle;
		public Transform Target;
		public Transform Marker;
	}

	private List<Reticle> Reticles = new List<Reticle>();
	// Handles start at 1, so an unset handle of 0 unregisters nothing.
	private int NextHandle = 1;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Returns the handle the caller passes to UnregisterReticle when the target goes.
	/// </summary>
	public int RegisterReticle(Transform target, ReticleType type)
	{
		Transform prefab = (type == ReticleType.GunPlacement) ? GunPlacementReticlePrefab : NormalReticlePrefab;

		Reticle reticle = new Reticle();
		reticle.Handle = NextHandle++;
		reticle.Target = target;
		reticle.Marker = Instantiate(prefab, transform);
		// Shown by LateUpdate once the target is known to be on screen.
		reticle.Marker.gameObject.SetActive(false);
		Reticles.Add(reticle);

		return reticle.Handle;
	}

	public void UnregisterReticle(int handle)
	{
		for (int i = Reticles.Count - 1; i >= 0; i--)
		{
			if (Reticles[i].Handle == handle)
			{
				Destroy(Reticles[i].Marker.gameObject);
				Reticles.RemoveAt(i);
			}
		}
	}

	void LateUpdate()
	{
		for (int i = Reticles.Count - 1; i >= 0; i--)
		{
			Reticle reticle = Reticles[i];

			// A target destroyed without unregistering takes its reticle with it.
			if (reticle.Target == null)
			{
				Destroy(reticle.Marker.gameObject);
				Reticles.RemoveAt(i);
				continue;
			}

			Vector3 screenPos = Camera.main.WorldToScreenPoint(reticle.Target.position);

			// Negative z means behind the camera.
			bool onScreen = (screenPos.z >= 0f) && (screenPos.x >= 0f) && (screenPos.x <= Screen.width) && (screenPos.y >= 0f) && (screenPos.y <= Screen.height);
			// Hidden targets (deactivated rather than destroyed) show no reticle either.
			onScreen = onScreen && reticle.Target.gameObject.activeInHierarchy;

			reticle.Marker.gameObject.SetActive(onScreen);
			if (onScreen)
			{
				reticle.Marker.position = new Vector3(screenPos.x, screenPos.y, 0f);
			}
		}
	}
}
