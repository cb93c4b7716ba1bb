/*
 * Relays animation events: it ends the Kryten files through the linked logic when one is set,
 * starts the next blocking speech sequence, and plays an indexed audio source.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimSequenceLogic : MonoBehaviour
{
	public AudioSource[] AudioSources;
	public KrytenFileLogic KrytenGameLogic;


	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    public void FinishKrytenFiles()
    {
		if(KrytenGameLogic != null)
		{
			KrytenGameLogic.RestoredCaptainBollocks();
		}
    }

	public void TriggerNextCharacterNextSpeechBox(float delay)
	{
		CharacterTextBox.instance.StartNextSequence(delay);
	}

	/// <summary>
	/// Index must fall inside AudioSources, because it is used directly as an array index.
	/// </summary>
	public void PlayAudio(int Index)
	{
		AudioSources[Index].Play();
	}
}
