/*
 * Shows the score manager's total score, energy, energy progress toward the next ship level and
 * ship level on UI elements. It also shows the player's profile picture once a Facebook login is
 * present.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreHUD : MonoBehaviour {

    public Text MainScoreText;
    public Text EnergyScoreText;
    public Text ShipLevelText;
    public Image ProfilePic;
    public Image EnergyFill;
    private bool HasProfilePic;

    void Start() {
        if(GameMaster.instance) {
            // Registers with GameMaster and then fills the values in once; without a GameMaster
            // the HUD is left as authored.
            GameMaster.instance.SetScoreHUD(this);
            UpdateScores();
        }
    }

    public void OnPressedScoreHUD() {
    }
    public void UpdateScores()
    {
        ScoreManager score = ScoreManager.instance;
        if (score)
        {
            MainScoreText.text = score.TotalScore.ToString();
            EnergyFill.fillAmount = score.GetNextShipLevelProgress();
            EnergyScoreText.text = score.TotalEnergy.ToString();
            // ShipLevel is shown one-based, so level 0 displays as 1.
            ShipLevelText.text = (score.ShipLevel + 1).ToString();
        }
    }

    void Update() {
        if (SocialHandler.instance) {
            if (SocialHandler.instance.IsFBLoggedIn() && !HasProfilePic) {
                // Retried every frame until AsignProfilePic reports success, then not again.
                HasProfilePic = SocialHandler.instance.AsignProfilePic(ProfilePic);
            }
        }
    }
}
