/*
 * Abstract base for enemies that steer at a shared target or wander, setting Rigidbody velocity
 * every physics step. FixedUpdate runs calculateIA and then move, only while alive. The damage
 * handlers subtract life and call die at zero or below, first recording a direction for the death
 * push.
 */
using UnityEngine;
using System;

public abstract class EnemyTrakerController : EnemyController
{
	public float speed;
	public bool lookAtPlayer;
	public float lookSmooth;

	protected Vector3 iaMoveDirection;
	private float nextDirectionChange;
	protected Vector3 dieSpeed;

	protected Rigidbody rigidBody;

	/*Init & Reset*/

	protected override void initStats()
	{
		// Does not call base.initStats; subclasses call this to obtain the Rigidbody.
		rigidBody = GetComponent<Rigidbody>();
	}

	protected override void resetStats()
	{
		base.resetStats();
		rigidBody.velocity = Vector3.zero;
		dieSpeed = Vector3.zero;
	}

	/*END INIT & RESET*/

	void FixedUpdate()
	{
		if (alive)
		{
			calculateIA();
			move();
		}
	}

	protected override void calculateIA()
	{
		if (IAGlobalController.targetTransform != null)
		{
			iaMoveDirection = (IAGlobalController.targetTransform.position - transform.position).normalized;
		}
		else if (nextDirectionChange < Time.fixedTime)
		{
			// With no target, the enemy picks a new direction on the XZ plane every 4 to 9
			// seconds. Components are in -1..1 and are not normalized, so wander speed varies up
			// to about 1.41 times speed.
			nextDirectionChange = Time.fixedTime + UnityEngine.Random.value * 5 + 4;
			iaMoveDirection.Set(UnityEngine.Random.value * 2 - 1, 0, UnityEngine.Random.value * 2 - 1);
		}
	}

	protected virtual void move()
	{
		rigidBody.velocity = iaMoveDirection * speed;

		if (lookAtPlayer)
		{
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(iaMoveDirection),
				lookSmooth * Time.deltaTime);
		}
	}

	/***COLLISION EVENTS SECTION***/
	protected override void doDamage(AmmoController ammoInfo)
	{
		life -= ammoInfo.getTotalDamage();
		if (life <= 0)
		{
			dieSpeed = ammoInfo.OriginalSpeed;
			die();
		}

		base.doDamage(ammoInfo);
	}

	protected override void doDamageExplosion(ExplosionController explosion)
	{
		life -= explosion.damage;
		if (life <= 0)
		{
			dieSpeed = transform.position - explosion.transform.position;
			die();
		}

		base.doDamageExplosion(explosion);
	}

	protected override void die()
	{
		if (alive)
		{
			base.die();
			// Pushes the body at speed 8 along dieSpeed; a zero dieSpeed normalizes to zero and
			// gives no push.
			rigidBody.velocity = dieSpeed.normalized * 8;
		}
	}
}
