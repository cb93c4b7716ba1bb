/*
 * Runs a memory game: a random sequence of button indices is shown one item at a time, then the
 * player must press the buttons back in the same order. Start picks the stage definition, using
 * EpisodeManager's stage index when present, builds the first sequence and enters Intro. Update
 * counts down the intro timer and then steps through the shown items every SequenceShowTime
 * seconds. OnPressedButton checks presses against the sequence. Finishing NumSequences sequences
 * records a score and shows the results screen, and running out of allowed mistakes shows the
 * failed screen.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class KarmaLogic : MonoBehaviour
{
    public int StageIndex;
    public CharacterTextBox TextBox;
    public KarmaStageDefinition[] StageDefs;
    public Animation KarmaDriveAnim;
    public Transform KarmaHUD; // The LEDs
    public Text RemainingMistakesText;
    public Transform PressedButtonGraphic;
    public AudioClip CorrectSFX;
    public AudioClip IncorrectSFX;
    public AudioClip StartSequenceSFX;
    public AudioClip ShowItemSFX;
    public AudioClip EndSequenceSFX;

    public float IntroTime = 5.0f;

    private KarmaStageDefinition CurrentDef;

    /// <summary>
    /// Update only counts down while this is positive, so assigning it restarts the countdown
    /// before the sequence is shown.
    /// </summary>
    public float IntroTimer;
    private State CurrentState;
    private int SequenceIndex;

    /// <summary>
    /// Holds button indices in [0, NumButtons), with no index equal to the one before it.
    /// </summary>
    private List<int> CurrentSequence = new List<int>();
    private int ShowSequenceIndex;

    private int ButtonIndex;

    private float NextButtonTimer;

    public Image ShowButton;
    public Sprite[] ButtonImages;
    public Transform[] Buttons;
    private int IncorrectAnswersRemaining;
    private bool HasEnded;
    private Animation PressedButtonAnim;

    private AudioSource OneShot;

    public enum State
    {
        Intro,
        ShowingSequence,
        WaitingButtons
    }

    [System.Serializable]
    public class KarmaStageDefinition
    {
        public bool Reverse;
        public int SequenceLength = 3;
        public int NumSequences = 4;
        /// <summary>
        /// Adds this many elements to each later sequence.
        /// </summary>
        public int SequenceIncrease = 1;
        public float SequenceShowTime = 1.0f;
        public int NumButtons = 4;
        public int IncorrectAnswersAllowed = 4;
    }

    public void OnPressedButton(int index)
    {
        if (HasEnded)
        {
            return;
        }

        if (CurrentState == KarmaLogic.State.WaitingButtons)
        {
            // The press is compared with the element at ButtonIndex, so buttons must be pressed in
            // the order they were shown.
            if (CurrentSequence[ButtonIndex] == index)
            {
                Debug.Log("Correct Karma Button " + index + " pressed");
                ButtonIndex++;

                OneShot.clip = CorrectSFX;
                OneShot.Play();

                if (ButtonIndex >= CurrentSequence.Count)
                {
                    CompletedCurrentSequence();
                }
            }
            else
            {
                OneShot.clip = IncorrectSFX;
                OneShot.Play();

                KarmaDriveAnim.Play("KarmaIncorrect");
                // A wrong press does not reset ButtonIndex, so the player carries on from the same
                // position in the sequence.
                IncorrectAnswersRemaining--;
                Debug.Log("Incorrect Karma Button " + index + " pressed");

                RemainingMistakesText.text = "INCORRECT ANSWERS REMAINING: " + IncorrectAnswersRemaining;
            }

            // The press highlight moves to the pressed button and its animation restarts, for
            // correct and wrong presses alike.
            Transform MyTransform = Buttons[index];
            PressedButtonGraphic.position = MyTransform.position;


            PressedButtonAnim.Stop();
            PressedButtonAnim.Play();
        }

        // HasEnded is set only when a GameMaster exists.
        if (IncorrectAnswersRemaining <= 0)
        {
            Debug.Log("Failed the game...");
            
            if (GameMaster.instance)
            {
                GameMaster.instance.ShowFailedScreen();
                HasEnded = true;
            }
        }
    }

    private void CompletedCurrentSequence()
    {
        // SequenceIndex also lengthens the next sequence through CreateNewSequence.
        SequenceIndex++;
        if (SequenceIndex < CurrentDef.NumSequences)
        {
            // The pause between sequences is 0.75 s, shorter than the opening IntroTime.
            IntroTimer = 0.75f;
            CurrentState = State.Intro;
            CreateNewSequence();
        }
        else
        {
            Debug.Log("All Sequences Completed");
            WinConditionMet();
            if (GameMaster.instance)
            {
                GameMaster.instance.ShowResultsScreen();
            }
            HasEnded = true;
        }
    }

    private void CreateNewSequence()
    {
        CurrentSequence.Clear();
        // For example, SequenceLength 3 and SequenceIncrease 1 give sequences of 3, 4, 5 and 6
        // elements for SequenceIndex 0 to 3.
        int NumElements = CurrentDef.SequenceLength + (SequenceIndex * CurrentDef.SequenceIncrease);
        
        for (int i = 0; i < NumElements; i ++)
        {
            int newIndex = Random.Range(0, CurrentDef.NumButtons);

            // A repeat of the previous index is bumped to the next index, wrapping to 0; with
            // NumButtons 4, a previous 3 and a roll of 3, this gives 4 and then 0.
            if (i > 0 && newIndex == CurrentSequence[i - 1])
            {
                newIndex++;
                if (newIndex >= CurrentDef.NumButtons)
                {
                    newIndex = 0;
                }
            }
            CurrentSequence.Add(newIndex);
        }
    }

    private void ShowSequence()
    {
        CurrentState = State.ShowingSequence;
        ShowSequenceIndex = 0;
        KarmaHUD.gameObject.SetActive(true);

        KarmaDriveAnim.Play("KarmaStartSequence");
        // Shows the first item at once and starts NextButtonTimer for it.
        ProgressShowSequence();

        OneShot.clip = StartSequenceSFX;
        OneShot.Play();
    }

    private void EndShowSequence()
    {
        CurrentState = State.WaitingButtons;
        KarmaDriveAnim.Play("KarmaEndSequence");
        OneShot.clip = EndSequenceSFX;
        OneShot.Play();
        ButtonIndex = 0;
    }

    private void ProgressShowSequence()
    {
        // This branch is reached after the last item's timer expires, so the final item stays
        // visible for a full SequenceShowTime before input is accepted.
        if (ShowSequenceIndex >= CurrentSequence.Count)
        {
            EndShowSequence();
        }
        else
        {
            // From the second item onward KarmaNewButton plays; the first item relies on
            // KarmaStartSequence instead.
            if (ShowSequenceIndex > 0)
            {
                KarmaDriveAnim.Play("KarmaNewButton");
            }

            OneShot.clip = ShowItemSFX;
            OneShot.Play();

            NextButtonTimer = CurrentDef.SequenceShowTime;
            ShowButton.sprite = ButtonImages[CurrentSequence[ShowSequenceIndex]];
            ShowSequenceIndex++;        
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        PressedButtonAnim = PressedButtonGraphic.GetComponent<Animation>();

        OneShot = GetComponent<AudioSource>();

        if (EpisodeManager.instance)
        {
            StageIndex = EpisodeManager.instance.StageIndex;
        }

        // StageIndex must be a valid index into StageDefs.
        CurrentDef = StageDefs[StageIndex];

        SequenceIndex = 0;

        ButtonIndex = 0;

        IntroTimer = IntroTime;
        IncorrectAnswersRemaining = CurrentDef.IncorrectAnswersAllowed;
        RemainingMistakesText.text = "INCORRECT ANSWERS REMAINING: " + IncorrectAnswersRemaining;

        CreateNewSequence();
        CurrentState = KarmaLogic.State.Intro;
        KarmaHUD.gameObject.SetActive(false);

        // Stages with up to four buttons use KarmaOpen1; larger stages use KarmaOpen2.
        if (CurrentDef.NumButtons <= 4)
        {
            KarmaDriveAnim.Play("KarmaOpen1");
        }
        else
        {
            KarmaDriveAnim.Play("KarmaOpen2");
        }

        // The first stage plays the "Intro" dialogue and later stages play "Intro2".
        if (StageIndex == 0)
        {
            TextBox.StartSequence("Intro", 0.25f);
        }
        else
        {
            TextBox.StartSequence("Intro2", 0.25f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (HasEnded)
        {
            return;
        }

        switch (CurrentState)
        {
            case KarmaLogic.State.Intro:
                if (IntroTimer > 0)
                {
                    IntroTimer -= Time.deltaTime;
                    
                    if (IntroTimer <= 0)
                    {
                        ShowSequence();
                    }
                }
                break;
            case KarmaLogic.State.ShowingSequence:

                if (NextButtonTimer > 0)
                {
                    NextButtonTimer -= Time.deltaTime;

                    if (NextButtonTimer <= 0)
                    {
                        ProgressShowSequence();
                    }
                }

                break;
            // Nothing happens per frame while waiting; OnPressedButton drives progress from here.
            case KarmaLogic.State.WaitingButtons:
                break;
        }
    }


    // Called when all sequences have been completed
    private void WinConditionMet()
    {
        // CompletedCurrentSequence calls this before it sets HasEnded, so the guard passes on a
        // win; EpisodeManager and ScoreManager are used whenever GameMaster exists.
        if (!HasEnded)
        {
            if (GameMaster.instance)
            {
                float Score = CalculateScore();

                HasEnded = true;

                GameDefinitions.EpisodeGameDefinition CurrentSubgame = EpisodeManager.instance.GetCurrentSubGame();

                ScoreManager.instance.SetGameScores(CurrentSubgame, EpisodeManager.instance.StageIndex, Score, CurrentDef.NumSequences);
            }
        }
    }

    // Calculate the score 0 - 1 of the minigame
    private float CalculateScore()
    {
        // For example, 4 mistakes allowed with 2 remaining gives 0.3 + 0.5 * 0.7 = 0.65, and no
        // mistakes gives 1.0.
        float Score = 0;

        // 30% for completion
        Score += 0.3f;

        // 70% for the incorrect answers remaining
        Score += (((float)IncorrectAnswersRemaining / (float)CurrentDef.IncorrectAnswersAllowed) * 0.7f);

        return Score;
    }
}
