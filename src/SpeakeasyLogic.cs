/*
 * Runs a multiple-choice quiz in one of two modes. Speakeasy mode wins after a run of correct
 * answers in a row and loses after a run of wrong ones. CatLogic mode goes through the questions
 * in order, winning after the last one and failing when its allowance of wrong answers runs out.
 * Update moves through the State values on mouse clicks and waits while an animation plays: intro
 * lines, then a question, then a response, until Win or Lose. PressedAnswer takes the chosen
 * button's index, scores the answer and picks the next state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SpeakeasyLogic : MonoBehaviour {
    public enum Type
    {
        Speakeasy = 0,
        CatLogic = 1,
    };

    public enum State
    {
        Intro = 0,
        AskQuestion,
        Response,
        Win,
        Lose,
    }

    public Type GameType;

    public SpeakeasyQuestions Questions;
    public Text QuestionText;
    public Text CorrectRowText;
    public Text[] Answers;
    public Transform QuestionTrans;
    public Transform AnswersTrans;
    public Animation Anims;
    public float IntroTime = 1.0f;
    public string AnimIntro;
    public string AnimAnswersIn;
    public string AnimAnswersOut;
    public AudioSource ShooshIn;

    private SpeakeasyQuestions.Question CurrentQuestion;
    private int CurrectAnswerIndex;
    public int CorrectAnswersInARowRequired = 5;
    public int IncorrectAnswersInARowToFail = 3;
    private int StartIndex;
    private int StartQuestionIndex;
    private int CurrentQuestionIndex;
    private int QuestionIndexStep = 1;
    private int MaxQuestionCount = 1;
    public int StageIndex;
    public int NumStages = 4;
    private bool DisplayedResult;
    private int CorrectAnswers;
    private int TotalQuestions;
    private float Timer;
    private int CorrectAnswersInARow;
    private int IncorrectAnswersInARow;
    public int IncorrectAnswersRemaining = 2;
    private bool HasEnded;
    private State CurrentState;
    private int StateIndex;

    /// <summary>
    /// index is a button position. DisplayNewQuestion records which button holds the right answer
    /// in CurrectAnswerIndex.
    /// </summary>
    public void PressedAnswer(int index)
    {
        Anims.Play(AnimAnswersOut);
        if (index == CurrectAnswerIndex)
        {
            // The reply replaces the question text and stays until the next click brings a new
            // question.
            QuestionText.text = Questions.CorrectResponses[UnityEngine.Random.Range(0, Questions.CorrectResponses.Count)];
            CorrectAnswersInARow++;
            CorrectAnswers++;
            IncorrectAnswersInARow = 0;
            if (GameType == Type.CatLogic)
            {
                // CatLogic shows the wrong answers left instead of the streak.
                CorrectRowText.text = "INCORRECT ANSWERS REMAINING: " + IncorrectAnswersRemaining;
            }
            else
            {
                CorrectRowText.text = "CORRECT ANSWERS IN A ROW: " + CorrectAnswersInARow + "/" + CorrectAnswersInARowRequired;
            }


            UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);

            if (GameType == Type.CatLogic)
            {
                // CurrentQuestionIndex has already moved past the shown question, so reaching
                // MaxQuestionCount means the last question was just answered.
                if (CurrentQuestionIndex >= MaxQuestionCount)
                {
                    WinConditionMet();
                    return;
                }
            }
            else
            {
                if (CorrectAnswersInARow >= CorrectAnswersInARowRequired)
                {
                    WinConditionMet();
                    return;
                }
            }
        }
        else
        {
            QuestionText.text = Questions.IncorrectResponses[UnityEngine.Random.Range(0, Questions.IncorrectResponses.Count)];
            CorrectAnswersInARow = 0;
            IncorrectAnswersInARow++;
            // Every wrong answer lowers IncorrectAnswersRemaining, though only CatLogic acts on
            // it.
            IncorrectAnswersRemaining--;
            UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
            
            if (GameType == Type.CatLogic)
            {
                CorrectRowText.text = "INCORRECT ANSWERS REMAINING: " + IncorrectAnswersRemaining;
            }
            else
            {
                CorrectRowText.text = "CORRECT ANSWERS IN A ROW: " + CorrectAnswersInARow + "/" + CorrectAnswersInARowRequired;
            }
        }
        // This is reached only when no win returned early. It sets Response, which Speakeasy
        // replaces with Lose after IncorrectAnswersInARowToFail wrong answers in a row (3 by
        // default).
        CurrentState = State.Response;
        if (GameType == Type.Speakeasy)
        {
            if (IncorrectAnswersInARow >= IncorrectAnswersInARowToFail)
            {
                CurrentState = State.Lose;
            }
        }
        else if (GameType == Type.CatLogic)
        {
            // Failing goes straight to the shared fail screen and stops Update through HasEnded.
            if (IncorrectAnswersRemaining <= 0)
            {
                CommonGameLogic.instance.ShowFailScreen();
                HasEnded = true;
            }
            // A wrong answer to the last question, with wrong answers to spare, still wins.
            else if (CurrentQuestionIndex >= MaxQuestionCount)
            {
                WinConditionMet();
            }
        }
    }

    /// <summary>
    /// The order is fixed once Start picks the start index and step. Indices advance by
    /// QuestionIndexStep, and once past MaxQuestionCount the next pass starts one later. With start
    /// 13, step 2 and a count of 15, the questions run 13, then 14, then StartIndex + 2.
    /// </summary>
    private SpeakeasyQuestions.Question GetRandomQuestion()
    {
        
        if (CurrentQuestionIndex >= MaxQuestionCount)
        {
            StartQuestionIndex++;
            if (StartQuestionIndex >= MaxQuestionCount)
            {
                // Wrapping restarts the step value past the stage's first question rather than at it.
                StartQuestionIndex = StartIndex + QuestionIndexStep;
                Debug.Log("Had to reset the start question index");
            }
            CurrentQuestionIndex = StartQuestionIndex;
        }
        Debug.Log("CurrentQindex " + CurrentQuestionIndex + " StartQ " + StartQuestionIndex);
        SpeakeasyQuestions.Question question = Questions.Questions[CurrentQuestionIndex];
       
        CurrentQuestionIndex += QuestionIndexStep;
        return question;
    }

    /// <summary>
    /// TotalQuestions counts every question shown, including one not yet answered.
    /// </summary>
    private void DisplayNewQuestion()
    {
        CurrentQuestion = GetRandomQuestion();
        TotalQuestions++;
        ShooshIn.Play();
        QuestionText.text = CurrentQuestion.Text;

        List<int> indices = new List<int>();
        for (int i = 0; i < CurrentQuestion.Answers.Count; ++i)
        {
            indices.Add(i);
        }

        // Between 2 and 4 random swaps shuffle the order, because the bound is redrawn on every
        // loop check. A swap may pick the same slot for both sides.
        for (int s = 0; s < 2 + UnityEngine.Random.Range(0, 3); ++s)
        {
            int Index1 = UnityEngine.Random.Range(0, indices.Count);
            int Index2 = UnityEngine.Random.Range(0, indices.Count);
            int Temp = indices[Index2];
            indices[Index2] = indices[Index1];
            indices[Index1] = Temp;
        }

        // Each button takes the answer at its shuffled index, so the question needs at least as
        // many answers as there are buttons. Answer 0 is the correct one, and the button that
        // receives it is stored.
        for (int i = 0; i < Answers.Length; ++i)
        {
            int index = indices[i];
            Answers[i].text = CurrentQuestion.Answers[index];
            if (index == 0)
            {
                CurrectAnswerIndex = i;
            }
        }
        AnswersTrans.gameObject.SetActive(true);
        Anims.Play(AnimAnswersIn);
        CurrentState = State.AskQuestion;
    }

    /// <summary>
    /// Shows the first intro line. Later clicks in Update step through the rest.
    /// </summary>
    private void DoIntro()
    {
        StateIndex = 0;
        QuestionText.text = Questions.IntroText[StateIndex];
        Anims.Play(AnimIntro);
        QuestionTrans.gameObject.SetActive(true);
    }

    /// <summary>
    /// Speakeasy stage 0 uses the first 15 questions and needs 5 correct in a row. Stage 1 uses
    /// questions from index 10 onward and needs 8. Other stages keep the serialized values, and
    /// CatLogic uses every question.
    /// </summary>
    void Start () {
        if (EpisodeManager.instance)
        {
            StageIndex = EpisodeManager.instance.StageIndex;
        }
        StartIndex = 0;
        if (GameType == Type.Speakeasy)
        {
            if (StageIndex == 0)
            {
                MaxQuestionCount = 15;
                CorrectAnswersInARowRequired = 5;
            }
            else if (StageIndex == 1)
            {
                MaxQuestionCount = Questions.Questions.Count;
                StartIndex = 10;
                CorrectAnswersInARowRequired = 8;
            }
        }
        else
        {
            MaxQuestionCount = Questions.Questions.Count;
        }

    

        Timer = IntroTime;
        CurrentState = State.Intro;
        QuestionTrans.gameObject.SetActive(false);
        AnswersTrans.gameObject.SetActive(false);

        if (GameType == Type.Speakeasy)
        {
            // Speakeasy starts at a random question in its range and steps by 1 or 2, since
            // integer Random.Range excludes the upper bound. CatLogic always starts at 0 and steps
            // by 1.
            StartQuestionIndex = UnityEngine.Random.Range( StartIndex, MaxQuestionCount);
            QuestionIndexStep = UnityEngine.Random.Range(1, 3);
        }
        else if (GameType == Type.CatLogic)
        {
            StartQuestionIndex = 0;
            QuestionIndexStep = 1;
        }

        CurrentQuestionIndex = StartQuestionIndex;

        if (GameType == Type.CatLogic)
        {
            CorrectRowText.text = "INCORRECT ANSWERS REMAINING: " + IncorrectAnswersRemaining;
        }
        else
        {
            CorrectRowText.text = "CORRECT ANSWERS IN A ROW: " + CorrectAnswersInARow + "/" + CorrectAnswersInARowRequired;
        }
    }
	
	// Update is called once per frame
	void Update () {

        if (HasEnded)
        {
            return;
        }

        // No input is taken while any clip plays, so clicks during the answer animations are
        // ignored.
        if (Anims.isPlaying)
        {
            return;
        }

	    if (CurrentState == State.Intro)
	    {
	        // Timer counts down IntroTime before DoIntro runs. Only after that do clicks advance
	        // the intro lines, and the click after the last line asks the first question.
	        if (Timer > 0)
	        {
	            Timer -= Time.deltaTime;
	            if (Timer <= 0)
	            {
                    DoIntro();
	            }
	        }
	        else if (Input.GetMouseButtonDown(0))
	        {
	            StateIndex++;
                if (StateIndex < Questions.IntroText.Count)
                {
                    QuestionText.text = Questions.IntroText[StateIndex];
                }
                else
                {
                    DisplayNewQuestion();
                }
	        }
	    }
	    else if (CurrentState == State.Response)
	    {
	        if (Input.GetMouseButtonDown(0))
	        {
                DisplayNewQuestion();
	        }
	    }
	    else if ( CurrentState == State.Win)
	    {
	        if (Input.GetMouseButtonDown(0))
	        {
                // CatLogic skips the win text and goes straight to the ending branch.
                if (GameType == Type.CatLogic)
                {
                    DisplayedResult = true;
                }
                if (!DisplayedResult)
	            {
	                // The win text is picked by stage, so WinResponses needs an entry for each
	                // stage index reached.
	                QuestionText.text = Questions.WinResponses[StageIndex];
	                DisplayedResult = true;
	            }
	            else
	            {
	                // Past the last stage the results screen shows; otherwise the episode moves
	                // on.
	                if (StageIndex >= NumStages)
	                {
	                    GameMaster.instance.ShowResultsScreen();
	                    HasEnded = true;
	                }
	                else
	                {
	                    EpisodeManager.instance.ProgressMission();
	                    HasEnded = true;
	                }
	            }
	        }
	    }
	    else if (CurrentState == State.Lose)
	    {
	        if (Input.GetMouseButtonDown(0))
	        {
	            if (!DisplayedResult)
	            {
                    QuestionText.text = Questions.LoseResponses[UnityEngine.Random.Range(0, Questions.LoseResponses.Count)];
	                DisplayedResult = true;
	            }
	            else
	            {
	                GameMaster.instance.RestartCurrentGame();
	            }
	        }
	    }

        // This check runs every frame whatever the state, so a StageIndex of NumStages or more
        // ends the game at once with the results screen.
        if (StageIndex >= NumStages)
        {
            GameMaster.instance.ShowResultsScreen();
            HasEnded = true;
        }
    }

    /// <summary>
    /// Speakeasy only switches to the Win state here and waits for clicks before leaving. CatLogic
    /// goes to the results screen at once. The score is saved with 5 points per answer in the
    /// current streak. Without a GameMaster nothing is recorded and the state is left unchanged.
    /// </summary>
    private void WinConditionMet()
    {
        if (!HasEnded && GameMaster.instance)
        {
            float score = CalculateScore();

            DisplayEndText();

            GameDefinitions.EpisodeGameDefinition EpGame = EpisodeManager.instance.GetCurrentSubGame();
            ScoreManager.instance.SetGameScores(EpGame, EpisodeManager.instance.StageIndex, score, CorrectAnswersInARow * 5);
            if (GameType == Type.CatLogic)
            {
                CommonGameLogic.instance.ShowResultsScreen();
                HasEnded = true;
            }
        }
    }

    private void DisplayEndText()
    {
        CurrentState = State.Win;
    }

    /// <summary>
    /// The score is 0.3 plus 0.7 times the share answered correctly, so 5 right out of 8 asked
    /// gives 0.3 + 0.4375 = 0.7375.
    /// </summary>
    private float CalculateScore()
    {
        float finalScore = 0.0f;

        finalScore += 0.3f;
        finalScore += ((float)CorrectAnswers / (float)TotalQuestions) * 0.7f;

        return finalScore;
    }
}
