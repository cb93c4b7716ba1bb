/*
 * A scene-wide instance that shows the episode intro text on the HUD and gates gameplay. CanUpdate
 * returns false while a blocking dialogue, a tutorial lock, an ended ship exploration or a logon
 * quiz is active. Fail and results screens are requested with a two-second delay. The delay only
 * counts down while CanUpdate holds, so dialogue also stalls it.
 */
using UnityEngine;

public class CommonGameLogic : MonoBehaviour
{
    public static CommonGameLogic instance { get; private set; }
    private const float EndScreenWaitTime = 2f;
    public GameDefinitions GameDefs;
    private RectTransform IntroText;
    public Transform HUDCanvas;
    public TutorialHUD TutorialInstructions;
    private float FailScreenWait;
    private float SuccessScreenWait;

    public bool CanUpdate()
    {
        if (CharacterTextBox.instance && CharacterTextBox.instance.IsActivated())
        {
            return false;
        }

        if (TutorialInstructions != null && !TutorialInstructions.AllowControls())
        {
            return false;
        }

        if (ExploreShipLogic.instance && ExploreShipLogic.instance.HasEnded)
        {
            return false;
        }

        if (LogonQuestionsLogic.instance && LogonQuestionsLogic.instance.IsActive())
        {
            return false;
        }

        return true;
    }

    public void ShowFailScreen()
    {
        FailScreenWait = EndScreenWaitTime;
    }

    public void ShowResultsScreen()
    {
        SuccessScreenWait = EndScreenWaitTime;
    }

    // Use this for initialization
    void Awake()
    {
        // Assigned in Awake, so other scripts can find it during their Start.
        instance = this;        
    }

    // Use this for initialization
    void Start ()
    {
        if(EpisodeManager.instance)
        {
            // The intro prefab goes under the HUD canvas, is centred horizontally and is given
            // unit scale.
            IntroText = Instantiate(EpisodeManager.instance.Games.GameIntroTextPrefab, HUDCanvas) as RectTransform;
            IntroText.gameObject.SetActive(true);
            Vector3 pos = IntroText.localPosition;
            pos.x = 0;
            IntroText.localPosition = pos;
            IntroText.localScale = Vector3.one;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (!CanUpdate())
        {
            return;
        }

	    // Each countdown fires once, on the frame it crosses zero, and afterwards stays at or
	    // below zero. If both screens are requested, both fire.
	    if(FailScreenWait > 0f)
        {
            FailScreenWait -= Time.deltaTime;
            if(FailScreenWait <= 0f && GameMaster.instance)
            {
                GameMaster.instance.ShowFailedScreen();
            }
        }

        if (SuccessScreenWait > 0f)
        {
            SuccessScreenWait -= Time.deltaTime;
            if (SuccessScreenWait <= 0f && GameMaster.instance)
            {
                GameMaster.instance.ShowResultsScreen();
            }
        }
    }
}
