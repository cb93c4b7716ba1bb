/*
 * On start, plays the Animation clip named "Pose" followed by PoseIndex, such as "Pose1".
 */
using UnityEngine;

public class SkeletonPoser : MonoBehaviour {

	private Animation Anims;

	public int PoseIndex = 1;

	// Use this for initialization
	void Start () {
		Anims = GetComponent<Animation>();
		Anims.Play("Pose" + PoseIndex);
	}
}
