/*
 * A tracker that explodes on death. When killed, it stops, plays its death sound, and spawns a
 * pooled explosion at its position using the configured damage, range, duration, ring color and
 * type. If a renderer is being drawn, it hides its mesh, plays the burst particles and fires the
 * die trigger, whose clip event calls dieAnimationEnded to return it to the pool. Otherwise it
 * returns to the pool immediately.
 */
using UnityEngine;
using System;

public class KamiTracker : EnemyTrakerController
{
	private Animator animator;
	private SoundFXController fxController;
	private Collider collider;

	/***CONST SECTION***/
	public ExplosionController.ExplosionDamageType explosionType;
	public int explosionDamage;
	public float explosionRange;
	public float explosionDuration;
	public ParticleSystem explosionPS;
	public Color explosionRingColor;

	/*Init & Reset*/

	protected override void initStats()
	{
		animator = GetComponent<Animator>();
		fxController = GetComponent<SoundFXController>();
		collider = GetComponent<Collider>();

		// Base call last, so the Rigidbody is fetched after this class's components.
		base.initStats();
	}

	protected override void resetStats()
	{
		base.resetStats();
		alive = true;
		damageOnCollision = true;
		collider.enabled = true;
		skinedMeshRenderer.enabled = true;
		// Rewinds the animator and clears blend shape 1 so a reused instance starts from its
		// intact pose.
		animator.SetTime(0);
		skinedMeshRenderer.SetBlendShapeWeight(1, 0);

		explosionPS.Stop();
		// Sized so particles cover explosionRange in explosionDuration; for example, range 10 and
		// duration 0.5 give speed 20, so the duration must be above zero.
		explosionPS.startLifetime = explosionDuration;
		explosionPS.startSpeed = explosionRange / explosionDuration;
	}

	protected override void die()
	{
		if (alive)
		{
			base.die();
			// Zeroed after base.die, which replaces the inherited death push.
			rigidBody.velocity = new Vector3(0, 0, 0);
			fxController.playClip("kamiTracker_death");
			collider.enabled = false;

			PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>().createExplosion(this.transform.position, explosionDamage, explosionRange, explosionDuration, explosionRingColor, explosionType);

			if (GetComponentInChildren<Renderer>().isVisible)
			{
				skinedMeshRenderer.enabled = false;
				explosionPS.Play();
				animator.SetTrigger("die");
			}
			else
				dieAnimationEnded();
		}
	}

	protected override void doDamage(AmmoController ammoInfo)
	{
		base.doDamage(ammoInfo);
		// Hit sound plays only on positive damage that leaves the enemy alive, with pitch
		// randomized between 0.8 and 1.1.
		if (ammoInfo.getTotalDamage() > 0 && life > 0)
			fxController.playClip("enemyHit1", UnityEngine.Random.Range(0.8f, 1.1f));
	}

	protected override void doDamageExplosion(ExplosionController explosion)
	{
		base.doDamageExplosion(explosion);
		if (explosion.damage > 0 && life > 0)
			fxController.playClip("enemyHit1", UnityEngine.Random.Range(0.8f, 1.1f));
	}
	/*END INIT & RESET*/

	// LA SIGUIENTE FUNCION SE INVOCARA USANDO UN EVENTO DEL CLIP
	public void dieAnimationEnded()
	{
		PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
	}
}
