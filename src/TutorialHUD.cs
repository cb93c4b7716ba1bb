/*
 * Shows one tutorial panel per TutType. StartTime seconds after Start it activates the panel for
 * Type, plays the matching clip and fades the panel in over FadeTime. Once ShowTime has elapsed
 * and the player has clicked at some point, it fades the panel out and deactivates it. When
 * LockControlsUntilDone is set, AllowControls reports false until that hide. TutGroups and Clips
 * are indexed by the enum value, so each needs an entry for every type in enum order.
 */
using UnityEngine;

public class TutorialHUD : MonoBehaviour
{
    public enum TutType
    {
        TutTapFire,
        MoveTurn,
        TimeSurf,
        ShipFly
    }

    public TutType Type;
    public AnimationClip[] Clips;
    Animation Anims;

    public CanvasGroup[] TutGroups;
    CanvasGroup Group;

    public float FadeTime = 0.5f;
    public float ShowTime = 3f;
    public float StartTime = 2f;

    public bool LockControlsUntilDone;
    bool FadeIn = true;
    float FadeTimer;
    float ShowTimer;
    float StartTimer;
    bool HasPressed;
    bool IsShowingTutorial;
    bool HasShownTutorial;

    public bool AllowControls()
    {
        if (LockControlsUntilDone && !HasShownTutorial)
        {
            return false;
        }

        return true;
    }

    public void ShowTutorial(TutType type)
    {
        Type = type;
        TutGroups[(int)Type].gameObject.SetActive(true);
        FadeTimer = FadeTime;
        FadeIn = true;
        ShowTimer = ShowTime;

        Anims.clip = Clips[(int)Type];
        Anims.Play();
        IsShowingTutorial = true;
    }

    public void HideTutorial()
    {
        FadeTimer = FadeTime;
        FadeIn = false;
        IsShowingTutorial = false;
        HasShownTutorial = true;
    }

    // Use this for initialization
    void Start()
    {
        foreach (CanvasGroup grp in TutGroups)
        {
            grp.gameObject.SetActive(false);
        }
        Anims = GetComponent<Animation>();
        Group = GetComponent<CanvasGroup>();
        HasPressed = false;
        FadeTimer = 0f;
        StartTimer = StartTime;
        HasShownTutorial = false;
        // Registers this HUD so CommonGameLogic can query it, which requires
        // CommonGameLogic.instance to exist by Start.
        CommonGameLogic.instance.TutorialInstructions = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The flag latches, so a click made before the panel appears still counts toward
            // hiding it.
            HasPressed = true;
        }

        if (StartTimer > 0f)
        {
            StartTimer -= Time.deltaTime;
            if (StartTimer <= 0f)
            {
                ShowTutorial(Type);
            }
        }

        if (ShowTimer > 0f)
        {
            ShowTimer -= Time.deltaTime;
        }

        // IsShowingTutorial is cleared by HideTutorial, so the hide happens once per ShowTutorial.
        if (IsShowingTutorial && HasPressed)
        {
            if (ShowTimer <= 0f)
            {
                HideTutorial();
            }
        }

        if (FadeTimer > 0f)
        {
            FadeTimer -= Time.deltaTime;
            CanvasGroup theGroup = TutGroups[(int)Type];

            if (FadeTimer <= 0f)
            {
                FadeTimer = 0f;
                if (!FadeIn)
                {
                    theGroup.gameObject.SetActive(false);
                }
            }
            // For example, with FadeTime 0.5 and 0.2 left, per is 0.4. The alpha is then 0.6 while
            // fading in and 0.4 while fading out.
            float per = FadeTimer / FadeTime;
            if (FadeIn)
            {
                theGroup.alpha = 1f - per;
            }
            else
            {
                theGroup.alpha = per;
            }
        }
    }
}
