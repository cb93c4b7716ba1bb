/*
 * Runs a security-question keypad: it shows a question with some answer letters blanked out and
 * puts the missing letters, shuffled, on the buttons. Each press fills the leftmost blank, and
 * after NumMissingLetters presses ShowResults compares the result, plays the matching animation
 * and sound, and starts ResultTimer. When Update runs the timer out, the result goes to
 * KrytensFiles if one was set up. Otherwise ShowQuestion moves on after a correct answer or
 * repeats the question. Running past the last question hides the panel and opens Door.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SmartLocalization;
using System.Text;


public class LogonQuestionsLogic : MonoBehaviour 
{
	public static LogonQuestionsLogic instance { get; private set; }

	[System.Serializable]
	public class Questions
	{
		public string Question;
		public string Answer;
	}
	public Text QuestionText;

	public Text AnswerText;

	public List<Questions> TheQuestions = new List<Questions>(); 

	private int QuestionIndex = 0;

	public DoorLogic Door;
	
	public Button[] Buttons;

	public Text[] ButtonLetters;

	private string CurrentAnswer = "";
	
	private int CurrentLetterIndex = 0;

	public int NumMissingLetters = 5;

	public float ResultTime = 3.0f;
	private float ResultTimer = 0.0f;

	public AudioClip PressButtonSFX;
	public AudioClip AcceptedSFX;
	public AudioClip IncorrectSFX;

	private bool LastQuestionCorrect;

	private List<char> MissingLetters = new List<char>();
	private List<int> MissingIndices = new List<int>();

	private KrytenFileLogic KrytensFiles;


	/// <summary>
	/// Replaces the question list with the file definitions and uppercases each answer; the access
	/// level picks the question, and ShowQuestion later rereads it from KrytensFiles.AccessLevel.
	/// </summary>
	public void SetupKrytensFileLogic(KrytenFileLogic fileLogic, int accessLevel)
	{
		KrytensFiles = fileLogic;
		QuestionIndex = accessLevel;
		TheQuestions.Clear();
		foreach(KrytensFilesDefinitions.AccessLevelDef def in KrytensFiles.FileDefs.Questions)
		{
			Questions q = new Questions();
			q.Question = def.Question;
			q.Answer = def.Answer.ToUpper();
			TheQuestions.Add(q);
		}
	}

	/// <summary>
	/// Does nothing while a result is still showing, so the panel can't close before the timer
	/// reports it.
	/// </summary>
	public void OnExit() 
	{
		if(ResultTimer <= 0.0f)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The index picks both the button to hide and the shuffled letter, and that letter goes into
	/// the leftmost blank; for example pressing E on H_LL_ gives HELL_.
	/// </summary>
	public void OnPressedLetter(int index) 
	{
		Buttons[index].gameObject.SetActive(false);
		int missingIndex = CurrentAnswer.IndexOf('_');

		StringBuilder sb = new StringBuilder(CurrentAnswer);
		sb[missingIndex] = MissingLetters[index];
		CurrentAnswer = sb.ToString();

		AnswerText.text = CurrentAnswer;


		OneShot.clip = PressButtonSFX;
		OneShot.Play();
		CurrentLetterIndex++;
		if (CurrentLetterIndex >= NumMissingLetters) 
		{
			ShowResults ();
		}
	}

	public bool IsActive()
	{
		return gameObject.activeSelf;
	}

	// Use this for initialization
	void Start () 
	{
		instance = this;
		Anims = GetComponent<Animation> ();
		OneShot = GetComponent<AudioSource> ();
		ShowQuestion ();
	}

	AudioSource OneShot;

	Animation Anims;

	void Update()
	{
		if(ResultTimer > 0.0f)
		{
			ResultTimer -= Time.deltaTime;
			if(ResultTimer <= 0.0f)
			{
				// With file logic attached, the result is reported and the panel closed; otherwise
				// ShowQuestion advances only if LastQuestionCorrect is set.
				if(KrytensFiles != null)
				{
					if(LastQuestionCorrect)
					{
						KrytensFiles.PasswordAnsweredCorrectly();
					}
					else
					{
						KrytensFiles.PasswordAnsweredIncorrectly();
					}
					OnExit();
				}
				else
				{
					ShowQuestion();
				}
			}
		}
	}

	void ShowResults()
	{
		ResultTimer = ResultTime;

		Questions q = TheQuestions [QuestionIndex];
		Debug.Log ("Comp " + CurrentAnswer + " and " + q.Answer);
		if(string.Compare(CurrentAnswer, q.Answer, true) == 0)
		{
			Anims.Play ("KeypadCorrect");
			OneShot.clip = AcceptedSFX;
			OneShot.Play ();
			LastQuestionCorrect = true;
		}
		else
		{
			Anims.Play ("KeypadIncorrect");
			OneShot.clip = IncorrectSFX;
			OneShot.Play ();
		}

	}

	public bool ShowQuestion() 
	{
		if(LastQuestionCorrect)
		{
			QuestionIndex++;
		}

		// File logic overrides the increment above, so progress there comes only from its
		// AccessLevel.
		if(KrytensFiles != null)
		{
			QuestionIndex = KrytensFiles.AccessLevel;
		}


		if(QuestionIndex >= TheQuestions.Count) 
		{
			gameObject.SetActive(false);

			if(Door != null)
			{
				Door.OpenDoor();
			}

			return true;
		}

		CurrentLetterIndex = 0;

		MissingLetters.Clear ();
		MissingIndices.Clear ();

		//Show buttons again
		foreach (Button button in Buttons) 
		{
			button.gameObject.SetActive (true);
		}


		//Ask Question
		Questions q = TheQuestions [QuestionIndex];
		string Answer = q.Answer;

		int Index = QuestionIndex + 1;
		QuestionText.text = "SECURITY QUESTION " + Index + ":\n" + q.Question;

		//Pick evenly spaced letters.
		int startIndex = 1;

		// Blanks start at index 1 and step by Length / NumMissingLetters; a 12-letter answer with
		// 5 blanks gets numInc 2 and blanks at 1, 3, 5, 7 and 9.
		int numInc = Answer.Length / NumMissingLetters;

		for (int i = 0; i < NumMissingLetters; i++) 
		{
			char c = Answer[startIndex];
			// A space at the picked position moves the pick one place right.
			if(c == ' ')
			{
				startIndex++;
				c = Answer[startIndex];
			}
			MissingLetters.Add(c);
			MissingIndices.Add(startIndex);
			startIndex += numInc;
		}



		StringBuilder sb = new StringBuilder(Answer);

		for (int i = 0; i < MissingIndices.Count; i++) 
		{
			sb[MissingIndices[i]] = '_';
		}

		CurrentAnswer = sb.ToString();

		AnswerText.text = CurrentAnswer;

		//Randomize buttons
		for (int i = 0; i < MissingLetters.Count; i++) 
		{
			// Shuffles the letters in place so the button order doesn't give away the order of the
			// blanks.
			char swap = MissingLetters[i];
			int swapIndex = Random.Range(i, MissingLetters.Count);
			MissingLetters[i] = MissingLetters[swapIndex];
			MissingLetters[swapIndex] = swap;
		}

		//Put up letters on the buttons
		for (int i = 0; i < ButtonLetters.Length; i++) 
		{
			// ButtonLetters and Buttons share indices with MissingLetters, and OnPressedLetter
			// relies on this.
			ButtonLetters[i].text = MissingLetters[i].ToString();
		}

		LastQuestionCorrect = false;

		return false;
	}
}
