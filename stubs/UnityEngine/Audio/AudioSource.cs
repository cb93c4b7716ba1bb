// Stand-in for Unity's AudioSource (engine API): plain state, no sound. A clip counts as playing
// until its length has passed in Time.time; the last clip played is kept so tests can see it.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool ignoreListenerPause { get; set; }

		// Record for tests: the last clip started by Play or PlayOneShot, and how many were started.
		public AudioClip LastPlayed { get; private set; }
		public int PlayCount { get; private set; }

		bool clipPlaying;
		float clipEnd;
		float oneShotEnd = float.MinValue;

		public bool isPlaying
		{
			get
			{
				return (clipPlaying && (loop || Time.time < clipEnd)) || Time.time < oneShotEnd;
			}
		}

		public void Play()
		{
			if (clip == null)
			{
				return;
			}
			clipPlaying = true;
			clipEnd = Time.time + clip.length;
			Record(clip);
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			if (oneShot == null)
			{
				return;
			}
			oneShotEnd = Mathf.Max(oneShotEnd, Time.time + oneShot.length);
			Record(oneShot);
		}

		public void Stop()
		{
			clipPlaying = false;
			oneShotEnd = float.MinValue;
		}

		void Record(AudioClip played)
		{
			LastPlayed = played;
			PlayCount++;
		}

		// Like Unity, the clip starts whenever the object becomes active, and stops when it goes inactive.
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
