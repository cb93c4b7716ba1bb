/*
 * A single-use trigger volume. When the player enters, it starts the tagged sequence as blocking
 * or non-blocking and then destroys itself. It uses the gunner logic's speech box when none is
 * assigned.
 */
using UnityEngine;

public class CharacterTextboxTrigger : MonoBehaviour 
{
	public CharacterTextBox.Type BoxType;
	public CharacterTextBox TextBox;
	public string Tag;
	public float StartDelay;



	// Use this for initialization
	void Start () 
	{
		if(TextBox == null && GunnerLogic.instance)
		{
			TextBox = GunnerLogic.instance.SpeechBox;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	void OnTriggerEnter(Collider other) 
    {
		if (other.CompareTag("Player"))
		{
			if(BoxType == CharacterTextBox.Type.Blocking)
			{
				TextBox.StartSequence(Tag, StartDelay);
			}
			else 
			{
				TextBox.StartNonBlockingSequence(Tag, StartDelay);
			}
			Destroy(this.gameObject);
		}
    }
}
