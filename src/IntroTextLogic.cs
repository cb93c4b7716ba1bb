using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the intro screen with the current sub-game's title and, when it has stages, the one-based
/// stage number.
/// </summary>
public class IntroTextLogic : MonoBehaviour
{
    public Text TitleText;
    public Text StageText;

    // Start is called before the first frame update
    void Start()
    {
        // In case I missed adding an episode manager, it will always exist at runtime though
        if (EpisodeManager.instance)
        {
            GameDefinitions.EpisodeGameDefinition CurrentGame = EpisodeManager.instance.GetCurrentSubGame();
            TitleText.text = CurrentGame.GameTitle;

            int NumStages = CurrentGame.NumStages;

            if (NumStages > 0)
            {
                // StageIndex is zero-based, so index 0 of 3 stages reads "Stage 1 of 3".
                StageText.text = "Stage " + (EpisodeManager.instance.StageIndex + 1) + " of " + NumStages;
            }
            else
            {
                // If the next game has no stages then just hide the stage text
                StageText.gameObject.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
