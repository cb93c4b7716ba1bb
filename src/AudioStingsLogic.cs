/*
 * Plays a random sting from the calm or action set, chosen by StingType, whenever a countdown runs
 * out. It then rearms the countdown with a randomised gap.
 */
using UnityEngine;

public class AudioStingsLogic : MonoBehaviour
{
	public enum Type
	{
		Calm,
		Action,
	}

	public float InbetweenTime = 20f;
	public float RandomAmountPercentage = 0.2f;
    public Type StingType;
	public AudioClip[] CalmStings;
	public AudioClip[] ActionStings;
	private float Timer;
	private AudioSource OneShot;

	// Use this for initialization
	void Start ()
	{
		OneShot = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Timer starts at zero, so the first sting plays on the first frame.
		Timer -= Time.deltaTime;
		if(Timer <= 0f)
		{
            if(StingType == Type.Action)
			    OneShot.clip = ActionStings[Random.Range(0, ActionStings.Length)];
            else
			    OneShot.clip = CalmStings[Random.Range(0, CalmStings.Length)];

			OneShot.Play();
            // The gap is InbetweenTime plus up to RandomAmountPercentage of it. With 20 and 0.2,
            // the next sting comes 20 to 24 seconds later.
            Timer = InbetweenTime + Random.Range(0f, InbetweenTime * RandomAmountPercentage);

		}
	}
}
