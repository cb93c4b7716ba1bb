using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds no logic; Start and Update are empty.
/// </summary>
public class CutsceneManager : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {


	}
}
