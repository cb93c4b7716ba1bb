using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Draws a full-screen texture with OnGUI and fades it between clear and black around scene loads.
/// </summary>
public class ScreenFader : MonoBehaviour {
	
	// Fader to fade the screen in and out
	public Texture2D FadeTexture;	
	Color FadeCol;
	public float fadeSpeed = 1.0f;
	/// <summary>
	/// A low GUI depth draws it above other OnGUI content.
	/// </summary>
	int DrawDepth = -1000;
		
	public bool sceneStarting = true; 
	
	void OnGUI()
	{
		// If the texture is fully transparent then don't bother drawing it
        if(FadeCol.a > 0)
		{
			GUI.color = FadeCol;
			// Set the depth so it's on top of everything
			GUI.depth = DrawDepth;
			// Draw the texture to fill the entire screen area
			GUI.DrawTexture (new Rect (0,0, Screen.width,Screen.height), FadeTexture, ScaleMode.StretchToFill);
		}			
	}
	
	void Update ()
	{
        // If the scene is starting...
        if (sceneStarting)
		{
			// ... fade it up
            StartScene();
		}		
	}
	
	void FadeToClear ()
	{
		// Lerp the colour of the texture between itself and transparent.
		FadeCol = Color.Lerp(FadeCol, Color.clear, fadeSpeed * Time.deltaTime);
	}
	
	
	void FadeToBlack ()
	{
		// Lerp the colour of the texture between itself and black.
		FadeCol = Color.Lerp(FadeCol, Color.black, fadeSpeed * Time.deltaTime);
	}
		
    public void StartScene()
    {
        FadeToClear();

        // If the screen is almost transparent...
        if (FadeCol.a <= 0.05f)
        {
            // ... set the colour to clear and stop fading.
            FadeCol = Color.clear;
            sceneStarting = false;
        }
    }

	public IEnumerator EndSceneRoutine(string SceneName)
	{
		while (true)
		{	
			// Start fading towards black.
			FadeToBlack();			
			
			// If the screen is near black...
			if (FadeCol.a >= 0.95f)
			{
				// ... load the level.
				SceneManager.LoadScene(SceneName);
				// Set after the load so the next scene starts by fading back in.
				sceneStarting = true;
				yield break;
			}		
			yield return null;
		}
	}

	public void LoadScene(string SceneName) 
	{
		Debug.Log("Loading Scene "+SceneName);
		// Stops any fade-in in progress so it does not fight the fade-out.
		sceneStarting = false;
		StartCoroutine("EndSceneRoutine", SceneName);
        
	}

}
