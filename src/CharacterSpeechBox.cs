/*
 * A speech box view that sets its text and plays the opening animation, and swaps the portrait
 * only when a sprite is given. Awake caches the Animation so SetText works before Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterSpeechBox : MonoBehaviour
{
	public Text SpeechText;
	public Image Character;
	private Animation Anims;

	public void SetText(string text)
	{
		SpeechText.text = text;
		Anims.Play("SpeechBoxOpen");
	}

	public void SetCharacter(Sprite image)
	{
		if(image != null)
		{
			Character.sprite = image;
		}
	}
	void Awake ()
	{
		Anims = GetComponent<Animation>();	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
