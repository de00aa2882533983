/*
 * Abstract base for enemies that circle the target. Each physics step while alive, calculateIA
 * puts iaMoveDirection on a circle of radius distanceFromPlayer at angle auxAngle around the
 * target and advances the angle, then move lerps toward that point. onFixedUpdate runs every step,
 * alive or not, for subclass logic. Damage subtracts life and calls die at zero or below, after
 * storing the push in dieSpeed.
 */
using UnityEngine;

public abstract class EnemyOrbitController : EnemyController
{
	public float rotationSpeed;
	public float distanceFromPlayer;
	public float rotationSmooth;

	public bool lookAtPlayer;
	public float lookSmooth;

	protected float auxAngle;

	protected Vector3 iaMoveDirection;

	protected Vector3 dieSpeed;

	protected Rigidbody rigidBody;

	/// <summary>
	/// Orbit sense, -1 or 1, picked at random on reset.
	/// </summary>
	protected float direction;
	protected bool isAnchored;

	protected bool doRotation;

	private void FixedUpdate() {
		if (alive) {
			calculateIA ();
			move ();
		} 

		onFixedUpdate ();
	}

	protected virtual void onFixedUpdate(){}

	/// <summary>
	/// Angle of the enemy around the target, in the same sine/cosine convention as calculateIA:
	/// atan2 gives the direction to the target, and subtracting π turns it around. Needs a target.
	/// </summary>
	public virtual float AngleFromPlayer{ get{ return Mathf.Atan2 (IAGlobalController.targetTransform.position.x - transform.position.x, IAGlobalController.targetTransform.position.z - transform.position.z)-Mathf.PI; } }

	#region implemented abstract members of EnemyController

	protected override void initStats ()
	{
		rigidBody = GetComponent<Rigidbody> ();
	}

	protected override void resetStats ()
	{
		dieSpeed = Vector3.zero;

		alive = true;
		isAnchored = true;

		auxAngle = 0f;

		if (Random.value < 0.5f) {
			direction = -1;
		} else
			direction = 1;

		doRotation = true;
	}

	protected override void calculateIA(){
		if (isAnchored && IAGlobalController.targetTransform != null) {

			// Example: angle 0 and radius 10 put the point 10 units along +z from the target, at
			// height 0.
			iaMoveDirection.Set (Mathf.Sin (auxAngle) * distanceFromPlayer + IAGlobalController.targetTransform.position.x, 0, Mathf.Cos (auxAngle) * distanceFromPlayer + IAGlobalController.targetTransform.position.z);

			if (doRotation) {
				auxAngle += direction * rotationSpeed * Time.deltaTime;
			}
		}
	}

	protected virtual void move(){
		transform.position = Vector3.Lerp (transform.position, iaMoveDirection, rotationSmooth * Time.deltaTime);

		if (lookAtPlayer && IAGlobalController.targetTransform != null) {
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (transform.position - IAGlobalController.targetTransform.position), lookSmooth * Time.deltaTime);
		}

	}

	protected override void doDamage (AmmoController ammoInfo)
	{		
		life -= ammoInfo.getTotalDamage ();
		if (life <= 0) {
			dieSpeed = ammoInfo.OriginalSpeed;
			die ();
		}

		base.doDamage (ammoInfo);
	}

	protected override void doDamageExplosion (ExplosionController explosion)
	{
		life -= explosion.damage;
		if (life <= 0) {
			dieSpeed = transform.position - explosion.transform.position;
			die ();
		}

		base.doDamageExplosion (explosion);
	}
	#endregion

}
