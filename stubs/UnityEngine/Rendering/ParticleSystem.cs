// Stand-in for Unity's ParticleSystem (engine API): plain state, no particles. It counts as playing
// until duration has passed in Time.time (for ever when looping), with Unity's defaults.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;

		// Record for tests: how many times Play was called.
		public int PlayCount { get; private set; }

		bool playing;
		float startTime;

		public bool isPlaying
		{
			get { return playing && (loop || Time.time < startTime + duration); }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time;
			PlayCount++;
		}

		public void Stop()
		{
			playing = false;
		}

		// No particles are simulated, so there are none to remove.
		public void Clear()
		{
		}

		// Like Unity, the system starts whenever the object becomes active, and stops when it goes inactive.
		void OnEnable()
		{
			if (playOnAwake)
			{
				Play();
			}
		}

		void OnDisable()
		{
			Stop();
		}
	}
}
