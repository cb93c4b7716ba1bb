// Stand-in for the explosion effects asset's ExplosionsLightCurves: drives its Light's intensity along LightCurve
// over GraduateTime seconds; Reset() starts the curve again.
using UnityEngine;

public class ExplosionsLightCurves : MonoBehaviour
{
	public AnimationCurve LightCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
	public float GraduateTime = 1f;
	public float MultiplierIntensity = 1f;

	Light lightSource;
	float startTime;

	void Awake()
	{
		lightSource = GetComponent<Light>();
	}

	void OnEnable()
	{
		Reset();
	}

	public void Reset()
	{
		startTime = Time.time;
		Update();
	}

	void Update()
	{
		if (lightSource != null)
		{
			float t = GraduateTime > 0f ? (Time.time - startTime) / GraduateTime : 1f;
			lightSource.intensity = LightCurve.Evaluate(t) * MultiplierIntensity;
		}
	}
}
