/*
 * Asset holding space box tint colours and per-location backgrounds. SetRandomSpaceBox picks a
 * tint by episode, not at random, and writes it to the shared SpaceBoxMaterial's _Tint, so every
 * renderer using that material changes.
 */
using UnityEngine;

[CreateAssetMenu]
public class ThemeDefinitions : ScriptableObject
{
    [System.Serializable]
    public struct SpaceBoxDefinition
    {
        public Color SpaceBoxColour;
    }

    public SpaceBoxDefinition[] SpaceBoxes;

    public Material SpaceBoxMaterial;

    [System.Serializable]
    public struct BackgroundDefinition
    {
        public CommonDefs.Location Name;

        public Texture Texture;

        public AudioClip BackgroundAudio;
    }

    public BackgroundDefinition[] Backgrounds;

    public Texture GetBackgroundTexture(CommonDefs.Location location)
    {
        foreach (BackgroundDefinition definition in Backgrounds)
        {
            if (definition.Name == location)
            {
                return definition.Texture;
            }
        }

        Debug.Log("Couldn't find the background for the location...");
        // An unknown location falls back to the first background, so Backgrounds needs at least
        // one entry.
        return Backgrounds[0].Texture;
    }

    public void SetSpaceBox(int index)
    {
        SpaceBoxDefinition box = SpaceBoxes[index];
        SpaceBoxMaterial.SetColor("_Tint", box.SpaceBoxColour);
    }

    public void SetRandomSpaceBox()
    {
        // Episode index 0 uses entry 1, and entry 1 is also used without an EpisodeManager, so
        // SpaceBoxes needs one more entry than there are episodes.
        int ColourIndex = 1;
        if (EpisodeManager.instance)
        {
            ColourIndex = EpisodeManager.instance.EpisodeIndex + 1;
        }

        SetSpaceBox(ColourIndex);
    }

    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
	
    }
}
