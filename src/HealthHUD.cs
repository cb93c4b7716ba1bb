/*
 * Displays health as a number and a fill fraction, and displays energy as a number. StartHealth
 * sets the maximum that later UpdateHealth calls divide by.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthHUD : MonoBehaviour {

	public Text HealthText;
	public Image CrossFill;
	public Sprite EyeballSprite;
	public Sprite EyeballBaseSprite;
	public Text EnergyText;

	int MaxHealth = 100;
	int Health = 100;

	public void UseEyeball(bool onOff)
	{
		// Only true swaps the sprites. Passing false leaves the current sprites in place.
		if(onOff)
		{
			CrossFill.sprite = EyeballSprite;
			Image img = GetComponent<Image>();
			img.sprite = EyeballBaseSprite;
		}
	}
	
	public void StartHealth(int amount)
	{
		MaxHealth = amount;
		UpdateHealth(amount);
	}
		
	public void UpdateHealth(int amount)
	{
		Health =amount;
		if(Health < 0)
		{
			Health = 0;
		}
		HealthText.text = "" + Health;		
		// Negative health is shown as 0. For example, after StartHealth(80), UpdateHealth(20)
		// fills a quarter.
		CrossFill.fillAmount = Health/(float)MaxHealth;
	}
	
	public void UpdateEnergy(int amount)
	{
		EnergyText.text = "" + amount;		
	}

	// Use this for initialization
	void Start () 
	{
		EnergyText.text = "0";
	}
	
}
