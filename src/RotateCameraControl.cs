/*
 * Turns the object from Horizontal and Vertical input. Input feeds yaw and pitch velocities that
 * carry over between frames, are capped per frame and decay over time, so the camera keeps
 * drifting for a while after input stops.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityStandardAssets.CrossPlatformInput;

// Rotations of 180 degree and higher do not behave properly because euler angles are ambiguous. Use Transform.Rotate instead.
public class RotateCameraControl : MonoBehaviour 
{

	public float Speed =50f;
	public float MaxSpeed = 1.0f;
	public float Damping = 0.8f;

	private float YawVel;
	private float PitchVel;

	// Use this for initialization
	void Start () 
	{	
		
	}

	void Update()
	{
		float cameraSpeed = Speed * Time.deltaTime;
		// MaxSpeed is in degrees per second, so this cap is the largest rotation allowed in one
		// frame.
		float maxCameraSpeed = MaxSpeed * Time.deltaTime;

		YawVel += CrossPlatformInputManager.GetAxis("Horizontal") * cameraSpeed;
		
		if(YawVel > maxCameraSpeed)
		{
			YawVel = maxCameraSpeed;
		}
		else if (YawVel < -maxCameraSpeed)
		{
			YawVel= -maxCameraSpeed;
		}

		PitchVel += CrossPlatformInputManager.GetAxis("Vertical") * cameraSpeed;
		
		if(PitchVel > maxCameraSpeed)
		{
			PitchVel = maxCameraSpeed;
		}
		else if (PitchVel < -maxCameraSpeed)
		{
			PitchVel= -maxCameraSpeed;
		}

		// Pitch is negated, so positive Vertical input rotates the object about its X axis in the
		// negative direction.
		transform.Rotate(-PitchVel, YawVel, 0.0f);

		// Raising Damping to the power of deltaTime keeps the decay independent of frame rate.
		// With Damping 0.8, a half-second frame scales velocity by about 0.894, and one second of
		// frames in total leaves 80%.
		float reduceAngle = Mathf.Pow(Damping,Time.deltaTime);

		YawVel *= reduceAngle;
		PitchVel *= reduceAngle;
	}
}
