/*
 * Asset holding the particle prefab that ExplosionManager spawns.
 */
using UnityEngine;

[CreateAssetMenu]
public class ExplosionDefinitions : ScriptableObject {

	public Transform ExplosionParticles;
}
