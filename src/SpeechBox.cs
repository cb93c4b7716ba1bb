/*
 * Types a line of speech one character at a time using real time, so it ignores the game's time
 * scale. A continue press can skip to the full text, and IsReady reports when typing has ended.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeechBox : MonoBehaviour {
	
	public float TypeSpeed = 0.02f;
	public string SpeechText = "this is a test";
	public Text TheText;
	public AudioSource TextTyping;
	public AudioSource TextSkipped;
	public Image Character;
	
	//State vars
	bool IsTyping = false;
	bool CancelTyping = false;
	int Letter = 0;
	string Text;
	float Timer;
	/// <summary>
	/// Holds the real-time reading from the previous frame. Timer is reduced by the difference each
	/// typing frame.
	/// </summary>
	float LastRealtime = 0;
	
	public void SetText(string text)
	{
		SpeechText = text;		
		IsTyping = false;
		CancelTyping = false;
		TextTyping.Play();
		Letter = 0;
		TheText.text = string.Empty;
		IsTyping = true;
		CancelTyping = false;	
		Text = SpeechText;
		Timer = 0;
		// Resetting this stops time that passed before the call from being subtracted on the first
		// frame.
		LastRealtime = Time.realtimeSinceStartup;
	}
	
	
	public void SetCharacter(Sprite sprite)
	{
		if(Character != null && sprite != null)
		{
			Character.sprite = sprite;
		}
	}

	public bool IsReady()
	{
		// IsReady turns true only after Update's else branch has finished or cancelled the typing.
		if(IsTyping)
		{
			return false;
		}
		
		return true;
	}
	
	public bool OnPressContinue()
	{
		// The first press during typing only requests a skip and returns false. A press after
		// that, or when nothing is typing, returns true.
		if(IsTyping && !CancelTyping)
		{
			CancelTyping = true;
			TextSkipped.Play();
		}
		else
		{
			return true;
		}		
		return false;
	}

	// Use this for initialization
	void Start () 
	{		
	}
	
	// Update is called once per frame
	void Update () 
	{		
		if(IsTyping && !CancelTyping && Letter < (Text.Length-1))
		{
			// Characters from position Letter onward are hidden, so each step reveals one more
			// character.
			Timer -= (Time.realtimeSinceStartup - LastRealtime);
			if(Timer <= 0)
			{
				//We need to do this silly colour thing because once the letter is shown the text orders itself differently				
				string TypedText = Text;
				TypedText = TypedText.Insert(Letter, "<color=#00000000>");
				TypedText = TypedText + "</color>";
				TheText.text = TypedText;
				float newDelay = TypeSpeed;
				// Lengthens the pause after punctuation. At the default 0.02 s, a full stop waits
				// 0.12 s and a comma waits 0.08 s.
				if(Text[Letter] == '.')
				{
					newDelay = TypeSpeed * 6;
				}
				if(Text[Letter] == ',')
				{
					newDelay = TypeSpeed * 4;
				}
				Letter = Letter + 1;
				Timer = newDelay;
			}
			LastRealtime = Time.realtimeSinceStartup;
		}		
		else
		{
			// This branch runs every frame while idle, re-setting the full text and stopping the
			// typing sound.
			TheText.text = Text;
			IsTyping = false;
			CancelTyping = false;
			TextTyping.Stop();
		}
	}
}
