using UnityEngine;

public class LoopParticles : MonoBehaviour {

	public ParticleSystem Particles;
	public ExplosionsLightCurves ParticleLight;

	public float LoopTime=5.0f;
	private float Timer = 0.0f;

	// Use this for initialization
	void Start () {

		// Starts a full LoopTime before the first restart.
		Timer = LoopTime;
		
	}
	
	// Update is called once per frame
	void Update () {
	
		Timer -= Time.deltaTime;

		if(Timer < 0.0f)
		{
			// Clear first so particles from the last cycle do not carry over.
			Particles.Clear();
			Particles.Play();
			ParticleLight.Reset();
			// The timer resets to LoopTime instead of keeping the overshoot, so each cycle can run
			// up to one frame long.
			Timer = LoopTime;
		}
	}
}
