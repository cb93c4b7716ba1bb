/*
 * Scene singleton that places the explosion prefab at an object's position and removes it once its
 * particle duration has passed.
 */
using UnityEngine;

public class ExplosionManager : MonoBehaviour {

	public ExplosionDefinitions ExplosionDefs;

	public static ExplosionManager instance { get; private set; }

	public void DoExplosion(Transform obj)
	{
		Transform particleInst = Instantiate (ExplosionDefs.ExplosionParticles);

		particleInst.position = obj.position;

		// The lifetime is read from the prefab's own ParticleSystem, which therefore must be on
		// its root.
		Destroy (particleInst.gameObject, ExplosionDefs.ExplosionParticles.GetComponent<ParticleSystem>().duration);

	}

	void Awake()
	{
		instance = this;
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
