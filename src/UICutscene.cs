/*
 * Drives a dialogue cutscene. Each continue press pulls the next line from EpisodeManager and
 * either shows it in the speech box or, for lines starting with the PlayAnim tag, plays the named
 * clip. Certain speakers swap in a location background, hide the character and move the speech
 * box. Other speakers restore the saved background and set the character sprite. SpeechBoxNodes
 * needs at least four entries: 0 is the normal box spot, 1 is the background-speaker spot, and 2
 * and 3 are the box and character spots for Jim and Rachel.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICutscene : MonoBehaviour
{
	private const string kPlayAnimTag = "<PlayAnim>";
	
	public CutSceneCharacter Character;
	public SpeechBox TheSpeechBox;
	public RawImage Background;
	public ThemeDefinitions ThemeDefs;
	public Transform[] SpeechBoxNodes;
	public Animation CutsceneAnims;
	public GameObject[] HideWhenSpeechBoxIsVisible;
	public Transform SkipButton;

	public float StartDelay = 1f;

	bool CompletedDialog = false;
	 
	/// <summary>
	/// Holds the texture replaced by a background speaker. Null means no swap is active.
	/// </summary>
	Texture PreviousBackground = null;
	float StartTimer = 0f;
	bool Started;
	
	Vector3 NormalCharacterPos;

	// Use this for initialization
	void Start ()
	{
		NormalCharacterPos = Character.transform.position;
		Started = false;
		CompletedDialog = false;
		PreviousBackground = null;
		StartTimer = 0f;
		Debug.Log("Start UI Cutscene");
		
		if (EpisodeManager.instance)
		{
			Background.texture = ThemeDefs.GetBackgroundTexture(EpisodeManager.instance.GetCurrentLocation());
		}
		
		ProgressDialogText();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Presses are ignored until StartDelay seconds have passed. After that Started stays true.
		if (StartTimer < StartDelay)
		{
			StartTimer+=Time.deltaTime;
			if (StartTimer >= StartDelay)
			{
				Started = true;
			}
		}
		// A flag raised on EpisodeManager triggers one background reload for the current location,
		// then it is cleared here.
		if (EpisodeManager.instance != null && EpisodeManager.instance.CheckBackgroundImage)
		{
			Background.texture = ThemeDefs.GetBackgroundTexture(EpisodeManager.instance.GetCurrentLocation());
			EpisodeManager.instance.CheckBackgroundImage = false;
		}
	}

	public void OnSkip()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
		if (EpisodeManager.instance)
		{
			EpisodeManager.instance.ProgressMission();
		}
	}

	public void OnPressedContinue()
	{
		// Presses are ignored while a sequence animation plays or before the start delay ends.
		if (CutsceneAnims.isPlaying)
		{
			return;
		}
		if (!Started)
		{
			return;
		}
		if (TheSpeechBox.OnPressContinue())
		{
			// CompletedDialog means the line just shown was the last one. ProgressMission's result
			// decides whether a new dialogue starts on this screen.
			if (CompletedDialog)
			{
				// Mission complete
				bool GameComplete = EpisodeManager.instance.ProgressMission();

				CompletedDialog = false;

				if (GameComplete)
				{
					ProgressDialogText();
				}
			}
			else
			{
				ProgressDialogText();	
			}
		} 
	}

	void ProgressDialogText()
	{
		Debug.Log("ProgressDialogText");
		if (EpisodeManager.instance.HasValidDialog())
		{
			EpisodeDefs.DialogueText Td = EpisodeManager.instance.ProgressDialog(out CompletedDialog);
			// For example "<PlayAnim>Intro" plays the clip "Intro" and hides the speech box. Only
			// the plain-text path hides HideWhenSpeechBoxIsVisible.
			if (Td.Text.StartsWith(kPlayAnimTag))
			{
				PlaySequenceAnim(Td.Text);
				TheSpeechBox.gameObject.SetActive(false);
			}
			else
			{
				foreach(GameObject obj in HideWhenSpeechBoxIsVisible)
				{
					obj.SetActive(false);
				}
				TheSpeechBox.gameObject.SetActive(true);
				TheSpeechBox.SetText(Td.Text);
			}

			if (Td.Character==CommonDefs.CharacterName.Exponoid || 
				Td.Character==CommonDefs.CharacterName.ExponoidRimmer ||
				Td.Character==CommonDefs.CharacterName.ShotGuy||
				Td.Character==CommonDefs.CharacterName.BarkerMonitor ||
				Td.Character==CommonDefs.CharacterName.DustPiles)
			{

				// Only the first speaker in an unbroken run saves the background and swaps it, so
				// a different background speaker straight after keeps the first one's background.
				if (PreviousBackground == null)
				{
					PreviousBackground = Background.texture;
					if (Td.Character==CommonDefs.CharacterName.ExponoidRimmer)
					{
						Background.texture = ThemeDefs.GetBackgroundTexture(CommonDefs.Location.ExponoidsRimmer);
					}
					else if (Td.Character==CommonDefs.CharacterName.ShotGuy)
					{
						Background.texture = ThemeDefs.GetBackgroundTexture(CommonDefs.Location.ShotGuy);
					}
					else if (Td.Character==CommonDefs.CharacterName.Exponoid)
					{
						Background.texture = ThemeDefs.GetBackgroundTexture(CommonDefs.Location.Exponoids);
					}
					else if (Td.Character==CommonDefs.CharacterName.BarkerMonitor)
					{
						Background.texture = ThemeDefs.GetBackgroundTexture(CommonDefs.Location.PodMessage);
					}
					else if (Td.Character==CommonDefs.CharacterName.DustPiles)
					{
						Background.texture = ThemeDefs.GetBackgroundTexture(CommonDefs.Location.DustPiles);
					}
					Character.gameObject.SetActive(false);
					TheSpeechBox.transform.position = SpeechBoxNodes[1].position;
				}
			}
			else
			{
				// if there was a previous background, set back to normal
				if (PreviousBackground)
				{
					Character.gameObject.SetActive(true);
					Background.texture = PreviousBackground;
					PreviousBackground = null;
				}

				// Move the speech box if need be
				TheSpeechBox.transform.position = SpeechBoxNodes[0].position;
				
				Sprite spchar = EpisodeManager.instance.GetCharacterSprite(Td.Character, Td.CharacterVariation);
				Character.SetCharacter(spchar);
			}

			// Put the cutscene character in the normal place
			Character.transform.position = NormalCharacterPos;

			// Jim and Rachel get special treatment as they don't appear in any other speaking parts
			if (Td.Character==CommonDefs.CharacterName.Rachel || Td.Character==CommonDefs.CharacterName.Jim)
			{
				TheSpeechBox.transform.position = SpeechBoxNodes[2].position;
				Character.transform.position = SpeechBoxNodes[3].position;
			}
		}
		else
		{
			// With no valid dialogue the flag is cleared, so the next press retries
			// ProgressDialogText instead of progressing the mission.
			CompletedDialog = false;
		}
	}

	void PlaySequenceAnim(string name)
	{
		// Strips the tag prefix, leaving only the clip name.
		string animname = name.Substring(kPlayAnimTag.Length);
		Debug.Log("PlaySequenceAnim "+animname);
		CutsceneAnims.Play(animname);
	}
}
