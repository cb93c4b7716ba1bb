using UnityEngine;
using UnityEngine.UI;

public class GunHUD : MonoBehaviour 
{
	public Text HealthText;
	public Image GunFill;
	public int MaxHealth = 100;
	
	public void SetHealth(int value)
	{
		// Negative health is shown as zero and gives an empty bar.
		if (value < 0)
		{
			value = 0;
		}
	
		HealthText.text = "" + value;
		// Fill is value over MaxHealth; e.g. 25 of 100 gives 0.25.
		GunFill.fillAmount = (float)value / (float)MaxHealth;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
