/*
 * An enemy built on a semi-static base that hides itself to move and shows itself between moves.
 * preMove starts fading out and lets the base move run only once the cutoff is back at its hidden
 * value. move calls base.move once per timeBetweenMove seconds, and postMove fades it back in.
 * Each calculateIA eases the shared body material's _Cutoff and the zone's _Strength toward the
 * current state. Death shrinks the stealth trigger to radius 0 and fades the zone out.
 */
using System.Collections;
using UnityEngine;
using System;

public class StealthStationController : EnemySemiStaticController
{
	private SoundFXController fxController;
	private Collider collider;

	public SphereCollider stealthZoneCollider;
	public MeshRenderer stealthZoneMesh;
	public ParticleSystem psDeathEffect;

	public float timeBetweenMove = 1.0f;
	public float changeVisibilityTime = 1.0f;

	/// <summary>
	/// Found by child path (0,1) and given the same material as the body, so both fade together.
	/// </summary>
	private SkinnedMeshRenderer centerMeshRenderer;

	private float timeBetweenMoveCounter = 0.0f;
	private bool visible = false;

	/// <summary>
	/// Body cutoff: 0.736 is fully hidden and 0.44 fully shown.
	/// </summary>
	private float visibility = 0.736f;

	/// <summary>
	/// Zone _Strength: 0 hidden, about 0.44 shown.
	/// </summary>
	private float visibilityStealthZone = 0.44f;

	private Material mat;

	private float auxTimer2;
	/// <summary>
	/// Lerp parameters for the two fades, cleared by setVisible so each fade starts at t=0.
	/// </summary>
	private float centerVisibilityTimer = 0.0f;
	private float stealthZoneVisibilityTimer = 0.0f;

	protected override void initStats()
	{
		base.initStats();
		fxController = GetComponent<SoundFXController>();
		collider = GetComponent<Collider>();
		centerMeshRenderer = gameObject.transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>();

		// A single material copy shared by both renderers, so one SetFloat fades both; the zone
		// gets its own copy too.
		mat = new Material(GetComponentInChildren<SkinnedMeshRenderer>().material);
		stealthZoneMesh.material = new Material(stealthZoneMesh.material);

		skinedMeshRenderer.material = mat;
		centerMeshRenderer.material = mat;
	}

	protected override void resetStats()
	{
		base.resetStats();
		alive = true;
		damageOnCollision = false;
		collider.enabled = true;
		stealthZoneCollider.radius = 12.2f;

		skinedMeshRenderer.enabled = true;
		centerMeshRenderer.enabled = true;
		// Starts hidden with the zone at 0, then setVisible(true) so the first calculateIA begins
		// fading in.
		visibility = 0.736f;
		mat.SetFloat("_Cutoff", visibility);
		visibilityStealthZone = 0.0f;
		stealthZoneMesh.material.SetFloat("_Strength", visibilityStealthZone);

		timeBetweenMoveCounter = 0.0f;
		setVisible(true);
		psDeathEffect.Stop(true);

		// Held completely still while alive; die relaxes this.
		rigidBody.constraints = RigidbodyConstraints.FreezeAll;
	}

	protected override void calculateIA()
	{
		base.calculateIA();
		changeVisibility();
		changeStealthZoneVisibility();
	}

	protected override void preMove()
	{
		if (visible)
			setVisible(false);
		// Base preMove proceeds only after the cutoff reaches 0.736 again, so the move happens
		// while the station is hidden.
		if (!isShaderVisible())
			base.preMove();
	}

	protected override void move()
	{
		// With timeBetweenMove 1, deltaTime accumulates each call and base.move fires once the
		// counter reaches 1 s, then the counter restarts.
		if (timeBetweenMoveCounter < timeBetweenMove)
			timeBetweenMoveCounter += Time.deltaTime;
		else
		{
			timeBetweenMoveCounter = 0.0f;
			base.move();
		}
	}

	protected override void postMove()
	{
		if (!visible)
		{
			setVisible(true);
			fxController.playClip("stealthStation_appear");
		}
		base.postMove();
	}

	protected override void die()
	{
		if (alive)
		{
			// Frees horizontal motion on death, keeping height and rotation frozen, before
			// base.die runs.
			rigidBody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
			base.die();
			fxController.playClip("stealthStation_death");
			collider.enabled = false;
			stealthZoneCollider.radius = 0;

			// The zone mesh's camera visibility decides between the effect path and immediate
			// pooling.
			if (stealthZoneMesh.isVisible)
			{
				skinedMeshRenderer.enabled = false;
				centerMeshRenderer.enabled = false;
				setVisible(false);
				StartCoroutine(dieCoroutine());
				StartCoroutine(changeStealthZoneVisibilityCorutine());
			}
			else
				dieAnimationEnded();
		}
	}

	protected override void doDamage(AmmoController ammoInfo)
	{
		base.doDamage(ammoInfo);
		// The center flash restarts only for positive damage while still alive.
		if (alive && ammoInfo.getTotalDamage() > 0)
		{
			if (invencibilityTimer > Time.time)
				StopCoroutine("centerDamageAnimationCoroutine");
			if (gameObject.activeSelf)
				StartCoroutine("centerDamageAnimationCoroutine", invencibilityTime);
		}

		if (ammoInfo.getTotalDamage() > 0 && life > 0)
			fxController.playClip("enemyHit1", UnityEngine.Random.Range(0.8f, 1.1f));
	}

	protected override void doDamageExplosion(ExplosionController explosion)
	{
		base.doDamageExplosion(explosion);
		if (alive)
		{
			if (invencibilityTimer > Time.time)
				StopCoroutine("centerDamageAnimationCoroutine");
			if (gameObject.activeSelf)
				StartCoroutine("centerDamageAnimationCoroutine", invencibilityTime);
		}

		if (explosion.damage > 0 && life > 0)
			fxController.playClip("enemyHit1", UnityEngine.Random.Range(0.8f, 1.1f));
	}
	/*END OF EVENTS SECTION*/

	private void setVisible(bool newVisible)
	{
		visible = newVisible;
		centerVisibilityTimer = 0.0f;
		stealthZoneVisibilityTimer = 0.0f;
		if (visible)
			fxController.playClip("stealthStation_appear");
	}

	private bool isShaderVisible()
	{
		if (visibility < 0.736f)
			return true;
		return false;
	}

	private void changeVisibility()
	{
		// With changeVisibilityTime 1 and steps of 0.02 s, the timer grows by 0.02 per call and
		// visibility is 0.736 − 0.296·t. Lerp clamps t at 1, so visibility lands exactly on 0.44
		// and this branch then stops.
		if (visible && visibility != 0.44f)
		{
			visibility = Mathf.Lerp(0.736f, 0.44f, centerVisibilityTimer);
			centerVisibilityTimer += Time.deltaTime / changeVisibilityTime;
			mat.SetFloat("_Cutoff", visibility);
		}
		else if (!visible && visibility != 0.736f)
		{
			visibility = Mathf.Lerp(0.44f, 0.736f, centerVisibilityTimer);
			centerVisibilityTimer += Time.deltaTime / changeVisibilityTime;
			mat.SetFloat("_Cutoff", visibility);
		}
	}

	private void changeStealthZoneVisibility()
	{
		if (visible && visibilityStealthZone != 0.44f)
		{
			visibilityStealthZone = Mathf.Lerp(0, 0.44f, stealthZoneVisibilityTimer);
			stealthZoneVisibilityTimer += Time.deltaTime / changeVisibilityTime;
			stealthZoneMesh.material.SetFloat("_Strength", visibilityStealthZone);
		}
		else if (!visible && visibilityStealthZone != 0)
		{
			// Fades from 0.47 to 0; the clamp at t≥1 makes the value exactly 0, which ends the
			// branch.
			visibilityStealthZone = Mathf.Lerp(0.47f, 0f, stealthZoneVisibilityTimer);
			stealthZoneVisibilityTimer += Time.deltaTime / changeVisibilityTime;
			stealthZoneMesh.material.SetFloat("_Strength", visibilityStealthZone);
		}
	}

	/// <summary>
	/// Starts from the zone's current strength and steps to exactly 0, the same clamped lerp as
	/// above.
	/// </summary>
	private IEnumerator changeStealthZoneVisibilityCorutine()
	{
		stealthZoneVisibilityTimer = 0.0f;
		var auxVisibility = visibilityStealthZone;

		while (visibilityStealthZone != 0)
		{
			visibilityStealthZone = Mathf.Lerp(auxVisibility, 0f, stealthZoneVisibilityTimer);
			stealthZoneVisibilityTimer += Time.deltaTime / changeVisibilityTime;
			stealthZoneMesh.material.SetFloat("_Strength", visibilityStealthZone);

			yield return null;
		}
	}

	/// <summary>
	/// Same flash as the damage animation elsewhere: weight 100 on the center mesh, lowered each
	/// frame from the body's current weight, then cleared if alive.
	/// </summary>
	private IEnumerator centerDamageAnimationCoroutine(float recoverTime)
	{
		auxTimer2 = 0;
		centerMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 100);

		while (auxTimer2 < recoverTime)
		{
			auxTimer2 += Time.deltaTime;
			centerMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, skinedMeshRenderer.GetBlendShapeWeight(blendShapeDamageIndex) - (100f / recoverTime) * Time.deltaTime);
			yield return null;
		}

		if (alive)
			centerMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 0);
	}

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
}
