/*
 * Drives a multi-segment enemy whose head is moved by a Rigidbody toward a target, or in a random
 * direction when there is none. While alive, FixedUpdate runs calculateIA then move: calculateIA
 * picks a new direction only at randomized intervals, and move turns it into a velocity and a
 * smoothed turn. Ammo and explosion hits all go into the public doDamage(int, Vector3), which
 * other scripts on the snake also call, so every segment shares one life value. When life falls to
 * zero, die starts a coroutine that disables every collider, bursts and hides the segments one
 * after another, and then returns the object to the pool. resetStats restores renderers, colliders
 * and motion state for reuse from the pool.
 */
using UnityEngine;
using System.Collections;

public class CameraSnakeController : EnemyController {

	public float speed, lookSmooth, changeDirectionFrequency, changeDirectionFrequencyDeviation, dieTimeOfPiece;

	public GameObject head;

	public Rigidbody headRigidBody;
	public Renderer bodyRenderer1, bodyRenderer2, bodyRenderer3, bodyRenderer4, bodyRenderer5;
	public Collider headCollider, body1Collider, body2Collider, body3Collider, body4Collider, body5Collider;
	public ParticleSystem headParticleDeath, body1ParticleDeath, body2ParticleDeath, body3ParticleDeath, body4ParticleDeath, body5ParticleDeath;

	private float nextDirectionChange;
	private Vector2 dropDeviation;
	protected Vector3 dieSpeed;
	private Vector3 moveDirection;

	private SoundFXController fxController;

	protected override void initStats() {
		moveDirection = new Vector3 ();
		damageOnCollision = true;
		fxController = GetComponent<SoundFXController> ();
	}

	protected override void resetStats() {
		skinedMeshRenderer.enabled = true;
        bodyRenderer1.enabled = true;
        bodyRenderer2.enabled = true;
        bodyRenderer3.enabled = true;
        bodyRenderer4.enabled = true;
        bodyRenderer5.enabled = true;
        headCollider.enabled = true;
		body1Collider.enabled = true;
		body2Collider.enabled = true;
		body3Collider.enabled = true;
		body4Collider.enabled = true;
		body5Collider.enabled = true;
		base.resetStats ();
		headRigidBody.velocity = Vector3.zero;
		// Zero is always in the past, so the first FixedUpdate after a reset picks a direction at
		// once.
		nextDirectionChange = 0f;
		dieSpeed = Vector3.zero;
		dropDeviation = Vector2.zero;
		alive = true;
	}

	void FixedUpdate() {
		if (alive) {
			calculateIA ();
			move ();
		}
	}

	/// <summary>
	/// Returns the head's local x and z, which is its horizontal offset from this root object.
	/// </summary>
	public override Vector2 calculateDropDeviation() {
		dropDeviation.x = head.transform.localPosition.x;
		dropDeviation.y = head.transform.localPosition.z;
		return dropDeviation;
	}

	protected override void calculateIA() {
		// Example: frequency 2 and deviation 0.5 schedule the next change between 1.5 and 2.5
		// seconds from now.
		if (nextDirectionChange < Time.fixedTime) {
			nextDirectionChange = Time.fixedTime + changeDirectionFrequency + UnityEngine.Random.Range (-changeDirectionFrequencyDeviation, changeDirectionFrequencyDeviation);
			if (IAGlobalController.targetTransform != null) {
				moveDirection = (IAGlobalController.targetTransform.position - head.transform.position).normalized;		
			}
			else {
				// Each axis is drawn from -1 to 1 and the vector is not normalized, so this speed
				// ranges from 0 up to about 1.41 times speed.
				moveDirection.Set (UnityEngine.Random.value * 2 - 1, 0f, UnityEngine.Random.value * 2 - 1);
			}
		}
	}

	protected virtual void move() {
		// Velocity is overwritten every fixed step, so outside forces do not build up on the head.
		headRigidBody.velocity = moveDirection * speed;
		// Covers a fraction lookSmooth × step of the remaining angle; with lookSmooth 5 and a 0.02
		// s fixed step that is 10% per step.
		head.transform.localRotation = Quaternion.Slerp (head.transform.localRotation, Quaternion.LookRotation (moveDirection), lookSmooth * Time.deltaTime);
	}
		
	protected override void doDamage(AmmoController ammoInfo) {		
		doDamage (ammoInfo.getTotalDamage(), ammoInfo.OriginalSpeed);
	}

	protected override void doDamageExplosion (ExplosionController explosion) {
		doDamage (explosion.damage, transform.position - explosion.transform.position);
	}

	public void doDamage(int damage, Vector3 dieDirection) {
		life -= damage;
		if (life <= 0) {
			dieSpeed = dieDirection;
			// dieSpeed keeps the direction of the killing hit.
			die ();
		}
		// The hit sound and flash run only if alive is still true after the death check, and never
		// for zero damage.
		if (alive && damage > 0) {
			fxController.playClip ("enemyHit1", UnityEngine.Random.Range (0.8f, 1.1f));
			// The string-named coroutine is stopped before it restarts, so a new hit restarts the
			// damage animation instead of running a second copy.
			if (invencibilityTimer > Time.time) {
				StopCoroutine ("damageAnimationCoroutine");
			}
			// Unity cannot start a coroutine on an inactive GameObject.
			if (gameObject.activeSelf) {
				StartCoroutine ("damageAnimationCoroutine", invencibilityTime);
			}
		}
	}

	protected override void die() {
		if (alive) {
			base.die ();
			fxController.playClip ("snakeTracker_death");
			StartCoroutine (dieCorutine (dieTimeOfPiece));
		}
	}

	private IEnumerator dieCorutine(float delayBetweeenParts) {
		// Colliders go off first, so the dying snake takes no more hits and does no collision
		// damage.
		headCollider.enabled = false;
		body1Collider.enabled = false;
		body2Collider.enabled = false;
		body3Collider.enabled = false;
		body4Collider.enabled = false;
		body5Collider.enabled = false;
		headParticleDeath.Play ();
		// Each segment gets 0.8 × delay of particles before it hides and 0.2 × delay before the
		// next one starts. Six segments take 6 × delay in total.
		yield return new WaitForSeconds (delayBetweeenParts * 0.8f);
		skinedMeshRenderer.enabled = false;
		yield return new WaitForSeconds (delayBetweeenParts * 0.2f);
		body1ParticleDeath.Play ();
		yield return new WaitForSeconds (delayBetweeenParts * 0.8f);
		bodyRenderer1.enabled = false;
		yield return new WaitForSeconds (delayBetweeenParts * 0.2f);
		body2ParticleDeath.Play ();
		yield return new WaitForSeconds (delayBetweeenParts * 0.8f);
		bodyRenderer2.enabled = false;
		yield return new WaitForSeconds (delayBetweeenParts * 0.2f);
		body3ParticleDeath.Play ();
		yield return new WaitForSeconds (delayBetweeenParts * 0.8f);
		bodyRenderer3.enabled = false;
		yield return new WaitForSeconds (delayBetweeenParts * 0.2f);
		body4ParticleDeath.Play ();
		yield return new WaitForSeconds (delayBetweeenParts * 0.8f);
		bodyRenderer4.enabled = false;
		yield return new WaitForSeconds (delayBetweeenParts * 0.2f);
		body5ParticleDeath.Play ();
		yield return new WaitForSeconds (delayBetweeenParts * 0.8f);
		bodyRenderer5.enabled = false;
		yield return new WaitForSeconds (delayBetweeenParts * 0.2f);
		// The object goes back to the pool only after the last burst has finished.
		yield return new WaitWhile(() => body5ParticleDeath.isPlaying);
		PoolsController.getInstance ().putIntoPool (GetComponent<Poolable> ());
	}
}
