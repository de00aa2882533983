/*
 * Orbiting enemy that swings its orbit radius between two bounds and fires a three-bullet volley
 * toward the target. The base class drives movement each physics step. calculateIA here also
 * starts changeOrbitSmooth from time to time. onFixedUpdate rolls a chance to start the chain
 * preShoot → shootBullet1 → shootBullet2 → shootBullet3 → postShoot, where each coroutine starts
 * the next and isShooting blocks a second chain. These coroutines share the blend shapes on
 * skinedMeshRenderer, and resetStats zeroes them. Death stops every coroutine, hides the mesh
 * behind a particle effect for one second and returns the object to the pool.
 */
using UnityEngine;
using System.Collections;

public class DataGunEnemy : EnemyOrbitController
{
	/// <summary>
	/// Half the swing of the orbit radius: the radius moves between originalDistance minus and plus
	/// this value.
	/// </summary>
	public float distanceDeviation;
	/// <summary>
	/// Bounds of the random duration of each radius swing; the same duration is also the interval
	/// between swings.
	/// </summary>
	public float changeRadiusMinTime;
	public float changeRadiusMaxTime;
	/// <summary>
	/// Each time shootRefreshTime seconds pass while idle with all bullets free, a volley starts if
	/// Random.value falls below shootProbability.
	/// </summary>
	public float shootRefreshTime;
	public float shootProbability;
	/// <summary>
	/// preShootTime is both the charge-up and the wind-down time; shootTime is the length of each
	/// bullet's animation and the pause between bullets.
	/// </summary>
	public float preShootTime;
	public float shootTime;

	/// <summary>
	/// The three bullets belong to this enemy and are reused; a bullet whose GameObject is active
	/// counts as still in flight.
	/// </summary>
	public BasicEnemyBullet bullet1;
	public BasicEnemyBullet bullet2; 
	public BasicEnemyBullet bullet3;

	private GameObject deathEffect;
	/// <summary>
	/// Current swing duration, also the threshold timer2 must pass before the next swing.
	/// </summary>
	private float changeRadiusTime;
	private bool isShooting;
	private float originalDistance;
	/// <summary>
	/// timer1 counts toward the next shooting roll, timer2 toward the next radius swing.
	/// </summary>
	private float timer1;
	private float timer2;
	/// <summary>
	/// Time.time until which wall hits are ignored and the random direction flip in
	/// changeOrbitSmooth is suppressed.
	/// </summary>
	private float collisionWithWallTimer;


	private SoundFXController fxController;

	private Collider collider;

	private float changeOrbitTimer;

	#region implemented abstract members of EnemyOrbitController

	protected override void initStats ()
	{
		base.initStats ();

		// Captured once, so the radius bounds stay fixed while distanceFromPlayer is animated.
		originalDistance = distanceFromPlayer;

		deathEffect = transform.FindChild ("PS_DeathEffect").gameObject;

		fxController = GetComponent<SoundFXController> ();

		collider = GetComponent<Collider> ();
	}

	protected override void resetStats ()
	{
		base.resetStats ();

		alive = true;

		timer1 = 0;
		timer2 = 0;
		// Starts at the upper bound, so the first swing moves inward.
		distanceFromPlayer = originalDistance + distanceDeviation;
		isShooting = false;
		changeRadiusTime = Random.Range (changeRadiusMinTime, changeRadiusMaxTime);
		collider.gameObject.SetActive (true);

		// die may have stopped the shooting coroutines mid-animation, so every blend shape they
		// touch (0 to 6) is cleared here.
		skinedMeshRenderer.SetBlendShapeWeight (0, 0);
		skinedMeshRenderer.SetBlendShapeWeight (1, 0);
		skinedMeshRenderer.SetBlendShapeWeight (2, 0);
		skinedMeshRenderer.SetBlendShapeWeight (3, 0);
		skinedMeshRenderer.SetBlendShapeWeight (4, 0);
		skinedMeshRenderer.SetBlendShapeWeight (5, 0);
		skinedMeshRenderer.SetBlendShapeWeight (6, 0);

	}

	protected override void onFixedUpdate ()
	{
		// Called every physics step by the base FixedUpdate, where Time.deltaTime equals the fixed
		// step. The roll timer advances only while idle and while no bullet is active, so a new
		// volley cannot start before the previous bullets are gone.
		if (IAGlobalController.targetTransform != null && !isShooting && checkAmmoAvaliable ()) {
			timer1 += Time.deltaTime;
			if (timer1 > shootRefreshTime) {
				timer1 = 0;
				if (Random.value < shootProbability) {
					StartCoroutine (preShoot ());
				}
			}
		}
	}

	protected override void calculateIA(){
		// The 0.05 s margin lets the swing started below, which lasts this same changeRadiusTime,
		// finish before the next begins. The new duration is picked first so changeOrbitSmooth
		// reads it.
		timer2 += Time.fixedDeltaTime * Time.timeScale;
		if (timer2 > changeRadiusTime + 0.05f) {
			changeRadiusTime = Random.Range (changeRadiusMinTime, changeRadiusMaxTime);
			timer2 = 0;
			StartCoroutine (changeOrbitSmooth());
		}
		base.calculateIA ();
	}

	protected override void collisionWithWall ()
	{
		// At most one reversal per 5 s, so repeated contacts with a wall do not flip the direction
		// back and forth.
		if (collisionWithWallTimer < Time.time) {
			collisionWithWallTimer = Time.time + 5f;

			direction *= -1;
		}
	}

	protected override void doDamage (AmmoController ammoInfo)
	{
		base.doDamage (ammoInfo);
		// base.doDamage has already subtracted the life and may have called die; the hit sound
		// plays only for a positive hit that left life above zero.
		if (ammoInfo.getTotalDamage () > 0 && life > 0) {
			fxController.playClip ("enemyHit1", Random.Range (0.8f, 1.1f));
		}
	}

	protected override void die(){
		fxController.playClip ("dataGun_death");

		// Stops any running volley or radius swing so they cannot keep changing blend shapes or
		// distance during the death sequence.
		StopAllCoroutines ();
		StartCoroutine (dieCoroutine ());
	}

	private IEnumerator dieCoroutine(){

		// Velocity is cleared before base.die and then replaced by a push of speed 4 along
		// dieSpeed, which the damage handlers set before calling die; a zero dieSpeed normalizes
		// to zero and leaves the enemy still.
		rigidBody.velocity = Vector3.zero;

		base.die ();

		rigidBody.velocity = dieSpeed.normalized * 4f;

		skinedMeshRenderer.enabled = false;
		collider.enabled = false;
		deathEffect.SetActive (true);

		yield return new WaitForSeconds (1f);

		deathEffect.SetActive (false);
		// Renderer and collider are re-enabled after pooling so the instance is visible and
		// hittable when reused.
		PoolsController.getInstance ().putIntoPool (GetComponent<Poolable> ());
		skinedMeshRenderer.enabled = true;
		collider.enabled = true;

	}

	#endregion
		
	private bool checkAmmoAvaliable(){
		// True only when none of the three bullets is active.
		return !bullet1.gameObject.activeSelf && !bullet2.gameObject.activeSelf && !bullet3.gameObject.activeSelf;
	}

	/// <summary>
	/// Each case activates one bullet and fires it along the enemy's local back axis; when
	/// lookAtPlayer is set, move turns the forward axis away from the target, so back points toward
	/// it. Indices other than 1 to 3 do nothing.
	/// </summary>
	private void fireBullet(int ammoIndex){
		switch (ammoIndex) {
		case 1:
			bullet1.gameObject.SetActive (true);
			bullet1.fireBullet ((transform.rotation * Vector3.back).normalized, transform.rotation);
			fxController.playClip ("dataGun_shoot");
			break;
		case 2:
			bullet2.gameObject.SetActive (true);
			bullet2.fireBullet ((transform.rotation * Vector3.back).normalized, transform.rotation);
			fxController.playClip ("dataGun_shoot");
			break;
		case 3:
			bullet3.gameObject.SetActive (true);
			bullet3.fireBullet ((transform.rotation * Vector3.back).normalized, transform.rotation);
			fxController.playClip ("dataGun_shoot");
			break;
		}
	}

	#region Coroutines

	private IEnumerator changeOrbitSmooth(){
		
		// 40% chance to reverse the orbit direction, unless a wall hit happened less than 5 s ago.
		direction = Random.value < 0.4f && collisionWithWallTimer < Time.time ? direction * -1f : direction;

		// plus is -1 when the radius is above originalDistance, so swings alternate between
		// shrinking and growing. Example: original 10, deviation 2, radius 12 gives plus -1, and
		// the radius falls by 4/changeRadiusTime per second from 12 to 8.
		float plus = distanceFromPlayer > originalDistance ? -1f : 1f;

		// The radius is snapped to the bound the swing starts from, so an earlier interrupted
		// swing cannot shift the range.
		distanceFromPlayer = plus < 0 ? originalDistance + distanceDeviation : originalDistance - distanceDeviation;
		changeOrbitTimer = 0;
		while (changeOrbitTimer < changeRadiusTime) {
			changeOrbitTimer += Time.deltaTime;

			distanceFromPlayer += distanceDeviation * 2f / changeRadiusTime * Time.deltaTime * plus;
			yield return null;
		}
		// Snaps to the end bound to remove the overshoot of the last frame's step.
		distanceFromPlayer = plus > 0 ? originalDistance + distanceDeviation : originalDistance - distanceDeviation;
		changeOrbitTimer = 0;

	}

	private IEnumerator preShoot(){
		// doRotation false freezes auxAngle in the base class, so the enemy holds its spot on the
		// orbit while shooting.
		isShooting = true;
		doRotation = false;
		float t = 0;


		fxController.playClip ("dataGun_preShoot");

		while (t < preShootTime) {
			t += Time.deltaTime;
			// Adds 100/preShootTime per second, taking shape 1 from 0 to about 100 over
			// preShootTime; the snap below removes the rounding.
			skinedMeshRenderer.SetBlendShapeWeight (1, skinedMeshRenderer.GetBlendShapeWeight(1) + 100f / preShootTime * Time.deltaTime);
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (1, 100);

		StartCoroutine (shootBullet1 ());
	}

	private IEnumerator shootBullet1(){
		// shootAnimation runs alongside; its two halves last shootTime in total, so it ends about
		// when the wait below ends.
		StartCoroutine (shootAnimation (1));

		yield return new WaitForSeconds (shootTime);

		StartCoroutine (shootBullet2 ());

	}

	private IEnumerator shootBullet2(){
		float t = 0;
		while (t < 0.2f) {
			t += Time.deltaTime;
			// 166.5 per second for 0.2 s adds 33.3; this step, shootBullet3 and postShoot take
			// shape 3 to 33.3, 66.6 and 100.
			skinedMeshRenderer.SetBlendShapeWeight (3, skinedMeshRenderer.GetBlendShapeWeight(3) + 166.5f * Time.deltaTime);
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (3, 33.3f);

		StartCoroutine (shootAnimation (2));

		yield return new WaitForSeconds (shootTime);

		StartCoroutine (shootBullet3 ());
	}

	private IEnumerator shootBullet3(){

		float t = 0;
		while (t < 0.2f) {
			t += Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (3, skinedMeshRenderer.GetBlendShapeWeight(3) + 166.5f * Time.deltaTime);
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (3, 66.6f);

		StartCoroutine (shootAnimation (3));

		yield return new WaitForSeconds (shootTime);
		StartCoroutine (postShoot ());

	}

	private IEnumerator shootAnimation(int ammoIndex){
		float t = 0;
		while (t < shootTime / 2f) {
			t += Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (2, skinedMeshRenderer.GetBlendShapeWeight(2) + 100f / (shootTime / 2f) * Time.deltaTime);
			// Shape ammoIndex + 3 (4, 5 or 6) rises with shape 2 and stays at 100 until postShoot
			// lowers it.
			skinedMeshRenderer.SetBlendShapeWeight (ammoIndex + 3, skinedMeshRenderer.GetBlendShapeWeight(ammoIndex + 3) + 100f / (shootTime / 2f) * Time.deltaTime);
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (2, 100);
		skinedMeshRenderer.SetBlendShapeWeight (ammoIndex + 3, 100);

		// The bullet leaves at the peak of the animation, halfway through shootTime.
		fireBullet (ammoIndex);

		t = 0;
		while (t < shootTime / 2f) {
			t += Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (2, skinedMeshRenderer.GetBlendShapeWeight(2) - 100f / (shootTime / 2f) * Time.deltaTime);
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (2, 0);
	}

	private IEnumerator postShoot(){
		float t = 0;
		while (t < 0.2f) {
			t += Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (3, skinedMeshRenderer.GetBlendShapeWeight(3) + 166.5f * Time.deltaTime);
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (3, 100);

		yield return new WaitForSeconds (0.05f);

		// Orbiting resumes before the wind-down, so the enemy moves again while the shapes relax.
		doRotation = true;

		t = 0;
		// Shapes 1, 3, 4, 5 and 6 all start near 100 and fall by 100/preShootTime per second to
		// zero.
		while (t < preShootTime) {
			t += Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (1, skinedMeshRenderer.GetBlendShapeWeight(1) - 100f / preShootTime * Time.deltaTime);
			skinedMeshRenderer.SetBlendShapeWeight (3, skinedMeshRenderer.GetBlendShapeWeight(3) - 100f / preShootTime * Time.deltaTime);
			skinedMeshRenderer.SetBlendShapeWeight (4, skinedMeshRenderer.GetBlendShapeWeight(4) - 100f / preShootTime * Time.deltaTime);
			skinedMeshRenderer.SetBlendShapeWeight (5, skinedMeshRenderer.GetBlendShapeWeight(5) - 100f / preShootTime * Time.deltaTime);
			skinedMeshRenderer.SetBlendShapeWeight (6, skinedMeshRenderer.GetBlendShapeWeight(6) - 100f / preShootTime * Time.deltaTime);
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (1, 0);
		skinedMeshRenderer.SetBlendShapeWeight (3, 0);
		skinedMeshRenderer.SetBlendShapeWeight (4, 0);
		skinedMeshRenderer.SetBlendShapeWeight (5, 0);
		skinedMeshRenderer.SetBlendShapeWeight (6, 0);

		// Clearing isShooting lets onFixedUpdate roll for a new volley once the bullets are gone.
		isShooting = false;
	}

	#endregion
}
