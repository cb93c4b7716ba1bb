/*
 * Moves one spawned wave object in a straight line and spins it if it is a hazard. It removes
 * itself after a distance-based timeout, and reports contact with the player to the stage logic
 * before destroying itself.
 */
using UnityEngine;

public class PodWaveObject : MonoBehaviour {
	public float RotationAmount = 10f;
	private Vector3 RandomRotation;
	
	private PodRemoteLogic GameLogic;
	
	float Speed = 0.5f;
	float Timer;
	
	WaveManager.WaveType Type;
	
	Vector3 StartPos;
	Vector3 Velocity;

	bool Spawned = false;

	// Use this for initialization
	void Start () {
		// Each axis gets a rate between -RotationAmount and RotationAmount degrees per second.
		RandomRotation = new Vector3(-1f + Random.value*2f, -1f + Random.value*2f, -1f + Random.value*2f) * RotationAmount;
		GameLogic = PodRemoteLogic.instance;
	}
	
	public void Spawn (WaveManager.WaveType type, Vector3 start, Vector3 vel, float timeOut, float scale) {
		Type = type;
		StartPos = start;	
		Velocity = vel;
		Timer = timeOut;
		
		transform.position = StartPos;
		transform.localScale = new Vector3(scale, scale, scale);
		
		Spawned = true;
	}
	
	void Update () {		
		// Nothing moves until Spawn has set the position, velocity and timeout.
		if (Spawned) {
			transform.position += Velocity * Time.deltaTime;
			
			if (Type == WaveManager.WaveType.Hazard) {
				transform.Rotate(RandomRotation * Time.deltaTime);
			}
			
			// A timeout of -1 disables expiry. Otherwise it counts down by the pod's travel each
			// frame, so a timeout of 4 with the pod moving 0.5 per frame expires after 8 frames.
			// It stops counting while the stage is over.
			if (Timer != -1f) {
				Timer -= GameLogic.DeltaDistance;
				if (Timer <= 0) {
					KillObject();
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider other) {
		if (other.CompareTag("Player")) {
			switch (Type) {
				case WaveManager.WaveType.Energy:
					GameLogic.RegisterEnergyCollect(transform);
					break;
				case WaveManager.WaveType.Health:
					GameLogic.RegisterHealthCollect(transform);
					break;
				// Any type other than Energy and Health counts as a damaging hit.
				default:
					GameLogic.RegisterHit(transform);
					break;	
			}
			
			KillObject();
		}
	}
	
	public void KillObject() {
		Destroy(gameObject);
	}
}
