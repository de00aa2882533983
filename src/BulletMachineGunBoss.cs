using UnityEngine;
using System.Collections;

/// <summary>
/// Pooled projectile fired by the boss guns; it owns no damage logic and only returns itself to the
/// pool that fired it.
/// </summary>
public class BulletMachineGunBoss : EnemyController {

	public float speed;
	public float maxTimeAlive;

	private float timeAlive;
	private bool hasBeenRendered;
	private float offScreenTimer; 

	private MeshRenderer meshRenderer;
	private Rigidbody rigidBody;
	private Pool poolToReturn;

	private void Awake(){
		meshRenderer = GetComponent<MeshRenderer> ();
		rigidBody = GetComponent<Rigidbody> ();
	}

	/// <summary>
	/// Reset on every reuse from the pool, so a recycled bullet starts still, unrendered and with
	/// fresh timers.
	/// </summary>
	private void OnEnable(){
		damageOnCollision = true;
		alive = true;
		rigidBody.velocity = Vector3.zero;
		timeAlive = 0f;
		offScreenTimer = 0f;
		hasBeenRendered = false;
	}

	private void FixedUpdate(){
		calculateIA ();
	}
		
	protected override void doDamage(AmmoController ammoInfo){
		
	}

	protected override void doDamageExplosion(ExplosionController explosionInfo) {
		
	}

	protected override void collisionWithPlayer(GameObject player){
		StartCoroutine (dieWithDelay (0.1f));
	}

	protected override void collisionWithWall(){
		StartCoroutine (dieWithDelay (0.1f));
	}

	/// <summary>
	/// Once seen, the bullet returns after more than one second off screen; if never seen, it
	/// returns only after maxTimeAlive has passed and it stayed hidden for more than a second.
	/// </summary>
	protected override void calculateIA (){
		timeAlive += Time.fixedDeltaTime * Time.timeScale;
		if (meshRenderer.isVisible) {
			hasBeenRendered = true;
		} else if (!meshRenderer.isVisible && hasBeenRendered) {
			offScreenTimer += Time.fixedDeltaTime;
			if (offScreenTimer > 1f) {
				die ();	// Cuando sale de pantalla mediado un tiempo, vuelve a la pool.
			}
		} else if (timeAlive > maxTimeAlive && !meshRenderer.isVisible) {
			offScreenTimer += Time.fixedDeltaTime;
			if(offScreenTimer > 1f){
				die ();	// AÃºn sin haber sido renderizado, vuelve a la pool si la vida se ha terminado y no es visible.
			}
		}
	}


	/// <summary>
	/// poolToReturn is set only by fireBullet, so a bullet must be fired before it can die.
	/// </summary>
	protected override void die(){
		alive = false;
		poolToReturn.putGameObjectIntoPool (GetComponent<Poolable>());
	}
		
	public void fireBullet(Vector3 pos, Quaternion rotation, Pool poolToReturn){
		transform.position = pos;
		transform.rotation = rotation;
		// This overload flies along the rotation's local up axis; the Transform overload below
		// flies along forward instead.
		rigidBody.velocity = ((rotation * Vector3.up).normalized) * speed;
		this.poolToReturn = poolToReturn;
	}

	public void fireBullet(Vector3 pos, Transform rotation, Pool poolToReturn){
		transform.position = pos;
		transform.rotation = rotation.rotation;
		rigidBody.velocity = rotation.forward * speed;
		this.poolToReturn = poolToReturn;
	}
		
	/// <summary>
	/// The short delay lets the hit register before the bullet disappears back into the pool.
	/// </summary>
	private IEnumerator dieWithDelay(float delay){
		yield return new WaitForSeconds (delay);
		die ();
	}
}
