using UnityEngine;
using UnityEngine.UI;

public class TutorialBox : MonoBehaviour {


	public Text TutorialText;
	/// <summary>
	/// Seconds left before the box destroys itself; uses scaled time, so it stays up while the game
	/// is paused.
	/// </summary>
	public float Timer = 1;

	public void SetTutorialText(string text, float time)
	{
		TutorialText.text = text;
		Timer = time;
	}
	
	// Use this for initialization
	void Start () 
	{		
		
	}

	// Update is called once per frame
	void Update () 
	{
		Timer -= Time.deltaTime;
		if(Timer <= 0)
		{
			Destroy(this.gameObject);
		}
	}
}
