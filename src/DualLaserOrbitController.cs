/*
 * Enemy made of two parts placed symmetrically around a center that follows the target, with a
 * laser between them; the pair spins about the vertical axis between shots. FixedUpdate runs
 * calculateIA and move while alive. calculateIA starts shootCorutine once lastShooted has passed;
 * the coroutine charges, fires by enabling the line renderer and box collider, eases
 * movementSmooth back and schedules the next shot. setDistanceBetweenParts keeps parts, laser,
 * particles and loot position consistent, and appearCorutine animates it on reset. Hits flicker
 * the per-instance materials; death fades them, runs a one-shot callback and returns the object to
 * the pool.
 */
using UnityEngine;
using System.Collections;

public class DualLaserOrbitController : EnemyController {
	/// <summary>
	/// Lerp factor per second for following the target; shootCorutine lowers it to 2 while charging
	/// and firing.
	/// </summary>
	public float movementSmooth;
	public float distanceBetweenParts;
	public float rotationSpeed;

	/// <summary>
	/// timeBetweenShoots sets the gap between shots; laserChargeTime and laserShootTime are the
	/// charge and firing durations passed to shootCorutine.
	/// </summary>
	public float timeBetweenShoots;
	public float laserChargeTime;
	public float laserShootTime;


	public GameObject partA;
	public Collider partACollider;
	public Renderer partACenterRender;
	public GameObject partB;
	public Collider partBCollider;
	public Renderer partBCenterRender;
	public LineRenderer lineRenderer;
	public GameObject particleDieA;
	public GameObject particleDieB;
	public ParticleSystem preLaserParticle;
	public BoxCollider laserCollider;

	protected bool isAnchored;

	protected bool isShooting;
	protected Vector3 dieSpeed;

	/// <summary>
	/// Time.fixedTime after which the next shot may start.
	/// </summary>
	private float lastShooted;


	private float originalMovementSmooth;

	private SkinnedMeshRenderer partARenderer;
	private SkinnedMeshRenderer partBRenderer;


	private Material partAMaterial;
	private Material partBMaterial;
	private float originalAlpha;

	private float originalRotationSpeed;

	/// <summary>
	/// Distance last applied by setDistanceBetweenParts; read by the appear animation and by
	/// calculateDropDeviation.
	/// </summary>
	private float actualDistanceBetweenParts;
	/// <summary>
	/// Only one callback is kept; dieCorutine runs it once and then clears it.
	/// </summary>
	private System.Action<DualLaserOrbitController> callback;

	private SoundFXController fxController;
	private FXClipController fxClipController;

	#region abstract enemy controller
	protected override void initStats ()
	{
		damageOnCollision = true;

		originalMovementSmooth = movementSmooth;

		partARenderer = partA.GetComponentInChildren<SkinnedMeshRenderer> ();
		partBRenderer = partB.GetComponentInChildren<SkinnedMeshRenderer> ();

		// Copies of the materials, assigned in resetStats, so alpha changes affect only this
		// instance.
		partAMaterial = new Material (partARenderer.material);
		partBMaterial = new Material (partBRenderer.material);

		// Alpha of the unchanged material, used for both parts when flickers end and on reset.
		originalAlpha = partAMaterial.GetFloat ("_Alpha");

		originalRotationSpeed = rotationSpeed;

		fxController = GetComponent<SoundFXController> ();
		fxClipController = GetComponent<FXClipController> ();
	}

	protected override void resetStats ()
	{
		base.resetStats ();

		dieSpeed = Vector3.zero;

		alive = true;
		lineRenderer.enabled = false;
		laserCollider.enabled = false;

		partARenderer.SetBlendShapeWeight (blendShapeDamageIndex, 0);
		partBRenderer.SetBlendShapeWeight (blendShapeDamageIndex, 0);

		particleDieA.SetActive (false);
		particleDieB.SetActive (false);

		partACenterRender.enabled = true;
		partBCenterRender.enabled = true;

		partAMaterial.SetFloat ("_Alpha", originalAlpha);
		partBMaterial.SetFloat ("_Alpha", originalAlpha);

		partARenderer.material = partAMaterial;
		partBRenderer.material = partBMaterial;

		// First shot comes timeBetweenShoots plus or minus a third of it after reset; with 6 s,
		// between 4 and 8 s.
		lastShooted = Time.fixedTime + timeBetweenShoots + Random.Range(-timeBetweenShoots/3f, timeBetweenShoots/3f);

		// Parts start far apart and close in over 1 s to a random 80–120% of distanceBetweenParts.
		StartCoroutine (appearCorutine (distanceBetweenParts * Random.Range (0.8f, 1.2f), 1f));

		transform.Rotate (0f, Random.Range (0, 360), 0f);
	}


	private void FixedUpdate() {
		if (alive) {
			calculateIA ();
			move ();
		} 
	}
		
	protected override void calculateIA(){
		// Anchored only while a target exists; move does nothing otherwise.
		isAnchored = IAGlobalController.targetTransform != null;


		if (!isShooting && lastShooted < Time.fixedTime) {
			StartCoroutine (shootCorutine (laserChargeTime, laserShootTime)); 
		}
	}

	protected virtual void move(){
		if (isAnchored) {
			// The center is pulled toward the target position itself, so the parts sit on either
			// side of it.
			transform.position = Vector3.Lerp (transform.position, IAGlobalController.targetTransform.position, movementSmooth * Time.fixedDeltaTime);
			// Rotation pauses while charging and firing, so the laser keeps its line during a
			// shot.
			if (!isShooting) {
				transform.Rotate (0f, rotationSpeed * Time.fixedDeltaTime, 0f);
			}
		}
	}

	protected override void doDamage (AmmoController ammoInfo)
	{
		// Life is subtracted and checked before any hit reaction; the base call, sound and flicker
		// run only for a positive hit while alive is still set after the death check.
		life -= ammoInfo.getTotalDamage ();

		if (life <= 0) {
			dieSpeed = ammoInfo.OriginalSpeed;
			die ();
		}

		if (ammoInfo.getTotalDamage () > 0f && alive) {
			base.doDamage (ammoInfo);

			fxController.playClip ("enemyHit1", Random.Range (0.8f, 1.1f));

			StartCoroutine (flickerCorutine ());

		}
	}

	protected override void doDamageExplosion (ExplosionController explosion)
	{
		life -= explosion.damage;

		if (life <= 0) {
			// The death push points from the explosion toward this enemy.
			dieSpeed = transform.position - explosion.transform.position;
			die ();
		}

		if (explosion.damage > 0f && alive) {
			base.doDamageExplosion (explosion);
			fxController.playClip ("enemyHit1", Random.Range (0.8f, 1.1f));

			StartCoroutine (flickerCorutine ());

		}
	}

	protected override void die ()
	{
		if (alive) {
			base.die ();
			// Cancels any shot, flicker or appear animation; dieCorutine then puts the laser and
			// colliders into an off state.
			StopAllCoroutines ();
			StartCoroutine (dieCorutine(0.5f));
			GetComponent<Rigidbody> ().velocity = Vector3.zero;

			fxController.playClip ("dualLaser_die");

		}
	}

	public override Vector2 calculateDropDeviation ()
	{
		Vector2 deviation = Vector2.zero;

		// Sine and cosine of the yaw give the direction of the local z axis on the ground plane,
		// along which the parts lie at plus or minus half the distance; the random sign picks one
		// part. Example: yaw 90° and distance 4 give (2, 0) or (-2, 0).
		deviation.x = Mathf.Sin(transform.rotation.eulerAngles.y * Mathf.Deg2Rad);
		deviation.y = Mathf.Cos(transform.rotation.eulerAngles.y * Mathf.Deg2Rad);

		deviation *= actualDistanceBetweenParts / 2f;

		if (Random.value > 0.5f) {
			deviation *= -1;
		}

		return deviation;
	}
	#endregion

	public void addDieCallBack(System.Action<DualLaserOrbitController> callBack){
		// Replaces any earlier callback.
		this.callback = callBack;
	}


	public void setDistanceBetweenParts(float distance){
		actualDistanceBetweenParts = distance;

		Vector3 position = Vector3.zero;
		// Part A sits at local z = -distance/2 and part B at +distance/2, so the center stays
		// halfway; distance 6 puts them at -3 and 3.
		position.Set (0, 0, -distance / 2);
		partA.transform.localPosition = position;
		partB.transform.localPosition = -position;

		lineRenderer.transform.localPosition = position;
		lineRenderer.SetPosition (1, new Vector3 (distance, 0, 0));

		ParticleSystem.ShapeModule psh = preLaserParticle.shape;
		psh.radius = distance / 2;

		// The laser collider spans the full distance along its z axis, 0.2 wide and 0.5 tall.
		position.Set (0.2f, 0.5f, distance);
		laserCollider.size = position;
		preLaserParticle.transform.localPosition = Vector3.right * (distance / 2);

		lootDropLocalPosition.x = 0;
		lootDropLocalPosition.y = distance/2;
	}

	public float ActualDistanceBetweenParts{ get{ return actualDistanceBetweenParts; } }

	protected override IEnumerator damageAnimationCoroutine(float recoverTime){
		isInDamageAnimation = true;
		// The damage shape starts at a random 60 to 100 and falls by 100/recoverTime per second.
		partARenderer.SetBlendShapeWeight (blendShapeDamageIndex, 80f + Random.Range(-20f,20f));
		partBRenderer.SetBlendShapeWeight (blendShapeDamageIndex, 80f + Random.Range(-20f,20f));

		float timer = 0f;
		while (timer < recoverTime) {
			timer += Time.deltaTime;
			partARenderer.SetBlendShapeWeight (blendShapeDamageIndex, partARenderer.GetBlendShapeWeight(blendShapeDamageIndex) - 100f / recoverTime * Time.deltaTime);
			partBRenderer.SetBlendShapeWeight (blendShapeDamageIndex, partBRenderer.GetBlendShapeWeight(blendShapeDamageIndex) - 100f / recoverTime * Time.deltaTime);

			yield return null;
		}

		// The final zeroing is skipped once the enemy is no longer alive.
		if (alive) {
			partARenderer.SetBlendShapeWeight (blendShapeDamageIndex, 0);
			partBRenderer.SetBlendShapeWeight (blendShapeDamageIndex, 0);
		}

		isInDamageAnimation = false;
	}

	#region Coroutines
	private IEnumerator flickerCorutine(){
		// Flicker: alpha 0.1 for 0.05 s, restored for one frame, 0.1 for one more frame, then
		// restored.
		partAMaterial.SetFloat ("_Alpha", 0.1f);
		partBMaterial.SetFloat ("_Alpha", 0.1f);

		yield return new WaitForSeconds (0.05f);

		partAMaterial.SetFloat ("_Alpha", originalAlpha);
		partBMaterial.SetFloat ("_Alpha", originalAlpha);

		yield return null;
		partAMaterial.SetFloat ("_Alpha", 0.1f);
		partBMaterial.SetFloat ("_Alpha", 0.1f);

		yield return null;
		partAMaterial.SetFloat ("_Alpha", originalAlpha);
		partBMaterial.SetFloat ("_Alpha", originalAlpha);
	}

	private IEnumerator shootCorutine(float chargeTime, float shootTime){
		isShooting = true;
		preLaserParticle.Play ();
		// Slower following while charging and firing.
		movementSmooth = 2f;


		fxClipController.playClip (0);

		yield return new WaitForSeconds (chargeTime);

		preLaserParticle.Stop ();
		lineRenderer.enabled = true;
		laserCollider.enabled = true;


		fxClipController.playClip (1);

		yield return new WaitForSeconds (shootTime);

		lineRenderer.enabled = false;
		laserCollider.enabled = false;

		float timer = 0;
		while (timer < 0.6f) {
			timer += Time.deltaTime;
			// Moves movementSmooth from 2 back toward the original over 0.6 s; with an original of
			// 5 it rises by 5 per second. The snap after the loop removes the last frame's
			// overshoot.
			movementSmooth += ((originalMovementSmooth - 2) / 0.6f) * Time.deltaTime;
			yield return null;
		}

		movementSmooth = originalMovementSmooth;

		// Each shot sets a new spin of 50–150% of the original speed, in a random direction.
		rotationSpeed = originalRotationSpeed * Random.Range (0.5f, 1.5f);
		if (Random.value > 0.5f) {
			rotationSpeed *= -1f;
		}
		// The next shot comes timeBetweenShoots plus 0–2 s after this one ends.
		lastShooted = Time.fixedTime + timeBetweenShoots + Random.Range (0f, 2f);
		isShooting = false;
	}



	private IEnumerator dieCorutine(float dieTime){
		// die's StopAllCoroutines may have cut shootCorutine short, so every shot effect and
		// isShooting are cleared here.
		lineRenderer.enabled = false;
		laserCollider.enabled = false;
		movementSmooth = originalMovementSmooth;
		preLaserParticle.Stop ();
		isShooting = false;

		fxClipController.stopClip (0f);

		partACollider.enabled = false;
		partBCollider.enabled = false;

		// The full death animation plays only when the mesh is visible to some camera; otherwise
		// the enemy goes straight to the callback and the pool.
		if (skinedMeshRenderer.isVisible) {
			partARenderer.SetBlendShapeWeight (blendShapeDamageIndex, 100);
			partBRenderer.SetBlendShapeWeight (blendShapeDamageIndex, 100);


			partAMaterial.SetFloat ("_Alpha", 0f);
			partBMaterial.SetFloat ("_Alpha", 0f);

			partACenterRender.enabled = false;
			partBCenterRender.enabled = false;

			particleDieA.SetActive (true);
			particleDieB.SetActive (true);

			GetComponent<Collider> ().enabled = false;


			yield return new WaitForSeconds (0.04f);
			partAMaterial.SetFloat ("_Alpha", originalAlpha);
			partBMaterial.SetFloat ("_Alpha", originalAlpha);

			yield return null;

			partAMaterial.SetFloat ("_Alpha", 0f);
			partBMaterial.SetFloat ("_Alpha", 0f);

			yield return null;
			partAMaterial.SetFloat ("_Alpha", originalAlpha);
			partBMaterial.SetFloat ("_Alpha", originalAlpha);

			float timer = 0f;
			while (timer < dieTime) {
				timer += Time.deltaTime;

				// Alpha falls by originalAlpha/dieTime per second, from originalAlpha to zero over
				// dieTime.
				partAMaterial.SetFloat ("_Alpha", partAMaterial.GetFloat ("_Alpha") - originalAlpha / dieTime * Time.deltaTime);
				partBMaterial.SetFloat ("_Alpha", partBMaterial.GetFloat ("_Alpha") - originalAlpha / dieTime * Time.deltaTime);

				yield return null;
			}
			partAMaterial.SetFloat ("_Alpha", 0f);
			partBMaterial.SetFloat ("_Alpha", 0f);

			// Waits out the rest of the death particles' duration after the fade.
			yield return new WaitForSeconds (particleDieA.GetComponent<ParticleSystem> ().duration - dieTime);
		}

		// Cleared after use, so a pooled instance reused later does not call a stale callback.
		if (callback != null) {
			callback.Invoke (this);
			callback = null;
		}

		PoolsController.getInstance ().putIntoPool (GetComponent<Poolable> ());
	}

	private IEnumerator appearCorutine(float finalDistance, float time){
		// Starts at four times the final distance and closes by 3 × finalDistance/time per second;
		// with final 2 and time 1, from 8 down to 2 in 1 s.
		setDistanceBetweenParts (finalDistance * 4f);

		float timer = 0f;
		while (timer < time) {
			timer += Time.deltaTime;
			setDistanceBetweenParts (actualDistanceBetweenParts - finalDistance * 3f / time * Time.deltaTime);
			yield return null;
		}

		// Part colliders, turned off by dieCorutine, come back only after the parts have arrived.
		partACollider.enabled = true;
		partBCollider.enabled = true;
		setDistanceBetweenParts (finalDistance);
	}
	#endregion
}
