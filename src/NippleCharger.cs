/*
 * Runs a tap-timing meter: the arrow sweeps sideways from its start position along Curve. A tap
 * near the centre counts as a miss; otherwise it charges left or right on GameLogic. After any
 * tap, input and the arrow freeze for TapWaitTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class NippleCharger : MonoBehaviour 
{
	public FixKrytenLogic GameLogic;

	public Transform Arrow;
	public Transform Dots;

	public Image LeftBar;
	public Image RightBar;

	public float ArrowSpeed = 1.0f;
	public float InverseSpeed = 2.0f;
	public float ArrowWidth = 100;

	public AnimationCurve Curve;

	public float TapWaitTime = 1.0f;
	public float InnerRedBit = 0.06f;

	private Vector3 ArrowStartPos;

	private float ArrowTime = 0.0f;
	private float WaitTimer = 0.0f;

	// Use this for initialization
	void Start () 
	{
		ArrowStartPos = Arrow.transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{

		if(WaitTimer > 0.0f)
		{
			WaitTimer -= Time.deltaTime;
		}
		else
		{
			if(Input.GetMouseButtonDown (0))
			{
				WaitTimer = TapWaitTime;

				float dist = Mathf.Abs(Arrow.transform.position.x - ArrowStartPos.x);
				// The miss band scales with screen width: with InnerRedBit 0.06 on a
				// 1000-pixel-wide screen, taps within 60 pixels of the start are misses.
				if(dist <= InnerRedBit * Screen.width)
					UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
				else
				{
					if(Arrow.transform.position.x < ArrowStartPos.x)
						GameLogic.OnChargeLeft();
					else
						GameLogic.OnChargeRight();
				}
			}
			else
			{
				//Update the arrow till the next tap
				ArrowTime += Time.deltaTime * ArrowSpeed;
				// Wraps the time back into 0 to 1 so the curve loops.
				if(ArrowTime > 1.0f)
				{
					ArrowTime--;
				}
				
				float normalisedTime = Curve.Evaluate(ArrowTime);
				
				//Lerp against curve...
				float x_Value = ArrowWidth * Screen.width;
				Vector3 curPos = ArrowStartPos;
				curPos.x = ArrowStartPos.x + (normalisedTime * x_Value);
				Arrow.transform.position = curPos;
			}
		}
	}
}
