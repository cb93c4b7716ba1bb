/*
 * Shows a cut-scene character image whose on-screen height stays fixed while its width follows
 * each new sprite. Awake reads that height from the sprite the Image starts with, and SetCharacter
 * uses it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutSceneCharacter : MonoBehaviour {

	public CommonDefs.CharacterName CurrentCharacter;
	public Image ImageComp;	
	public Sprite CharacterSprite;

	float CharacterHeight;
	RectTransform RectTrans;
	
	public void SetCharacter(Sprite sprite)
	{		 
	 	CharacterSprite = sprite;
		ImageComp.sprite = sprite;
		Rect rc = sprite.rect;
		float widthHeightRatio = rc.width / rc.height;
		// Keeps the reference height and scales the width by the sprite's aspect ratio. For
		// example, a 200x400 sprite with a reference height of 300 gives a size of 150x300.
		RectTrans.sizeDelta = new Vector2(CharacterHeight * widthHeightRatio, CharacterHeight);			
	}
	
	// Use this for initialization
	void Awake () 
	{
		ImageComp = GetComponent<Image>();
		RectTrans = GetComponent<RectTransform>();
		Rect rc = ImageComp.sprite.rect;
		CharacterHeight = rc.height;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
