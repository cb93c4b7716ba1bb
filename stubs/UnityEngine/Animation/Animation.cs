// Stand-in for Unity's legacy Animation component (engine API): plain state, nothing is animated.
// A clip counts as playing until its length has passed in Time.time; the last clip played is kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;

		// Record for tests: the last clip started and how many were started.
		public AnimationClip LastPlayed { get; private set; }
		public int PlayCount { get; private set; }

		Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		AnimationClip playing;
		float startTime;

		public bool isPlaying
		{
			get { return playing != null && Time.time < startTime + playing.length; }
		}

		public void AddClip(AnimationClip newClip, string newName)
		{
			clips[newName] = newClip;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationClip found;
			return clips.TryGetValue(name, out found) ? found : null;
		}

		public bool Play()
		{
			return Play(clip);
		}

		public bool Play(string animation)
		{
			return Play(GetClip(animation));
		}

		bool Play(AnimationClip toPlay)
		{
			if (toPlay == null)
			{
				return false;
			}
			playing = toPlay;
			startTime = Time.time;
			LastPlayed = toPlay;
			PlayCount++;
			return true;
		}

		public void Stop()
		{
			playing = null;
		}

		public void Rewind()
		{
			startTime = Time.time;
		}

		// Like Unity, the default clip plays on start unless playAutomatically was turned off first.
		void Start()
		{
			if (playAutomatically)
			{
				Play();
			}
		}
	}
}
