/*
 * Holds whether the on-screen left and right buttons are held down. Press and release callbacks
 * set the flags, and other code polls them through the static instance set in Awake.
 */
using UnityEngine;

public class LeftRightButtonControls : MonoBehaviour {

	public bool IsLeftPressed = false;
	public bool IsRightPressed = false;

	public void OnPressedLeft()
	{		
		IsLeftPressed = true;
	}

	public void OnReleasedLeft()
	{		
		IsLeftPressed = false;
	}

	public void OnPressedRight()
	{		
		IsRightPressed = true;
	}

	public void OnReleasedRight()
	{		
		IsRightPressed = false;
	}

	
	// Static singleton property
    public static LeftRightButtonControls instance { get; private set; }

	// Use this for initialization
	void Awake () 
	{
		// Each Awake overwrites the instance, so the most recently woken copy is the one that gets
		// polled.
		instance = this;
	}
	
	
}
