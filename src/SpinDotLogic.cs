/*
 * Moves a dragged dot around a circle centred on MidPos and fills a power bar as it goes. Each
 * drag event turns mouse movement into added angle, then puts the dot on a circle of radius Range
 * at that angle. Drag speed sets the sound volume, and power raises the pitch. When power passes 1
 * it calls GameLogic.SpinnyThingComplete, plays the off animation and ignores further drags.
 * OnDotDragBegin has to run before OnDotDrag so that LastPos holds the start of the drag.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinDotLogic : MonoBehaviour {

    private const float TwoPi = Mathf.PI * 2f;

	public Transform Dot;
    public Transform MidPos;
    public Image PowerBar;
    public AudioSource SpinSound;
    public FixKrytenLogic GameLogic;

    public float Range = 20f;
    public float Speed = 1f;
    public float ConstVelFactor = 0.1f;
    public float PowerLevelFactor = 0.01f;
    public float VelToSoundMult = 0.1f;

    Vector3 LastPos;
    Vector3 MiddlePos;
    float SpinValue;
    float FillAmount;
    bool Finished;
    Animation Anims;

    public void OnDotDragBegin()
    {
        if (!Finished)
        {
            LastPos = Input.mousePosition;
        }
    }

    public void OnDotDrag()
    {
        if (!Finished)
        {
            Vector3 vel = new Vector3(Input.mousePosition.x - LastPos.x, Input.mousePosition.y - LastPos.y, 0f);
            Dot.position += vel;

            // Uses the sum of the absolute axis moves, so any motion counts. For example, a move
            // of (3, -4) with ConstVelFactor 0.1 gives 0.7.
            float velMag = (Mathf.Abs(vel.x) + Mathf.Abs(vel.y)) * ConstVelFactor;
            float sound = velMag * VelToSoundMult;

            if (sound > 1f)
            {
                sound = 1f;
            }
            SpinSound.volume = sound;

            // Handles differing rotational velocities
            float yVel = 0f;
            // The angle starts at the top and runs clockwise (x uses sin, y uses cos). On the
            // right half the dot moves downward, so only a downward drag adds here; on the left
            // half only an upward drag adds.
            if (SpinValue < Mathf.PI)
            {
                if (vel.y < 0f)
                {
                    yVel += -vel.y;
                }
            }
            else
            {
                if (vel.y > 0f)
                {
                    yVel += vel.y;
                }
            }

            // Handles differing rotational velocities
            float xVel = 0f;
            // On the top half (angle outside π/2 to 3π/2) a rightward drag follows the circle; on
            // the bottom half a leftward drag does.
            if (SpinValue > Mathf.PI * 0.5f && SpinValue < Mathf.PI * 1.5f)
            {
                if (vel.x < 0f)
                {
                    xVel += -vel.x;
                }
            }
            else
            {
                if (vel.x > 0f)
                {
                    xVel += vel.x;
                }
            }

            // A drag against the circle's direction still adds velMag, so SpinValue only grows
            // while Speed is positive.
            float spinValueToAdd = (xVel + yVel + velMag) * Speed;
            SpinValue += spinValueToAdd;

            // clamps it in range
            if (SpinValue > TwoPi)
            {
                // The remainder keeps SpinValue within 0 to 2π however far one step goes.
                SpinValue %= TwoPi;
            }
            
            // update actual target transform
            Vector3 NewPos = new Vector3(Mathf.Sin(SpinValue) * Range, Mathf.Cos(SpinValue) * Range, 0f);
            // Replaces the raw drag offset added earlier, which snaps the dot back onto the
            // circle.
            Dot.position = MiddlePos + NewPos;

            LastPos = Input.mousePosition;

            FillAmount += spinValueToAdd * PowerLevelFactor;

            SpinSound.pitch = 1f + FillAmount * 0.5f;

            // With PowerLevelFactor 0.01 and Speed 1, the bar fills after about 100 radians of
            // spin, roughly 16 turns.
            if (FillAmount <= 1f)
            {
                PowerBar.fillAmount = FillAmount;
            }
            else
            {
                GameLogic.SpinnyThingComplete();
                Anims.Play("SpinnyThingOff");
                SpinSound.volume = 0f;
                Finished = true;
            }
        }
    }

    public void OnDotDragEnd()
    {
        // Only the volume is reset on release; the pitch keeps its power-based value.
        SpinSound.volume = 0f;
    }

	// Use this for initialization
	void Start ()
    {
        Finished = false;
        SpinValue = 0f;
        // The centre is read once here, so moving MidPos later does not move the circle.
        MiddlePos = MidPos.position;

        PowerBar.fillAmount = 0f;

        SpinSound.volume = 0f;

        Anims = GetComponent<Animation>();
	}
}
