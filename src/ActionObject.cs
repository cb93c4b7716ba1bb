/*
 * Drives one object's reaction to an external condition turning on or off, according to Type:
 * playing the activate or deactivate clip, setting or flipping the GameObject's active state, or
 * flipping a LaserHazard on the same object. IsActive holds the last state set, so toggles flip
 * from it. Awake caches Anims for Animation mode before any condition call.
 */
using UnityEngine;

public class ActionObject : MonoBehaviour
{
    public enum ActionType
    {
        Animation,
        Activity,
        ToggleActivity,
        ToggleLaser
    }

    public ActionType Type;

    public AnimationClip ActivateClip;

    public AnimationClip DeactivateClip;

    public bool IsDisableAtStart;

    /// <summary>
    /// Starts true, so the first toggle turns the object or laser off.
    /// </summary>
    private bool IsActive = true;

    private bool PendingReset;

    private Animation Anims;

    public void Reset()
    {
        PendingReset = true;
    }

    public void ConditionActivated()
    {
        if (Type == ActionType.Animation)
        {
            Anims.clip = ActivateClip;

            Anims.Play();

            Debug.Log("Play Activate anim");
        }
        else if (Type == ActionType.Activity)
        {
            SetActivity(true);
        }
        else if (Type == ActionType.ToggleActivity)
        {
            ToggleActivity();
        }
        else if (Type == ActionType.ToggleLaser)
        {
            ToggleLaser();
        }
    }

    /// <summary>
    /// There is no ToggleLaser branch, so deactivation leaves a laser unchanged.
    /// </summary>
    public void ConditionDeactviated()
    {
        if (Type == ActionType.Animation)
        {
            Anims.clip = DeactivateClip;

            Anims.Play();
        }
        else if (Type == ActionType.Activity)
        {
            SetActivity(false);
        }
        else if (Type == ActionType.ToggleActivity)
        {
            // Deactivation flips state just as activation does, so each condition change
            // alternates visibility.
            ToggleActivity();
        }
    }
    
    // Toggle the visibiliy of any game object that we're attached to
    void ToggleActivity()
    {
        IsActive = !IsActive;
        gameObject.SetActive(IsActive);
    }

    // Set the visibility of any game object that we're attached to
    void SetActivity(bool OnOff)
    {
        IsActive = OnOff;
        gameObject.SetActive(OnOff);
    }

    void ToggleLaser()
    {
        IsActive = !IsActive;

        // Without a LaserHazard only IsActive changes.
        LaserHazard LaserH = GetComponent<LaserHazard>();

        if (LaserH)
        {
            LaserH.SetLaserActivity(IsActive);
        }
    }

    void Awake()
    {
        if (Type == ActionType.Animation)
        {
            Anims = GetComponent<Animation>();

            // Stops the default clip playing on load, so only conditions choose what plays.
            Anims.playAutomatically = false;
        }
    }

    void Start()
    {
        if (IsDisableAtStart)
        {
            if (Type == ActionType.Animation)
            {
                // Animation objects stay enabled and play the deactivate clip instead of being
                // hidden.
                ConditionDeactviated();
            }
            else
            {
                IsActive = false;

                gameObject.SetActive(false);
            }
        }
    }

    void Update()
    {
        // The flag clears only after the clip plays, so with no DeactivateClip it stays set.
        if (PendingReset && DeactivateClip != null)
        {
            Anims.clip = DeactivateClip;

            Anims.Play();

            PendingReset = false;
        }
    }
}
