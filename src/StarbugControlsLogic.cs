/*
 * Runs a console-instruction minigame. Once the character text box closes, it gives random
 * instructions that name one button in the areas enabled for the stage. The player taps one of
 * three screens to zoom in and presses that button. Each correct press shortens the time for the
 * next instruction and counts toward the stage target, which ends in a scored win. When an
 * instruction's timer runs out, asteroids strike every AsteroidHitFrequency seconds and drain
 * Health until the failed screen shows. Stage settings come from Stages[StageIndex].
 */
using UnityEngine;
using System.Collections.Generic;

public class StarbugControlsLogic : MonoBehaviour
{

    public int StageIndex;
    public StageDefinition[] Stages;
    public ThemeDefinitions ThemeDefs;

    public Transform ExplosionParticle;
    public AudioSource NewInstruction;
    public Transform InstructionBox;
    public CharacterTextBox TextBox;
    public UnityEngine.UI.Text InstructionalText;
    public UnityEngine.UI.Text TimerText;
    public HealthHUD HUDHealth;
    public Transform Asteroid;
    public Transform AsteroidStart;
    public Transform AsteroidHit;
    public CameraShake CamShake;
    public Transform PressedButton;
    Animation PressedButtonAnim;

    public Area[] LeftScreenAreas;
    public Area[] MiddleScreenAreas;
    public Area[] RightScreenAreas;

    /// <summary>
    /// Start fills these from the screens the stage enables, and SetRandomInstruction picks areas
    /// from them by type.
    /// </summary>
    public List<Area> ArrayAreas = new List<Area>();
    public List<Area> BarAreas = new List<Area>();
    public List<Area> DotAreas = new List<Area>();

    public string[] ArrayInstructions;
    public string[] BarInstructions;
    public string[] DotInstructions;

    /// <summary>
    /// Both are indexed by the chosen button's position in its area to fill %NUM%, so each needs at
    /// least as many entries as the largest Array area has buttons. Console2Texts is used only for
    /// the area titled "console 02".
    /// </summary>
    public string[] NumberTexts;
    public string[] Console2Texts;

    public int AsteroidHitDamage = 10;
    public float AsteroidHitFrequency = 3f;
    public float AsteroidHitTime = 1f;
    

    public Animation Anims;
    int ZoomedIndex;
    

    /// <summary>
    /// These defaults are overwritten in Start from the stage definition.
    /// </summary>
    int NumInstructionsToComplete = 5;
    float TimePerInstruction = 5f;
    float TimeDecreaseRate = 0.5f;

    /// <summary>
    /// Holds the previous instruction after %AREA% and %NUM% are filled in, so a new one can be
    /// compared with it.
    /// </summary>
    string lastInstructionText = string.Empty;

    /// <summary>
    /// True while all three screens are shown. Taps zoom in only in this state, and button presses
    /// count only when it is false.
    /// </summary>
    bool ZoomedOut = true;
    bool InstructionActive;
    AreaType CurrentType;
    UnityEngine.UI.Button WaitingOnButton;
    float DesiredPercentage;
    /// <summary>
    /// Timer counts down the current instruction. AsteroidTimer spaces out repeat strikes after
    /// Timer reaches zero, and AsteroidHitTimer drives the flight of the current asteroid.
    /// </summary>
    float Timer;

    float AsteroidTimer;
    float AsteroidHitTimer;

    int Health = 100;

    bool HasEnded;
    bool HasStarted;

    AreaType LastType;

    int NumCorrectInstructions;
    int TotalInstructions;

    public void OnButtonPressed(UnityEngine.UI.Button theButton)
    {
        // Presses made while zoomed out do nothing at all.
        if (!ZoomedOut)
        {
            if (theButton == WaitingOnButton)
            {
                Debug.Log("Correct Button pressed " + theButton);

                // The button's GradFill child, if it has one, gets a random fill as a visual
                // change.
                Transform gradFillTran = theButton.transform.FindChild("GradFill");
                if (gradFillTran != null)
                {
                    var image = gradFillTran.GetComponent<UnityEngine.UI.Image>();
                    if (image != null)
                    {
                        image.fillAmount = Random.value;
                    }
                }

                // ZoomOutScreen returns at once while Anims is playing, and ZoomedOut then stays
                // false.
                ZoomOutScreen();
                UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
                // Each correct answer cuts the time for the next one. For example, a start of 5s
                // with rate 0.5 gives 4.5s, then 4.0s.
                TimePerInstruction -= TimeDecreaseRate;
                NumCorrectInstructions += 1;
                HUDHealth.UpdateEnergy(NumCorrectInstructions);
                if (NumCorrectInstructions >= NumInstructionsToComplete)
                {
                    Debug.Log("We won!");
                    WinConditionComplete();
                }
                else
                {
                    SetRandomInstruction();
                }
            }
            else
            {
                // A wrong press only plays a sound; health and the timer are untouched.
                UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
                Debug.Log("Incorrect Button pressed " + theButton);
            }

            // animate the pressed button
            PressedButton.position = theButton.transform.position;
            PressedButtonAnim.Stop();
            PressedButtonAnim.Play();
        }
    }

    /// <summary>
    /// Starts an asteroid flight that Update animates over AsteroidHitTime seconds; damage is
    /// applied when it arrives. Hiding the explosion lets it be switched on again at impact.
    /// </summary>
    void HitStarbug()
    {
        AsteroidHitTimer = AsteroidHitTime;
        ExplosionParticle.gameObject.SetActive(false);
    }

    void PlayerDied()
    {
        // HasEnded keeps the end screens from being shown more than once.
        if (!HasEnded)
        {
            GameMaster.instance.ShowFailedScreen();
            HasEnded = true;
        }
    }

    void WinConditionComplete()
    {
        // Only scores when a GameMaster exists. The score is stored against the current subgame
        // and stage along with the count of correct answers.
        if (!HasEnded && GameMaster.instance)
        {
            var score = CalculateScore();

            var subGameDef = EpisodeManager.instance.GetCurrentSubGame();
            ScoreManager.instance.SetGameScores(subGameDef, EpisodeManager.instance.StageIndex, score, NumCorrectInstructions);
            GameMaster.instance.ShowResultsScreen();
            HasEnded = true;
        }
    }

    float CalculateScore()
    {
        // A 0.1 base plus 0.9 scaled by health. Health 70 gives 0.1 + 0.63 = 0.73, and full health
        // gives 1.0.
        var perc = 0f;
        perc += 0.1f;
        // calculate how much health was used
        perc += ((float)Health / 100f) * 0.9f;
        
        return perc;
    }

    public void ZoomIntoScreen(int index)
    {
        if (ZoomedOut)
        {
            // Only starts the zoom animation. The caller sets ZoomedOut to false, and an index
            // outside 0 to 2 plays nothing but is still stored.
            switch (index)
            {
                case 0: Anims.Play("ZoomInLeft"); break;
                case 1: Anims.Play("ZoomInMiddle"); break;
                case 2: Anims.Play("ZoomInRight"); break;
            }
            ZoomedIndex = index;
        }
    }

    public void ZoomOutScreen()
    {
        if (Anims.isPlaying)
            return;

        // zoom out if currently IN
        if (!ZoomedOut)
        {
            switch (ZoomedIndex)
            {
                case 0: Anims.Play("ZoomOutLeft"); break;
                case 1: Anims.Play("ZoomOutMiddle"); break;
                case 2: Anims.Play("ZoomOutRight"); break;
            }
            ZoomedOut = true;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The StageIndex set in the Inspector is used only when no EpisodeManager exists.
        ThemeDefs.SetRandomSpaceBox();

        if (EpisodeManager.instance)
        {
            StageIndex = EpisodeManager.instance.StageIndex;
        }

        PressedButtonAnim = PressedButton.GetComponent<Animation>();

        ExplosionParticle.gameObject.SetActive(false);

        ZoomedOut = true;

        HUDHealth.StartHealth(Health);

        InstructionBox.gameObject.SetActive(false);

        // Stage 0 uses the middle screen, stage 1 the left and middle, and stages 2 and 3 all
        // three. Any other index leaves every area list empty.
        if (StageIndex == 0)
        {
            //Stage one just has middle screen
            foreach (Area ar in MiddleScreenAreas)
            {
                PutInCorrectList(ar);
            }
        }
        else if (StageIndex == 1)
        {
            // has left and middle screens
            foreach (Area ar in LeftScreenAreas)
            {
                PutInCorrectList(ar);
            }

            foreach (Area ar in MiddleScreenAreas)
            {
                PutInCorrectList(ar);
            }
        }
        else if (StageIndex == 2)
        {
            // has all three screens
            foreach (Area ar in LeftScreenAreas)
            {
                PutInCorrectList(ar);
            }

            foreach (Area ar in MiddleScreenAreas)
            {
                PutInCorrectList(ar);
            }

            foreach (Area ar in RightScreenAreas)
            {
                PutInCorrectList(ar);
            }
        }
        else if (StageIndex == 3)
        {
            // has all three screens
            foreach (Area ar in LeftScreenAreas)
            {
                PutInCorrectList(ar);
            }

            foreach (Area ar in MiddleScreenAreas)
            {
                PutInCorrectList(ar);
            }

            foreach (Area ar in RightScreenAreas)
            {
                PutInCorrectList(ar);
            }
        }

        Debug.Log("Starbug controls stage index " + StageIndex);
        
        // Stages must have an entry for StageIndex.
        var stageDef = Stages[StageIndex];

        NumInstructionsToComplete = stageDef.InstructionsToComplete;
        TimePerInstruction = stageDef.TimePerInstruction;
        TimeDecreaseRate = stageDef.TimeDecreaseRate;

        TotalInstructions = 0;

        // The text box runs as a blocking sequence. Update waits for it to close before giving the
        // first instruction.
        TextBox.StartSequence(StageIndex, 1f, CharacterTextBox.Type.Blocking);
       
    }

    void PutInCorrectList(Area area)
    {
        // A type that matches no case leaves the area out of every list.
        switch (area.Type)
        {
            case AreaType.Array: ArrayAreas.Add(area); break;
            case AreaType.Bar: BarAreas.Add(area); break;
            case AreaType.Dots: DotAreas.Add(area); break;
        }
    }

    bool SameAsLastButton(string instructionText)
    {
        if (instructionText == lastInstructionText)
        {
            return true;
        }
        return false;
    }

    void SetRandomInstruction()
    {
        // Counts instructions issued, not instructions answered.
        TotalInstructions += 1;

        NewInstruction.Play();
        string instruction = string.Empty;
        Area area = null;
        int numButton = 0;
        int numIterations = 0;

        bool hasFoundArea = true;
        while (hasFoundArea)
        {
            // Random.Range with int bounds excludes the upper bound, so each of the three types
            // can be picked.
            CurrentType = (AreaType)Random.Range(0, System.Enum.GetNames(typeof(AreaType)).Length);

            // Dots never comes twice in a row; the reroll turns it into Array, which gives Array
            // extra weight.
            if(LastType == AreaType.Dots && CurrentType == AreaType.Dots)
            {
                CurrentType = AreaType.Array;
            }

            switch (CurrentType)
            {
                case AreaType.Array:
                    // If the picked type has no areas, hasFoundArea stays true and the loop draws
                    // again.
                    if (ArrayAreas.Count > 0)
                    {
                        hasFoundArea = false;
                        instruction = ArrayInstructions[Random.Range(0, ArrayInstructions.Length)];
                        area = ArrayAreas[Random.Range(0, ArrayAreas.Count)];
                        numButton = Random.Range(0, area.Buttons.Length);
                        WaitingOnButton = area.Buttons[numButton];
                        if (area.Title == "console 02")
                        {
                            instruction = instruction.Replace("%NUM%", Console2Texts[numButton]);
                        }
                        else
                        {
                            instruction = instruction.Replace("%NUM%", NumberTexts[numButton]);
                        }
                    }
                    break;
                case AreaType.Bar:
                    if (BarAreas.Count > 0)
                    {
                        hasFoundArea = false;
                        instruction = BarInstructions[Random.Range(0, BarInstructions.Length)];
                        area = BarAreas[Random.Range(0, BarAreas.Count)];
                        numButton = Random.Range(0, area.Buttons.Length);
                        WaitingOnButton = area.Buttons[numButton];
                    }
                    break;
                case AreaType.Dots:
                default:
                    if (DotAreas.Count > 0)
                    {
                        hasFoundArea = false;
                        instruction = DotInstructions[Random.Range(0, DotInstructions.Length)];
                        area = DotAreas[Random.Range(0, DotAreas.Count)];
                        numButton = Random.Range(0, area.Buttons.Length);
                        WaitingOnButton = area.Buttons[numButton];
                    }
                    break;
            }

            // Rerolls if the text, with its area filled in as shown, equals the previous instruction.
            if (area != null && SameAsLastButton(instruction.Replace("%AREA%", area.Title)))
            {
                // A repeat keeps the loop going even though a button was already assigned; the
                // next pass replaces it.
                hasFoundArea = true;
            }
            numIterations += 1;
            // After 300 attempts the loop stops and keeps the last pick, which may be a repeat, or
            // no area at all if every list is empty.
            if (numIterations > 300)
            {
                Debug.Log("Was stuck in a while loop!");
                hasFoundArea = false;
            }
        }

        // With no area, the text, timer and InstructionActive are left unchanged.
        if (area != null)
        {
            instruction = instruction.Replace("%AREA%", area.Title);
            InstructionalText.text = instruction;
            Timer = TimePerInstruction;
            InstructionActive = true;
        }
        // The stored text already has %AREA% filled in, so the next comparison matches what the
        // player saw.
        lastInstructionText = instruction;
        LastType = CurrentType;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing else runs until the intro text box closes.
        if (!HasStarted)
        {
            if (!TextBox.IsActivated())
            {
                HasStarted = true;
                InstructionBox.gameObject.SetActive(true);
                SetRandomInstruction();
            }
            return;
        }
        if (AsteroidHitTimer > 0f)
        {
            AsteroidHitTimer -= Time.deltaTime;

            // move towards asteroid hit position
            float per = 1f - (AsteroidHitTimer / AsteroidHitTime);
            if (per > 1f)
                per = 1f;
            Asteroid.transform.position = Vector3.Lerp(AsteroidStart.transform.position, AsteroidHit.transform.position, per);

            if (AsteroidHitTimer <= 0f)
            {
                ExplosionParticle.gameObject.SetActive(true);
                Asteroid.transform.position = AsteroidStart.transform.position;

                AsteroidHitTimer = 0f;
                CamShake.Shake();
                // Health is clamped at zero, and the HUD update comes after a possible death.
                Health -= AsteroidHitDamage;
                if (Health <= 0)
                {
                    Health = 0;
                    PlayerDied();
                }
                HUDHealth.UpdateHealth(Health);
            }
        }
        if(InstructionActive)
        {
            // When Timer first reaches zero, an asteroid launches at once and the repeat countdown
            // starts.
            if (Timer > 0f)
            {
                Timer -= Time.deltaTime;
                if (Timer <= 0f)
                {
                    Timer = 0f;
                    HitStarbug();
                    AsteroidTimer = AsteroidHitFrequency;
                }
                TimerText.text = Timer.ToString("F2");
            }

            // Another asteroid strikes every AsteroidHitFrequency seconds until a correct press
            // sets a new instruction and resets Timer.
            if (Timer <= 0f)
            {
                AsteroidTimer -= Time.deltaTime;
                if (AsteroidTimer <= 0f)
                {
                    HitStarbug();
                    AsteroidTimer = AsteroidHitFrequency;
                }
            }
        }

        // Zoom taps are ignored while a zoom animation plays, but timers and asteroids have
        // already advanced this frame.
        if (Anims.isPlaying)
            return;




        if (ZoomedOut && Input.GetMouseButtonDown(0))
        {
            Vector3 mp = Input.mousePosition;
            Debug.Log("mp = " + mp);

            // Mouse y starts at the bottom, so taps in the top quarter are ignored. The rest
            // splits into thirds by x; on a 1920-wide screen, x = 800 lies between 633.6 and
            // 1267.2 and picks the middle screen.
            if(mp.y < Screen.height - (Screen.height * 0.25f))
            {
                if (mp.x < Screen.width * 0.33f)
                {
                    ZoomIntoScreen(0);
                }
                else if (mp.x < Screen.width * 0.66f)
                {
                    ZoomIntoScreen(1);
                }
                else
                {
                    ZoomIntoScreen(2);
                }
                // ZoomedOut is cleared here rather than in ZoomIntoScreen.
                ZoomedOut = false;
            }
        }


    }

    [System.Serializable]
    public class StageDefinition
    {
        public int InstructionsToComplete;
        public float TimePerInstruction;
        public float TimeDecreaseRate;
    }


    public enum AreaType
    {
        Array,
        Bar,
        Dots
    }

    /// <summary>
    /// Button order matters, because a button's index picks its %NUM% text.
    /// </summary>
    [System.Serializable]
    public class Area
    {
        public string Title;
        public AreaType Type;
        public UnityEngine.UI.Button[] Buttons;
        public UnityEngine.UI.Image FillBar;
    }
}
