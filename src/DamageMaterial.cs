/*
 * Flashes a material's ColourAdd toward the damage colour when hit, fading in over DamageFadeTime
 * and back out over the same time. Reset caches the material instance from the mesh or skinned
 * renderer, along with its normal colour. Reset also replaces DamageColor with the game
 * definitions' colour.
 */
using UnityEngine;

public class DamageMaterial : MonoBehaviour
{
	public GameDefinitions GameDefs;
	public Transform MaterialObject;
	public Color DamageColor;
	private Color NormalColor;
	private Material MaterialInst;

	private float Timer;
	private bool FadeIn;
	// Use this for initialization
	void Start ()
	{
		Reset();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Timer > 0f)
		{
			Timer -= Time.deltaTime;
			// Ratio falls from 1 to 0, and fade-in inverts it. With DamageFadeTime 0.5 and Timer
			// 0.4, the ratio is 0.8, giving a damage weight of 0.2 while fading in and 0.8 while
			// fading out.
			float ratio = Timer / GameDefs.DamageFadeTime;
			if(Timer <= 0f)
			{
				ratio = 0f;
				if(FadeIn)
				{
					Timer = GameDefs.DamageFadeTime;
					FadeIn = false;
					ratio = 1f - ratio;
				}
			}

			if(FadeIn)
			{
				ratio = 1f - ratio;
			}
			Color col =  Color.Lerp(NormalColor, DamageColor, ratio);
			MaterialInst.SetColor("ColourAdd", col);
		}
	}

	public void TakeDamage(float amount)
	{
		// Hits during the fade-in are ignored. A hit during the fade-out jumps to the full damage
		// colour and restarts the fade-out.
		if(FadeIn)
		{
			return;
		}

		if(Timer > 0f)
		{
			Timer = GameDefs.DamageFadeTime;
			MaterialInst.SetColor("ColourAdd", DamageColor);
		}
		else
		{
			FadeIn = true;
			Timer = GameDefs.DamageFadeTime;
		}
	}

	public void Reset()
	{
		MeshRenderer rend = MaterialObject.GetComponent<MeshRenderer>();
		if(rend)
		{
			MaterialInst = rend.material;
		}
		else
		{
			SkinnedMeshRenderer skin = MaterialObject.GetComponent<SkinnedMeshRenderer>();
			MaterialInst = skin.material;
		}
		NormalColor = MaterialInst.GetColor("ColourAdd");
		DamageColor = GameDefs.DamageColour;
	}
}
