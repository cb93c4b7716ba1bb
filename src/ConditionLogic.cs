/*
 * Combines triggers into a condition each frame: all of them, or any one, must have triggered. The
 * overriding trigger, when set, must also have triggered. On turning true, the condition notifies
 * each action object once. OneShot stops checking after its first activation. OnOff deactivates
 * the action objects when the condition turns false. ToggleOn only re-arms so it can fire again.
 */
using UnityEngine;

public class ConditionLogic : MonoBehaviour
{
    public enum InputType
	{
		AllTriggersOn,
		AnyTriggerOn,
	}

	public enum ConditionType
	{
		OneShot,
		OnOff,
		ToggleOn,
	}

	public TriggerLogic[] Triggers;
	public InputType Input;
	public ConditionType Condition;
	public ActionObject[] ActionObjects;
	public TriggerLogic OverridingTrigger;

	private bool HasActivated;


	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Condition == ConditionType.OneShot && HasActivated)
		{
			return;
		}

		bool valid = false;
		if(Input == InputType.AllTriggersOn)
		{
			valid = true;
			// With empty Triggers, all-mode is true and any-mode is false.
			foreach(TriggerLogic trigger in Triggers)
			{
				if(!trigger.HasTriggered())
				{
					valid = false;
					break;
				}
			}
		}
		else if(Input == InputType.AnyTriggerOn)
		{
			valid = false;
			foreach(TriggerLogic trigger in Triggers)
			{
				if(trigger.HasTriggered())
				{
					valid = true;
					break;
				}
			}
		}

		if(OverridingTrigger != null)
		{
			if(!OverridingTrigger.HasTriggered())
			{
				valid = false;
			}
		}

		if(valid)
		{
			Activated();
		}

		if(Condition == ConditionType.OnOff || Condition == ConditionType.ToggleOn)
		{
			if(!valid)
			{
				Deactivate();
			}
		}
	}

	void Activated()
	{
		if(!HasActivated)
		{
			Debug.Log("Condition met");
			foreach(ActionObject obj in ActionObjects)
			{
				obj.ConditionActivated();
			}
			
			HasActivated = true;
		}
	}

	/// <summary>
	/// ToggleOn clears the flag without notifying anyone, so the next true frame activates the
	/// action objects again.
	/// </summary>
	void Deactivate()
	{
		if(HasActivated)
		{
			if(Condition != ConditionType.ToggleOn)
			{
				Debug.Log("Condition met");
				foreach(ActionObject obj in ActionObjects)
				{
					obj.ConditionDeactviated();
				}
			}
			HasActivated = false;
		}
	}
}
