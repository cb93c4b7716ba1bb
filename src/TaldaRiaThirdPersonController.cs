using UnityEngine;

/// <summary>
/// Movement and health of a TaldaRia character. The player's PlayerRunnerController or an AI
/// controller on the same object calls Move every frame; hazards, projectiles and cars call
/// HitCharacter. A character whose health reaches zero is dead: it stops moving and firing.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class TaldaRiaThirdPersonController : MonoBehaviour
{
	// 100 is full health; ExploreShipLogic caps pickups at that.
	public float m_Health = 100.0f;

	// Ground speed in units per second for a move of length 1, so a move of 0.5 walks at half
	// speed. Driving replaces it with the car's speed.
	public float m_MoveSpeed = 3.0f;
	public float m_CreepSpeedMultiplier = 0.5f;
	// Fraction of the turn toward the move direction made per second.
	public float m_TurnSpeed = 10.0f;
	// While firing is held, the gun fires again after this many seconds.
	public float m_FireRepeatTime = 1.0f;

	// Set in Awake from this object's Rigidbody.
	public Rigidbody m_Rigidbody;

	Animator m_Animator;
	GunProjectiles m_Gun;
	bool m_HasGun = true;
	bool m_IsCreeping;
	bool m_IsFiring;
	float m_FireTimer;
	string m_IdleAnimation;

	void Awake()
	{
		m_Rigidbody = GetComponent<Rigidbody>();
		m_Animator = GetComponent<Animator>();
		m_Gun = GetComponent<GunProjectiles>();
	}

	/// <summary>
	/// Sets the Rigidbody's ground velocity to the move and turns the character toward it. The
	/// vertical velocity is left to gravity, so only the ground-plane part of the move counts. A
	/// zero move stops the character where it stands and keeps its facing. Crouching moves at the
	/// creeping speed; no caller jumps, so jump is not acted on.
	/// </summary>
	public void Move(Vector3 move, bool crouch, bool jump)
	{
		if (m_Health <= 0.0f)
		{
			move = Vector3.zero;
		}

		move.y = 0.0f;

		float speed = m_MoveSpeed;
		if (m_IsCreeping || crouch)
		{
			speed *= m_CreepSpeedMultiplier;
		}

		Vector3 velocity = move * speed;
		velocity.y = m_Rigidbody.velocity.y;
		m_Rigidbody.velocity = velocity;

		if (move.sqrMagnitude > 0.0f)
		{
			// Walking on ends any idle animation played at a node.
			if (m_IdleAnimation != null)
			{
				if (m_Animator)
				{
					m_Animator.SetBool(m_IdleAnimation, false);
				}
				m_IdleAnimation = null;
			}

			Quaternion target = Quaternion.LookRotation(move);
			transform.rotation = Quaternion.Slerp(transform.rotation, target, Mathf.Clamp01(m_TurnSpeed * Time.deltaTime));
		}
	}

	/// <summary>
	/// Damage is taken from health, which stops at zero. The vector is a push given to the
	/// Rigidbody as an impulse; the callers pass zero. Hits on a dead character are ignored.
	/// </summary>
	public void HitCharacter(Vector3 force, float damage)
	{
		if (m_Health <= 0.0f)
		{
			return;
		}

		m_Health -= damage;
		m_Rigidbody.AddForce(force, ForceMode.Impulse);

		DamageMaterial damageMat = GetComponent<DamageMaterial>();
		if (damageMat)
		{
			damageMat.TakeDamage(damage);
		}

		if (m_Health <= 0.0f)
		{
			m_Health = 0.0f;
			FiringBazookoid(false);
			m_Rigidbody.velocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Takes the gun away for good: the character idles without a weapon and never fires.
	/// </summary>
	public void SetNoGun()
	{
		m_HasGun = false;
		FiringBazookoid(false);
		if (m_Animator)
		{
			m_Animator.SetBool("NoGun", true);
		}
	}

	/// <summary>
	/// The car moves at the given speed for a full move and the Rigidbody takes the car's mass.
	/// </summary>
	public void SetAsDriving(float speed, float mass)
	{
		m_MoveSpeed = speed;
		m_Rigidbody.mass = mass;
	}

	/// <summary>
	/// A creeping character moves at m_CreepSpeedMultiplier of its speed.
	/// </summary>
	public void SetCreeping(bool onOff)
	{
		m_IsCreeping = onOff;
	}

	/// <summary>
	/// Starting to fire shoots the gun (GunProjectiles on this object) at once; holding it fires
	/// again every m_FireRepeatTime seconds until it is released. A character without a gun, or a
	/// dead one, does not fire.
	/// </summary>
	public void FiringBazookoid(bool firing)
	{
		if (!m_HasGun || (m_Health <= 0.0f))
		{
			firing = false;
		}

		if (firing && !m_IsFiring)
		{
			Shoot();
		}
		m_IsFiring = firing;
	}

	/// <summary>
	/// Plays the node's idle animation (a NodeLogic.IdleAnimTypes value) by setting the Animator
	/// bool of that name until the character walks on.
	/// </summary>
	public void PlayIdleAnimation(int index)
	{
		if (m_IdleAnimation != null && m_Animator)
		{
			m_Animator.SetBool(m_IdleAnimation, false);
		}

		m_IdleAnimation = ((NodeLogic.IdleAnimTypes)index).ToString();
		if (m_Animator)
		{
			m_Animator.SetBool(m_IdleAnimation, true);
		}
	}

	void Shoot()
	{
		m_FireTimer = m_FireRepeatTime;
		if (m_Gun)
		{
			m_Gun.Fire();
		}
	}

	void Update()
	{
		if (m_IsFiring)
		{
			m_FireTimer -= Time.deltaTime;
			if (m_FireTimer <= 0.0f)
			{
				Shoot();
			}
		}
	}
}
