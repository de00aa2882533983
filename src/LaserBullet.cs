/*
 * Drives a pooled enemy laser bolt. fireBullet places it and sets its velocity. FixedUpdate checks
 * each tick whether it has been off screen long enough to retire it. Contact with the player or a
 * wall retires it after 0.1 s. It ignores all damage and returns itself to the pool given in the
 * last fireBullet call.
 */
using UnityEngine;
using System.Collections;

public class LaserBullet : EnemyController {

	public float speed;
	public float maxTimeAlive=5f;

	private float offScreenTimer;
	private SpriteRenderer spriteRenderer;
	private Rigidbody rigidBody;
	private Vector3 originalSpeed;
	private float timeAlive;
	private bool hasBeenRendered;
	private Pool poolToReturn;

	void Awake(){
		spriteRenderer = GetComponentInChildren<SpriteRenderer> ();
		rigidBody = GetComponent<Rigidbody> ();
	}

	/// <summary>
	/// Pooled objects are reused, so the state is reset on every enable.
	/// </summary>
	void OnEnable(){
		this.damageOnCollision = true;
		this.alive = true;
		rigidBody.velocity = Vector3.zero;
		offScreenTimer = 0f;
		timeAlive = 0f;
		hasBeenRendered = false;
	}

	void FixedUpdate ()
	{
		calculateIA();
	}

    /// <summary>
    /// Immune to bullets and explosions.
    /// </summary>
    protected override void doDamage(AmmoController ammoInfo){}
    protected override void doDamageExplosion(ExplosionController explosionInfo){}

	protected override void collisionWithPlayer(GameObject player){
		StartCoroutine (dieWithDelay (0.1f));
	}

	protected override void collisionWithWall(){
		StartCoroutine (dieWithDelay (0.1f));
	}

	IEnumerator dieWithDelay(float delay){
		yield return new WaitForSeconds (delay);
		die ();
	}
	
	protected override void calculateIA ()
	{
		timeAlive += Time.fixedDeltaTime * Time.timeScale;
		if (spriteRenderer.isVisible) {
			// A laser that has been seen dies after more than 1 s off screen.
			hasBeenRendered = true;
		} else if (hasBeenRendered && !spriteRenderer.isVisible) {
			offScreenTimer+=Time.fixedDeltaTime;
			if(offScreenTimer>1f){
				die();
			}
		} else if (timeAlive > maxTimeAlive && !spriteRenderer.isVisible) {
			offScreenTimer+=Time.fixedDeltaTime;
			if(offScreenTimer>1f){
				die ();
			}
		}
	}

	protected override void die ()
	{
		this.alive = false;
		// Needs a prior fireBullet call to have set poolToReturn.
		poolToReturn.putGameObjectIntoPool(GetComponent<Poolable>());
	}

	public void fireBullet(Vector3 position, Quaternion rotation, Pool poolToReturn){
		// Turning the rotation by -90 degrees about z makes rotation * up point along the parent's
		// local right (+x) axis. That direction, at speed, becomes the velocity.
		rotation *= Quaternion.Euler (0, 0, -90);
		rigidBody.velocity = (rotation * Vector3.up).normalized * speed;
		originalSpeed = rigidBody.velocity;
        transform.rotation = Quaternion.Euler(rotation.eulerAngles.x, rotation.eulerAngles.y + 90, rotation.eulerAngles.z);
		transform.position = position;
		this.poolToReturn = poolToReturn;
	}
}
