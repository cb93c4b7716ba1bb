/*
 * Runs a scripted tutorial that shows one TutTexts entry per step, starting after StartDelay. Each
 * entry can set speech text, a voice clip, an animation, a flashing highlight and a command that
 * drives the tab screen. TutorialStage indexes the next entry. Showing the last one hides the skip
 * button and stores "CompletedTutorial" in PlayerPrefs. The "EnterName" command opens the touch
 * keyboard and blocks progress until it closes. Confirming the keyboard sends the name to
 * SocialHandler and logs on through DatabaseInterface.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialKrytenLogic : MonoBehaviour
{
	[System.Serializable]
	public class TutorialText
	{
		public string Text;
		public AudioClip Audio;
		public AnimationClip Anim;
		public Transform Highlight;
		public string Command;
	}

	public float StartDelay = 1f;
	public SpeechBox TextBox;
	public AudioSource VOAudioSource;
	public Transform SkipButton;
	public Text PlayerName;

	public TutorialText[] TutTexts;
	public float FlashTime = 0.25f;

	bool HasStarted = false;
	float Timer;
	Animation Anims;
	Transform CurrentHighlight;

	bool ShowKeyboard = false;
	TouchScreenKeyboard Keyboard = null;
	string InputText;
	float FlashTimer;
	int TutorialStage;
	

	// Use this for initialization
	void Start()
	{
		Anims = GetComponent<Animation>();
		TextBox.gameObject.SetActive(false);
		// Update counts Timer down and shows the first entry once it drops below zero.
		Timer = StartDelay;
	}

	// Update is called once per frame
	void Update()
	{
		if (!HasStarted)
		{
			Timer -= Time.deltaTime;
			if (Timer < 0f)
			{
				TextBox.gameObject.SetActive(true);
				ProgressTutorial();
				HasStarted = true;
			}
		}

		if (CurrentHighlight != null)
		{
			FlashTimer -= Time.deltaTime;
			if (FlashTimer < 0f)
			{
				// The highlight toggles every FlashTime seconds. With 0.25 it completes one on/off
				// blink every half second.
				CurrentHighlight.gameObject.SetActive(!CurrentHighlight.gameObject.activeSelf);
				FlashTimer = FlashTime;
			}
		}

		if (ShowKeyboard && Keyboard != null)
		{
			InputText = Keyboard.text;
			// A cancelled keyboard also reports done; only the cancel branch below takes it.
			if (Keyboard.done && !Keyboard.wasCanceled)
			{
				// ShowKeyboard is cleared first because ProgressTutorial refuses to advance while
				// it is set.
				ShowKeyboard = false;
				ProgressTutorial();
				SocialHandler.instance.SetUserName(Keyboard.text);
				DatabaseInterface.instance.LogOn();
			}
			if (Keyboard.wasCanceled)
			{
				ShowKeyboard = false;
				ProgressTutorial();
			}
		}
	}

	public void OnPressedContinue()
	{
		// The speech box decides whether the press finished its current text. Only then does the
		// tutorial advance.
		if (TextBox.OnPressContinue())
		{
			ProgressTutorial();
		}
	}

	public void SkipTutorial()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
		if (CurrentHighlight != null)
		{
			CurrentHighlight.gameObject.SetActive(false);
			CurrentHighlight = null;
		}
		if (GameMaster.instance)
		{
			GameMaster.instance.HideTabScreen();
		}
		// Jumping the stage to the end makes any later ProgressTutorial call return without
		// showing anything.
		TutorialStage = TutTexts.Length;
		gameObject.SetActive(false);
		if (SkipButton!=null)
		{
			SkipButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns true only on the call that shows the final entry. Returns false while the keyboard
	/// is open or once every entry has been shown.
	/// </summary>
	bool ProgressTutorial()
	{
		if (ShowKeyboard)
		{
			return false;
		}

		// After the last entry there is nothing more to show.
		if (TutorialStage >= TutTexts.Length)
		{
			return false;
		}
		TutorialText cur = TutTexts[TutorialStage];

		if (CurrentHighlight != null)
		{
			CurrentHighlight.gameObject.SetActive(false);
			CurrentHighlight = null;
		}

		// An empty Text keeps the previous line in the box, so an entry can carry only audio,
		// animation or a command.
		if (cur.Text.Length > 0)
		{
			TextBox.SetText(cur.Text);
		}

		if (cur.Audio != null)
		{
			VOAudioSource.Stop();
			VOAudioSource.clip = cur.Audio;
			VOAudioSource.Play();
		}

		if (cur.Anim != null)
		{
			Anims.clip = cur.Anim;
			Anims.Play();
		}

		if (cur.Highlight != null)
		{
			CurrentHighlight = cur.Highlight;
			CurrentHighlight.gameObject.SetActive(true);
		}

		if (cur.Command != null)
		{
			if (cur.Command == "OpenPanel")
			{
				if (GameMaster.instance)
				{
					GameMaster.instance.ShowTabScreen();
					// ShowTabScreen pauses the game. Unpausing straight away keeps the
					// Time.deltaTime-driven flashing and keyboard polling running.
					GameMaster.instance.PauseGame(false);
				}
			}
			else if (cur.Command == "ClosePanel")
			{
				if (GameMaster.instance)
				{
					GameMaster.instance.HideTabScreen();
				}
			}
			else if (cur.Command == "SelectProfile")
			{
				if (GameMaster.instance)
				{
					// SelectProfile and SelectCollection rely on an earlier OpenPanel, since
					// GetTabScreen returns null when no tab screen is shown.
					TabScreen TabScr = GameMaster.instance.GetTabScreen();
					TabScr.OnPressedProfile();
				}
			}
			else if (cur.Command == "SelectCollection")
			{
				if (GameMaster.instance)
				{
					TabScreen TabScr = GameMaster.instance.GetTabScreen();
					TabScr.OnPressedCollections();
				}
			}
			if (cur.Command == "EnterName")
			{
				BringupKeyboard();
			}
		}

		// The stage still advances when the keyboard opens, so the following entry appears as soon
		// as the keyboard closes.
		TutorialStage++;
		if (TutorialStage >= TutTexts.Length)
		{
			if (SkipButton != null)
			{
				SkipButton.gameObject.SetActive(false);
			}
			UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
			string keyval = "CompletedTutorial";
			PlayerPrefs.SetInt(keyval, 1);
			PlayerPrefs.Save();
			return true;
		}
		return false;
	}

	void BringupKeyboard()
	{
		InputText = string.Empty;
		ShowKeyboard = true;
		// Update polls this keyboard every frame for its text and its done or cancelled state.
		Keyboard = TouchScreenKeyboard.Open(InputText);
	}
}
