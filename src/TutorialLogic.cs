/*
 * Shows one timed tutorial box, either after StartDelay counts down (FromStart) or when
 * TriggerObject enters this object's trigger. Finished stops the countdown once the box exists,
 * and the Tutorial handle prevents a second box.
 */
using UnityEngine;

public class TutorialLogic : MonoBehaviour
{
	public enum TutType
	{
		FromStart,
		Triggered
	};

	public TutType Type;
	public float TutorialTime = 4f;
	public float StartDelay = 1f;
	public string TutorialText;
	public Transform TriggerObject;
	public Transform TutorialBoxPrefab;

	Transform Tutorial;
	bool Finished;


	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (!Finished && Type == TutType.FromStart)
		{
			StartDelay -= Time.deltaTime;
			if (StartDelay <= 0f)
			{
				ShowTutorialBox();			
			}
		}
	}

	void ShowTutorialBox()
	{
		if (Tutorial == null)
		{
			Tutorial = Instantiate(TutorialBoxPrefab);
			Tutorial.gameObject.SetActive(true);
			TutorialBox tut = Tutorial.GetComponent<TutorialBox>();
			if (tut)
			{
				tut.SetTutorialText(TutorialText, TutorialTime);
			}
			Finished = true;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		Debug.Log("Triggered");
		// Compares transforms exactly, so a child collider of TriggerObject does not show the box.
		// This check runs for either TutType.
		if (other.transform == TriggerObject)
		{
			Debug.Log("Show tutorial");
			ShowTutorialBox();
		}
	}
}
