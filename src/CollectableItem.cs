/*
 * A player pickup that reports itself to the score manager if present, plays its own sound and is
 * destroyed half a second later.
 */
using UnityEngine;

public class CollectableItem : MonoBehaviour 
{
	public int CollectableIndex;

	// Use this for initialization
	void Start () 
	{
	
	}

	void OnTriggerEnter(Collider other) 
    {
        if (other.CompareTag("Player"))
        {
			// CollectableIndex is 1-based and 0 is treated as 1, so both report slot 0.
			if(CollectableIndex == 0)
			{
				CollectableIndex = 1;
			}

			if(ScoreManager.instance)
			{
            	ScoreManager.instance.CollectItem(CollectableIndex-1);
			}
            AudioSource sfx = GetComponent<AudioSource>();
            sfx.Play();
			Destroy(this.gameObject, 0.5f);
			Debug.Log("Item Collected");
        }
	}

}
