/*
 * Drives the final boss core. Each physics step while alive, it checks whether the player is
 * outside playerFarDistance, turns the exterior toward the player, spins the shield and, once the
 * timer has run out with no attack running, enables one attack object. That attack calls
 * attackFinished when done, which schedules the next one. Damage shortens the delay between
 * attacks, and death disables every attack and runs the closing animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalBossCenter : EnemyController
{

	public float lookSmooth;
	public float shieldRotationSpeed;
	public float delayBetweenAttacks;
	public float delayBetweenAttacksDeviation;
	public float playerFarDistance;
	public Pool minionsPool;
	public SkinnedMeshRenderer centerRenderer;
	public SkinnedMeshRenderer centerExteriorRenderer;
	public GameObject cameras;

	public Transform centerExteriorTransform;
	public Transform shieldTransform;

	public FinalBossAttackCameraRound attackCamerasRound;
	public FinalBossAttackCameraCloud attackCamerasCloud;
	public FinalBossAttackMortalChase attackMortalChase;
	public FinalBossAttackMeteors attackMeteors;
	public FinalStageLevelC levelC;

	/// <summary>
	/// Fixed-time timestamp after which an attack may start; it is set four seconds after a reset
	/// and again by attackFinished.
	/// </summary>
	private float nextAttack;
	private float originalDelayBetweenAttacks;
	/// <summary>
	/// True from attack until attackFinished, so only one attack runs at a time; if an attack
	/// object never reports back, no further attack starts.
	/// </summary>
	private bool isAttacking;
	private float sqrPlayerFarDistance;
	private bool isPlayerFar;
	private bool lookAtPlayer;

	private SoundFXController fxController;

	private void FixedUpdate ()
	{
		if (alive) {
			// Compares squared lengths against the squared radius from initStats, avoiding a
			// square root; with playerFarDistance 10 the threshold is 100.
			isPlayerFar = (IAGlobalController.getPlayerTransform ().position - transform.position).sqrMagnitude > sqrPlayerFarDistance;

			calculateIA ();
		}
	}

	protected override void initStats ()
	{
		base.initStats ();
		fxController = GetComponent<SoundFXController> ();
		originalDelayBetweenAttacks = delayBetweenAttacks;
		sqrPlayerFarDistance = playerFarDistance * playerFarDistance;
		onSpawn ();
	}

	protected override void resetStats ()
	{
		base.resetStats ();
		alive = true;
		isAttacking = false;
		lookAtPlayer = true;
		// The two-second appear animation spends 0.35 + 0.35 + 0.3 of its time, so this
		// four-second delay leaves a gap after the shield is fully grown.
		nextAttack = Time.fixedTime + 4f;

		skinedMeshRenderer = centerExteriorRenderer;

		StartCoroutine (appearAnimation (2f));
	}

	protected override void calculateIA ()
	{
		// Rotate exhterior interacciones looking at the player
		if (lookAtPlayer) {
			// Each step covers a lookSmooth * deltaTime fraction of the remaining turn, so the
			// exterior eases toward the player instead of snapping; inside FixedUpdate deltaTime
			// is the fixed step.
			centerExteriorTransform.rotation = Quaternion.Slerp (centerExteriorTransform.rotation, Quaternion.LookRotation (IAGlobalController.getPlayerTransform ().position - transform.position), lookSmooth * Time.deltaTime);
		}

		// Rotate shield of the center.
		shieldTransform.Rotate (0, shieldRotationSpeed*Time.fixedDeltaTime, 0);

		// Check for attack.
		if (!isAttacking && nextAttack < Time.fixedTime) {
			attack ();
		}
	}

	protected override void doDamage (AmmoController ammoInfo)
	{
		life -= ammoInfo.getTotalDamage ();
		if (life <= 0) {
			die ();
		} else if(ammoInfo.getTotalDamage()>0) {
			fxController.playClip ("finalBoss_hit", Random.Range (0.7f, 1.3f));
		}

		// The delay shrinks linearly with remaining life, from the full original at full life to
		// half at zero; with an original of 6 and half life left it is 3 + 3 * 0.5 = 4.5.
		delayBetweenAttacks = originalDelayBetweenAttacks * 0.5f + originalDelayBetweenAttacks * 0.5f * (life / (float)initLife);

		base.doDamage (ammoInfo);
	}

	protected override void doDamageExplosion (ExplosionController explosion)
	{
		life -= explosion.damage;
		if (life <= 0) {
			die ();
		} else if(explosion.damage>0) {
			fxController.playClip ("finalBoss_hit", Random.Range (0.9f, 1.2f));
		}

		delayBetweenAttacks = originalDelayBetweenAttacks * 0.5f + originalDelayBetweenAttacks * 0.5f * (life / (float)initLife);

		base.doDamageExplosion (explosion);
	}

	protected override void die ()
	{
		// The alive check keeps the death sequence to a single run even if later damage calls die
		// again.
		if (alive) {
			alive = false;
			fxController.playClip ("finalBoss_death");

			// Score to player
			GetComponent<ScorableItem>().addScore();

			// Deactivate attacks
			attackCamerasCloud.gameObject.SetActive (false);
			// Disabling the attack objects stops their running coroutines, so none of them calls
			// attackFinished after death.
			attackCamerasRound.gameObject.SetActive (false);
			attackMeteors.gameObject.SetActive (false);
			attackMortalChase.gameObject.SetActive (false);

			// Call for game freeze
			NotificationCenter.DefaultCenter.PostNotification (this, "EnemyDestroyed");
			NotificationCenter.DefaultCenter.PostNotification (this, "finalBossDeath");

			StartCoroutine (dieAnimation (2.5f));
		}
	}

	// Call for a rnadomized attack from boss.
	public void attack ()
	{
		isAttacking = true;
		// The attack type depends on the player distance and a random value
		if (isPlayerFar) {
			// The thresholds split the draw into about 35% minions, 35% meteors and 30% chase; a
			// far player gets the round minion attack, a near one the cloud.
			float value = Random.value;
			if (value > 0.65f) {
				attackCamerasRound.gameObject.SetActive (true);
				fxController.playClip ("finalBoss_minions");
			} else if (value > 0.3) {
				attackMeteors.gameObject.SetActive (true);
				fxController.playClip ("finalBoss_meteors");
			} else {
				// Stop looking at the player when a chase appears
				StartCoroutine (stopLookingExterior (attackMortalChase.initialWaitTime));
				attackMortalChase.gameObject.SetActive (true);
				fxController.playClip ("finalBoss_mortalChase");
			}
		} else {
			float value = Random.value;
			if (value > 0.65f) {
				attackCamerasCloud.gameObject.SetActive (true);
				fxController.playClip ("finalBoss_minions");
			} else if (value > 0.3) {
				attackMeteors.gameObject.SetActive (true);
				fxController.playClip ("finalBoss_meteors");
			} else {
				// Stop looking at the player when a chase appears
				StartCoroutine (stopLookingExterior (attackMortalChase.initialWaitTime));
				attackMortalChase.gameObject.SetActive (true);
				fxController.playClip ("finalBoss_mortalChase");
			}
		}
	}

	// Resets attack timer and confirms attack finished
	public void attackFinished ()
	{
		isAttacking = false;
		// With a delay of 4.5 and a deviation of 1, the next attack comes 3.5 to 5.5 seconds from
		// now.
		nextAttack = Time.fixedTime + delayBetweenAttacks + Random.Range (-delayBetweenAttacksDeviation, delayBetweenAttacksDeviation);
	}

	private IEnumerator stopLookingExterior(float stopTime){
		lookAtPlayer = false;
		yield return new WaitForSeconds (stopTime);
		lookAtPlayer = true;
	}

	// Appearance animation for the boss.
	private IEnumerator appearAnimation (float appearTime)
	{
		// The inspector scale is saved so the shield can start from zero and grow back to it.
		Vector3 originalShieldSize = shieldTransform.localScale;
		Vector3 auxSize = Vector3.zero;
		shieldTransform.localScale = auxSize;

		// Shows the door to the center appearing the closing doors plane down and after that the one on the right
		centerExteriorRenderer.SetBlendShapeWeight (0, 100);
		centerExteriorRenderer.SetBlendShapeWeight (1, 100);
		float time = appearTime * 0.35f;
		float timer = time;
		while (timer > 0f) {
			timer -= Time.deltaTime;
			// The weight falls from 100 to 0 as the timer counts down; the final set to 0 below
			// covers the last frame, where the timer can go negative.
			centerExteriorRenderer.SetBlendShapeWeight (0, 100 * (timer / time));
			yield return null;
		}
		centerExteriorRenderer.SetBlendShapeWeight (0, 0);
		time = appearTime * 0.35f;
		timer = time;
		while (timer > 0f) {
			timer -= Time.deltaTime;
			centerExteriorRenderer.SetBlendShapeWeight (1, 100 * (timer / time));
			yield return null;
		}
		centerExteriorRenderer.SetBlendShapeWeight (1, 0);

		// Activate the boss cameras
		cameras.SetActive (true);

		// Emlarges the shield from 0 to its size on the inspector
		timer = 0f;
		time = appearTime * 0.3f;
		while (timer < time) {
			timer += Time.deltaTime;
			auxSize.x = originalShieldSize.x * (timer / time);
			auxSize.y = originalShieldSize.y * (timer / time);
			auxSize.z = originalShieldSize.z * (timer / time);
			shieldTransform.localScale = auxSize;
			yield return null;
		}
		shieldTransform.localScale = originalShieldSize;
}

	private IEnumerator dieAnimation (float dieTime)
	{
		centerExteriorRenderer.SetBlendShapeWeight (0, 0);
		centerExteriorRenderer.SetBlendShapeWeight (1, 0);
		cameras.GetComponent<FinalBossCameras> ().die ();
		MusicCenterController.instance.CurrentLoop.stopAllLoops (2f);
		IAGlobalController.getPlayerController().GetComponent<Collider> ().enabled = false;
		float timer = 0f;
		float time = dieTime * 0.35f;
		Vector3 originalShieldSize = shieldTransform.localScale;
		Vector3 auxSize = shieldTransform.localScale;
		while (timer < time) {
			timer += Time.deltaTime;
			// The shield shrinks linearly to zero over 35% of dieTime, which is 0.875 seconds for
			// 2.5.
			auxSize.x = originalShieldSize.x * ((time-timer) / time);
			auxSize.y = originalShieldSize.y * ((time-timer) / time);
			auxSize.z = originalShieldSize.z * ((time-timer) / time);
			shieldTransform.localScale = auxSize;
			yield return null;
		}
		shieldTransform.localScale = Vector3.zero;

		timer = 0f;
		time = dieTime * 0.65f;
		while (timer < time) {
			timer += Time.deltaTime;
			// Both blend shapes rise together to 100 over the remaining 65%, closing the exterior
			// before its renderer is hidden.
			centerExteriorRenderer.SetBlendShapeWeight (0, 100 * (timer / time));
			centerExteriorRenderer.SetBlendShapeWeight (1, 100 * (timer / time));
			yield return null;
		}
		centerExteriorRenderer.SetBlendShapeWeight (0, 100);
		centerExteriorRenderer.SetBlendShapeWeight (1, 100);
		centerExteriorRenderer.enabled = false;
		levelC.doEndGameAnimation();
	}

	private void OnDrawGizmosSelected(){
		Gizmos.color = Color.grey;
		Gizmos.DrawWireSphere (transform.position, playerFarDistance);
	}
}
