/*
 * Shows the ship level as one-based and the bonus as a truncated whole percent, for example 0.129
 * becomes "12%". Exit closes this screen through GameMaster.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeScreenLogic : MonoBehaviour
{
	public Text ShipsLevel;
	public Text ScorePercentage;

	// Use this for initialization
	void Start () {
		int level = ScoreManager.instance.ShipLevel + 1;
		ShipsLevel.text = level.ToString();
		ScorePercentage.text = ((int)(ScoreManager.instance.GetShipLevelBonus()*100f)).ToString()+"%";

	}

	public void OnPressedExit()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
		GameMaster.instance.HideUpgradeScreen();
	}
}
