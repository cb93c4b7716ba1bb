/*
 * Holds per-node settings, a delay and an idle animation choice, and when ReachedNode is called
 * fires ConditionActivated on every attached action.
 */
using UnityEngine;


//Try and use this instead of paths...
public class NodeLogic : MonoBehaviour
{
	public enum IdleAnimTypes
	{
		None = 0,
		HandsOnHips,
		StandLook,
		Interact,
		Grab,
	}

	public float TimeDelay;

	public IdleAnimTypes IdleAnimIndex;

	public ActionObject[] TriggerActions;

	public void ReachedNode()
	{

		if(TriggerActions.Length > 0)
		{
			foreach(ActionObject action in TriggerActions)
			{
				action.ConditionActivated();
			}
		}

	}

}
