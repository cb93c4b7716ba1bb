// Stand-in for Unity's AnimationCurve and Keyframe (engine animation data): real Hermite evaluation, clamped ends.
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		Keyframe[] k;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])k.Clone(); }
			set
			{
				k = (Keyframe[])(value ?? new Keyframe[0]).Clone();
				Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return k.Length; } }

		// Straight line: tangents set to the slope (Keyframe(t, v) alone has flat tangents, as in Unity).
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}

		public float Evaluate(float time)
		{
			if (k.Length == 0)
			{
				return 0f;
			}
			// Outside the keys, the end values always hold in this stub, which has no preWrapMode
			// or postWrapMode to loop or ping-pong as Unity's curve can.
			if (time <= k[0].time)
			{
				return k[0].value;
			}
			int n = k.Length - 1;
			if (time >= k[n].time)
			{
				return k[n].value;
			}
			int i = 0;
			while (time > k[i + 1].time)
			{
				i++;
			}
			Keyframe a = k[i], b = k[i + 1];
			float dt = b.time - a.time;
			float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
				+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}
	}
}
