/*
 * Runs scripted dialogue sequences held in an inspector array, looked up by tag or index, through
 * a static instance. Starting a sequence arms a delay, and Update then opens one of two boxes. The
 * blocking TextBox can pause the game and advances through OnPressedContinue. The non-blocking
 * SpeechBoxObj advances itself after each line's Duration. A line can play an animation once it is
 * dismissed, or run a command that hides the box. Both modes share Activated, TextStage and Timer,
 * so starting a sequence discards the progress of whatever was running.
 */
using UnityEngine;
using System;

public class CharacterTextBox : MonoBehaviour
{
	public enum Type
	{
		Blocking,
		Nonblocking,
	}

	[Serializable]
	public class TextBoxText
	{
		public string Text;
		public CommonDefs.CharacterName Character;
		public Animation TriggerAnim;
		public AnimationClip AnimClip;
		public string Command;
		public float Duration = 2f;
	}
	[Serializable]
	public class TextBoxSequence
	{
		public string Tag;
        public bool PauseGame;
		public TextBoxText[] Texts;
	}

    /// <summary>
    /// Assigned in Start, so it is null until this object has started.
    /// </summary>
    public static CharacterTextBox instance { get; private set; }
	public CharacterDefinitions Characters;
	public SpeechBox TextBox;
	public CharacterSpeechBox SpeechBoxObj;
	public GameObject ObjectReference;
	public TextBoxSequence[] Sequences;
	private TextBoxSequence CurrentSequence;
	private int CurrentSequenceIndex;
	private bool HasStarted;
	private float Timer;
	private Animation Anims;
	private Transform CurrentHighlight;
	private int TextStage;
	private bool Activated;
	private Type CurrentType;

    /// <summary>
    /// Returns the line count of the tagged sequence, or 0 when no sequence has that tag.
    /// </summary>
    public int GetNumSpeechesForTag(string tag)
    {
        int i = FindIndexFromTag(tag);
        if(i != -1)
        {
            return Sequences[i].Texts.Length;
        }

        return 0;
    }

    public int GetNumSpeechSequences()
    {
        return Sequences.Length;
    }

	public bool IsNonblockingActivated()
	{
		return Activated;
	}

	/// <summary>
	/// Reports true only for a blocking sequence, so CommonGameLogic.CanUpdate holds gameplay
	/// during blocking dialogue alone.
	/// </summary>
	public bool IsActivated()
	{
		if(CurrentType == Type.Blocking)
		{
			return Activated;
		}
		return false;
	}

	/// <summary>
	/// TextBox.OnPressContinue decides whether a press advances, and ProgressText runs only when it
	/// returns true.
	/// </summary>
	public void OnPressedContinue()
	{
		if(TextBox.OnPressContinue())
		{
			ProgressText();
		}
	}

	/// <summary>
	/// Shows line TextStage and then increments it, returning true once the sequence has ended.
	/// Before that, it plays the previous line's TriggerAnim if set, hiding the box and clearing
	/// Activated. For example, stage 0 shows Texts[0] and moves to 1, and the next press plays
	/// Texts[0]'s animation if it has one.
	/// </summary>
	bool ProgressText()
	{
		TextBoxSequence seq = CurrentSequence;
		if(TextStage > 0)
		{
			TextBoxText prevText = seq.Texts[TextStage-1];
			if(prevText.TriggerAnim != null)
			{
				TextBox.gameObject.SetActive(false);
				Activated = false;
				prevText.TriggerAnim.clip = prevText.AnimClip;
				prevText.TriggerAnim.Play();
			}
		}

		// Past the last line, it closes the box and undoes the pause that Update applied for
		// PauseGame sequences.
		if(TextStage >= seq.Texts.Length)
		{
			TextBox.gameObject.SetActive(false);
			Activated = false;
            if (seq.PauseGame)
            {
                if (GameMaster.instance)
                {
                    GameMaster.instance.PauseGame(false);
                }
                else
                {
                    Time.timeScale = 1f;
                }
            }
			return true;
		}

		TextBoxText txt = seq.Texts[TextStage];
		// An empty Text keeps the previous text and portrait. Text and Command must be non-null,
		// since their Length is read.
		if(txt.Text.Length > 0)
		{
			TextBox.SetText(txt.Text);
			Sprite sprite = Characters.GetSpeechBoxSprite(txt.Character);
			TextBox.SetCharacter(sprite);
		}

		// Any non-empty command closes the box. Only "ActivateObject" has an extra effect, which
		// is to enable ObjectReference.
		if(txt.Command.Length > 0)
		{
			if(txt.Command == "ActivateObject")
			{
				ObjectReference.SetActive(true);
			}

			TextBox.gameObject.SetActive(false);
			Activated = false;
		}

		TextStage++;
		return false;
	}

	// Use this for initialization
	void Start ()
	{
		Anims = GetComponent<Animation>();	
		TextBox.gameObject.SetActive(false);
		SpeechBoxObj.gameObject.SetActive(false);
        instance = this;
	}

	/// <summary>
	/// A sequence must exist after the current index, as index + 1 goes straight to Sequences.
	/// </summary>
	public void StartNextSequence(float startDelay)
    {
        StartSequence(CurrentSequenceIndex + 1, startDelay, Type.Blocking);
    }

    public void StartNonBlockingSequence(string tag, float startDelay)
    {
        int index = FindIndexFromTag(tag);
        if (index != -1)
        {
            StartSequence(index, startDelay, Type.Nonblocking);
        }
    }

	public void StartSequence(string tag, float startDelay)
	{
		int index = FindIndexFromTag(tag);
        if (index != -1)
        {
            StartSequence(index, startDelay, Type.Blocking);
        }
	}

	/// <summary>
	/// An index of -1 does nothing, so failed tag lookups are ignored. Both boxes stay hidden until
	/// the delay expires in Update.
	/// </summary>
	public void StartSequence(int index, float startDelay, Type type)
	{
		
        if (index != -1)
        {
			CurrentSequenceIndex = index;
            CurrentSequence = Sequences[index];
			CurrentType = type;
            Activated = true;
            HasStarted = false;
            TextStage = 0;
            Timer = startDelay;
			TextBox.gameObject.SetActive(false);
			SpeechBoxObj.gameObject.SetActive(false);
        }
	}

	/// <summary>
	/// Linear search where the first match wins for duplicate tags. A missing tag is logged and
	/// gives -1.
	/// </summary>
	int FindIndexFromTag(string tag)
	{
		for (int test = 0; test < Sequences.Length; test++) 
		{
			if(Sequences[test].Tag == tag)
			{
				return test;
			}
		}

		Debug.Log("Couldn't find speech for tag " + tag);
		return -1;
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (Activated)
        {
            if (!HasStarted)
            {
                Timer -= Time.deltaTime;
                // When the delay expires the box opens once, and HasStarted stops this branch from
                // repeating.
                if (Timer < 0f)
                {
                    if (CurrentType == Type.Blocking)
                    {
                        TextBox.gameObject.SetActive(true);
						// Shows the first line at once, so the player sees it without pressing
						// continue.
						ProgressText();
                        if (CurrentSequence.PauseGame)
                        {
                            if (GameMaster.instance)
                            {
                                GameMaster.instance.PauseGame(true);
                            }
                            else
                            {
                                // With no game master, time is frozen directly. A blocking box
                                // advances on presses, not time, so it still works.
                                Time.timeScale = 0f;
                            }
                        }
                    }
					else if(CurrentType == Type.Nonblocking)
					{
						SpeechBoxObj.gameObject.SetActive(true);
						SetupNonBlockingText();
					}
                    HasStarted = true;
                }
            }
			else if(CurrentType == Type.Nonblocking)
			{
				// In non-blocking mode each line's Duration counts down, and then the next line
				// shows.
				Timer -= Time.deltaTime;
                if (Timer < 0f)
                {
					SetupNonBlockingText();
                }
			}
        }
	}

	/// <summary>
	/// Shows line TextStage and arms Timer with its Duration, or hides the box and clears Activated
	/// past the end. A Duration of 0 makes Timer go negative on the next frame, so that line shows
	/// for a single frame.
	/// </summary>
	void SetupNonBlockingText()
	{
		TextBoxSequence seq = CurrentSequence;

		if(TextStage >= seq.Texts.Length)
		{
			SpeechBoxObj.gameObject.SetActive(false);
			Activated = false;
			return;
		}

		TextBoxText txt = seq.Texts[TextStage];
		if(txt.Text.Length > 0)
		{
			SpeechBoxObj.SetText(txt.Text);
			Sprite sprite = Characters.GetSpeechBoxSprite(txt.Character);
			SpeechBoxObj.SetCharacter(sprite);
		}

		if (txt.Duration == 0f)
        {
            Debug.Log("The duration on the non-blocking text box is zero.");
        }
		Timer = txt.Duration;
		TextStage++;
	}
}
