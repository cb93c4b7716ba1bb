using UnityEngine;

/// <summary>
/// Holds a level's scanning points as its children. The level logic asks it after each completed
/// scan whether every point has now been scanned.
/// </summary>
public class ScanningPointManager : MonoBehaviour
{
	public static ScanningPointManager instance { get; private set; }

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// True once every scanning point below this object, hidden ones included, is scanned.
	/// </summary>
	public bool ScanComplete()
	{
		foreach (ScanningPoint point in GetComponentsInChildren<ScanningPoint>(true))
		{
			if (!point.IsScanned)
			{
				return false;
			}
		}
		return true;
	}
}
