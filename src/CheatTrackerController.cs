/*
 * A chasing enemy with two bodies. Bullets that hit the real body cause damage, and bullets that
 * hit the fake body only play a shader pulse. After the inherited steering runs, each step eases
 * the _Cutoff and _Alpha of the two parts' own material copies. The targets depend on whether the
 * enemy is visible and whether the global radar is on, and visibility is switched from outside
 * through makeInvisibleExternal. Damage flashes a blend shape on the fake part. Death disables
 * every collider, plays particles if a renderer is being drawn, and then returns the object to its
 * pool.
 */
using System.Collections;
using UnityEngine;
using System;

public class CheatTrackerController : EnemyTrakerController, InvisibilableEnemyInterface
{
	public GameObject physicalParts;
	/// <summary>
	/// Found by a fixed child path in initStats, so the prefab must keep that hierarchy.
	/// </summary>
	private SkinnedMeshRenderer fakePartMeshRenderer;

	private SoundFXController fxController;
	private Collider collider;
	public Collider realPartCollider;
	public Collider fakePartCollider;
	public ParticleSystem psDeathEffect;
	public float changeVisibilityTime = 0.5f;
	/// <summary>
	/// Starting _Alpha of the fake part after a reset; the per-step easing uses its own 0.4 limit.
	/// </summary>
	private float alphaOnRadar = 0.4f;

	private Material matRealPart;
	private Material matFakePart;
	/// <summary>
	/// True while fakePartEffectCoroutine runs; auxFakeAnimInt holds its phase (0 rising, 1
	/// falling, 2 done) and auxFakeAnimFloat the cutoff being written.
	/// </summary>
	private bool fakeAnimating;
	private float auxFakeAnimFloat;
	private float auxFakeAnimInt;

	private bool visible;
	private float visibility;
	private bool externalInvisibility;
	private bool isRadarActive;
	/// <summary>
	/// Elapsed time of the damage blend-shape animation, cleared each time that coroutine starts.
	/// </summary>
	private float auxTimer2;

	/*Init & Reset*/

	protected override void initStats()
	{
		fxController = GetComponent<SoundFXController>();
		collider = GetComponent<Collider>();
		fakePartMeshRenderer = gameObject.transform.GetChild(0).GetChild(3).GetComponent<SkinnedMeshRenderer>();

		// Two separate copies of the first child SkinnedMeshRenderer's material, so each part, and
		// each pooled instance, fades on its own.
		matRealPart = new Material(GetComponentInChildren<SkinnedMeshRenderer>().material);
		matFakePart = new Material(GetComponentInChildren<SkinnedMeshRenderer>().material);

		skinedMeshRenderer.material = matRealPart;
		fakePartMeshRenderer.material = matFakePart;

		fakeAnimating = false;

		// Runs last; in EnemyTrakerController this only fetches the Rigidbody.
		base.initStats();
	}

	protected override void resetStats()
	{
		base.resetStats();
		// Undoes everything die switched off, so a pooled instance comes back fully active.
		alive = true;
		damageOnCollision = true;
		collider.enabled = true;
		realPartCollider.enabled = true;
		fakePartCollider.enabled = true;

		skinedMeshRenderer.enabled = true;
		fakePartMeshRenderer.enabled = true;

		fakeAnimating = false;
		// 0.4 is the low end of the 0.4 to 0.62 cutoff range that checkRadarActiveAndVisibility
		// eases within.
		matRealPart.SetFloat("_Cutoff", 0.4f);
		matFakePart.SetFloat("_Cutoff", 0.4f);
		matRealPart.SetFloat("_Alpha", 0);
		matFakePart.SetFloat("_Alpha", alphaOnRadar);

		psDeathEffect.Stop(true);

		visible = true;
		visibility = 0.4f;
		externalInvisibility = false;
		isRadarActive = false;

		// A coin flip picks one of two yaw angles (180 or 0) for the physical parts on each
		// respawn.
		if (UnityEngine.Random.value > 0.5)
			physicalParts.transform.localRotation = Quaternion.Euler(270, 180, 0);
		else
			physicalParts.transform.localRotation = Quaternion.Euler(270, 0, 0);
	}

	protected override void calculateIA()
	{
		base.calculateIA();
		// Runs only while alive, because FixedUpdate gates calculateIA on alive.
		checkRadarActiveAndVisibility();
	}

	protected override void die()
	{
		if (alive)
		{
			base.die();
			fxController.playClip("cheatTracker_death");
			collider.enabled = false;
			realPartCollider.enabled = false;
			fakePartCollider.enabled = false;

			// If a camera draws the enemy, the meshes hide and the 1-second particle effect plays
			// before pooling; otherwise it is pooled at once.
			if (GetComponentInChildren<Renderer>().isVisible)
			{
				skinedMeshRenderer.enabled = false;
				fakePartMeshRenderer.enabled = false;
				StartCoroutine(dieCoroutine());
			}
			else
				dieAnimationEnded();
		}
	}

	protected override void doDamage(AmmoController ammoInfo)
	{
		base.doDamage(ammoInfo);
		if (ammoInfo.getTotalDamage() > 0 && life > 0)
			fxController.playClip("enemyHit1", UnityEngine.Random.Range(0.8f, 1.1f));
	}

	protected override void doDamageExplosion(ExplosionController explosion)
	{
		base.doDamageExplosion(explosion);
		if (alive)
		{
			// A still-running invincibility window means an earlier flash may be playing; it is
			// stopped by name so only one animation drives the blend shape.
			if (invencibilityTimer > Time.time)
				StopCoroutine("fakePartDamageAnimationCoroutine");
			if (gameObject.activeSelf)
				StartCoroutine("fakePartDamageAnimationCoroutine", invencibilityTime);
		}

		if (explosion.damage > 0 && life > 0)
			fxController.playClip("enemyHit1", UnityEngine.Random.Range(0.8f, 1.1f));
	}

	/// <summary>
	/// Ammo damage arrives through realPartCollision from the real-part child trigger instead, so
	/// the root collider applies none.
	/// </summary>
	protected override void collisionWithAmmo(AmmoController ammoInfo)
	{
		//DO NOTHING BECAUSE THIS HAS TWO COLLIDERS FOR DAMAGE
	}
	/*END INIT & RESET*/

	/***COLLISION EVENTS SECTION***/

	public void realPartCollision(AmmoController ammoInfo)
	{
		doDamage(ammoInfo);
		if (alive)
		{
			if (invencibilityTimer > Time.time)
				StopCoroutine("fakePartDamageAnimationCoroutine");
			if (gameObject.activeSelf)
				StartCoroutine("fakePartDamageAnimationCoroutine", invencibilityTime);
		}

		// Persistent ammo passes through; any other round is removed on impact.
		if (!ammoInfo.isPersistent)
			ammoInfo.kill();
	}

	public void fakePartCollision()
	{
		// A hit during a running pulse sets the phase back to rising from the current cutoff; a
		// new pulse starts only when visible and radar is off.
		if (fakeAnimating)
			auxFakeAnimInt = 0;
		else if (visible && !isRadarActive)
			StartCoroutine(fakePartEffectCoroutine());
	}


	/***END OF COLLISION EVENTS SECTION***/

	/***CUSTOM FUNCTIONS SECTION***/
	private void setVisible(bool newVisible)
	{
		visible = newVisible;
	}

	IEnumerator fakePartEffectCoroutine()
	{
		// Cutoff climbs from 0.4 by 1.2 per second until it reaches 0.6, about 0.17 s, then falls
		// back to 0.4; radar turning on ends the loop early.
		fakeAnimating = true;
		auxFakeAnimInt = 0;
		auxFakeAnimFloat = 0.4f;
		while (!isRadarActive && auxFakeAnimInt != 2)
		{
			if (auxFakeAnimInt == 0)
			{
				if (auxFakeAnimFloat < 0.6f)
				{
					matFakePart.SetFloat("_Cutoff", auxFakeAnimFloat);
					auxFakeAnimFloat += Time.deltaTime * 1.2f;
				}
				else
					auxFakeAnimInt = 1;
			}
			else if (auxFakeAnimInt == 1)
			{
				if (auxFakeAnimFloat > 0.4f)
				{
					auxFakeAnimFloat -= Time.deltaTime * 1.2f;
					matFakePart.SetFloat("_Cutoff", auxFakeAnimFloat);
					yield return null;
				}
				else
					auxFakeAnimInt = 2;
			}
			yield return null;
		}
		fakeAnimating = false;
	}

	private void checkRadarActiveAndVisibility()
	{
		// Polled every step; fakePartCollision and the pulse coroutine read this cached value.
		isRadarActive = IAGlobalController.isRadarActive();

		// With changeVisibilityTime 0.5, the fake cutoff moves 0.44 per second, crossing 0.4 to
		// 0.62 in 0.5 s, and alpha rises 0.8 per second. Checks are one-sided, so a value can pass
		// its limit by one step.
		if (visible)
		{
			//Real part
			if (matRealPart.GetFloat("_Cutoff") > 0.4f)
				matRealPart.SetFloat("_Cutoff", matRealPart.GetFloat("_Cutoff") - Time.deltaTime * 0.2f / changeVisibilityTime);

			matRealPart.SetFloat("_Alpha", 0F);

			//Fake part
			if (isRadarActive && matFakePart.GetFloat("_Cutoff") < 0.62f)
				matFakePart.SetFloat("_Cutoff", matFakePart.GetFloat("_Cutoff") + Time.deltaTime * 0.22f / changeVisibilityTime);
			else if (!isRadarActive && matFakePart.GetFloat("_Cutoff") > 0.4)
				matFakePart.SetFloat("_Cutoff", matFakePart.GetFloat("_Cutoff") - Time.deltaTime * 0.22f / changeVisibilityTime);

			if (matFakePart.GetFloat("_Alpha") < 0.4)
				matFakePart.SetFloat("_Alpha", matFakePart.GetFloat("_Alpha") + Time.deltaTime * 0.4f / changeVisibilityTime);
		}
		else
		{
			if (matRealPart.GetFloat("_Cutoff") < 0.62f)
				matRealPart.SetFloat("_Cutoff", matRealPart.GetFloat("_Cutoff") + Time.deltaTime * 0.22f / changeVisibilityTime);

			if (matFakePart.GetFloat("_Cutoff") < 0.62f)
				matFakePart.SetFloat("_Cutoff", matFakePart.GetFloat("_Cutoff") + Time.deltaTime * 0.22f / changeVisibilityTime);

			if (isRadarActive && matFakePart.GetFloat("_Alpha") < 0.4)
				matFakePart.SetFloat("_Alpha", matFakePart.GetFloat("_Alpha") + Time.deltaTime * 0.4f / changeVisibilityTime);
			else if (!isRadarActive && matFakePart.GetFloat("_Alpha") > 0)
				matFakePart.SetFloat("_Alpha", matFakePart.GetFloat("_Alpha") - Time.deltaTime * 0.4f / changeVisibilityTime);


			if (isRadarActive && matRealPart.GetFloat("_Alpha") < 0.4)
				matRealPart.SetFloat("_Alpha", matRealPart.GetFloat("_Alpha") + Time.deltaTime * 0.4f / changeVisibilityTime);
			else if (!isRadarActive && matRealPart.GetFloat("_Alpha") > 0)
				matRealPart.SetFloat("_Alpha", matRealPart.GetFloat("_Alpha") - Time.deltaTime * 0.4f / changeVisibilityTime);
		}
	}

	/// <summary>
	/// Sets the fake part's damage weight to 100, then each frame writes the real renderer's
	/// current weight minus 100/recoverTime per second, and clears it at the end if still alive.
	/// </summary>
	private IEnumerator fakePartDamageAnimationCoroutine(float recoverTime)
	{
		auxTimer2 = 0;
		fakePartMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 100);

		while (auxTimer2 < recoverTime)
		{
			auxTimer2 += Time.deltaTime;
			fakePartMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, skinedMeshRenderer.GetBlendShapeWeight(blendShapeDamageIndex) - (100f / recoverTime) * Time.deltaTime);
			yield return null;
		}

		if (alive)
			fakePartMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 0);
	}

	/// <summary>
	/// Keeps the object out of the pool for one second so the particles can finish.
	/// </summary>
	IEnumerator dieCoroutine()
	{
		psDeathEffect.Play(true);
		yield return new WaitForSeconds(1.0f);
		psDeathEffect.Stop(true);

		dieAnimationEnded();
	}

	public void dieAnimationEnded()
	{
		PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
	}

	/// <summary>
	/// Called by StealthStationSZone when the enemy enters (true) or leaves (false) a stealth zone.
	/// </summary>
	public void makeInvisibleExternal(bool invisibleState)
	{
		externalInvisibility = invisibleState;
		setVisible(!externalInvisibility);
	}
}
