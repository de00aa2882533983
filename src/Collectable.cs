/*
 * Base for pooled pickups. When enabled, the item is pushed out in a random flat direction. It
 * drifts toward the player after entering a trigger tagged ItemPickUpRange. On touching a Player
 * it applies useItem, notifies the PlayerController, plays its pickup effect and returns to the
 * pool. Time spent out of view is added up, and the item also returns to the pool once that passes
 * despawnTime.
 */
using UnityEngine;
using System.Collections;

public abstract class Collectable : MonoBehaviour {

	public float speed;
	public float movementSmooth;
	public Rigidbody rigidBody;
	public float despawnTime;
	public Renderer centerRenderer;
	public Renderer gearRenderer;
	
	protected Collider itemCollider;
	/// <summary>
	/// Grows only while centerRenderer is not visible and is reset on enable and after a despawn.
	/// </summary>
	private float auxTimer = 0;
	private bool active = false;
	private Transform player;
	private Vector3 aux;
	protected bool isOnDieAnimation = false;
	protected ParticleSystem particlePickUp;

	protected virtual void Awake(){
		aux = new Vector3();

		itemCollider = GetComponentInChildren<Collider>();
		if(itemCollider == null){
			itemCollider.GetComponent<Collider>();
		}

		if(transform.FindChild("ParticlePickUp")!= null){
			particlePickUp = transform.FindChild("ParticlePickUp").GetComponent<ParticleSystem>();
		}
	}

	/// <summary>
	/// Resets state on every enable, because Awake runs only once and these items are reused from
	/// the pool.
	/// </summary>
	void OnEnable(){
		active = false;
		auxTimer = 0;

		rigidBody.velocity = Vector3.zero;
		isOnDieAnimation = false;
		StartCoroutine(releaseCorutine());
	}

	void FixedUpdate(){
		if(!centerRenderer.isVisible){
			auxTimer += Time.deltaTime;
			if(auxTimer > despawnTime){
				auxTimer = 0;
				returnToPool();
			}
		}

		if(active && !isOnDieAnimation){
			// Horizontal pull toward the player at the set speed; the Lerp by movementSmooth eases
			// the velocity toward it instead of snapping to it.
			aux = ((player.position - transform.position)).normalized;
			aux.Set(aux.x*speed, 0, aux.z*speed);
			rigidBody.velocity = Vector3.Lerp(rigidBody.velocity, aux, movementSmooth*Time.deltaTime);
		}else if(rigidBody.velocity.x != 0 || rigidBody.velocity.z != 0 && !isOnDieAnimation){
			rigidBody.velocity = Vector3.Lerp(rigidBody.velocity, Vector3.zero, movementSmooth*Time.deltaTime);
		}
	}
	
	void OnCollisionEnter(Collision collision){
		if(collision.gameObject.tag == "Player" && !isOnDieAnimation){
			useItem(collision.gameObject);
			collision.gameObject.GetComponent<PlayerController>().itemCollected(this.gameObject);
			StartCoroutine(dieAnimation());
		}
	}

	void OnTriggerEnter(Collider other){
		if(other.tag.Equals("ItemPickUpRange") && !isOnDieAnimation){
			active = true;
			player = other.transform;
		}
	}
	
	void OnTriggerExit(Collider other){
		if(other.tag.Equals("ItemPickUpRange") && !isOnDieAnimation){
			active = false;
		}
	}

	public void returnToPool(){
		PoolsController.getInstance().putIntoPool(this.GetComponent<Poolable>());
	}

	private IEnumerator releaseCorutine(){
		// The collider stays off during the burst, so the item cannot be collected while it is
		// flying out.
		itemCollider.enabled = false;

		Vector3 direction = Random.insideUnitSphere;
		direction.y = 0f;
		float timer = 0;
		while(timer < 0.1f){
			timer += Time.deltaTime;
			rigidBody.AddForce(direction*240f, ForceMode.Acceleration);
			yield return null;
		}
		// Heavy drag and mass for 0.05 seconds damp the 0.1 second burst; the light, drag-free
		// values that follow let the pull toward the player move the item.
		rigidBody.drag = 10f;
		rigidBody.angularDrag = 10f;
		rigidBody.mass = 20f;

		itemCollider.enabled = true;
		yield return new WaitForSeconds(0.05f);
		rigidBody.drag = 0f;
		rigidBody.angularDrag = 0f;
		rigidBody.mass = 0.01f;
	}

	private IEnumerator dieAnimation(){
		// Set first so that collisions, trigger changes and FixedUpdate movement ignore the item
		// while it plays out.
		isOnDieAnimation = true;
		rigidBody.isKinematic = true;
		centerRenderer.enabled = false;
		if(gearRenderer != null){
			gearRenderer.enabled = false;
		}
		itemCollider.enabled = false;
		// Relies on player having been set by OnTriggerEnter.
		transform.SetParent(player);
		transform.position = player.position;
		if(particlePickUp != null){
			particlePickUp.Play();
			yield return new WaitForSeconds(particlePickUp.duration);
			particlePickUp.Stop();
		}
		// Renderers, physics and collider are restored before pooling, so the next reuse starts
		// visible and collidable.
		transform.SetParent(null);
		centerRenderer.enabled = true;
		if(gearRenderer != null){
			gearRenderer.enabled = true;
		}
		rigidBody.isKinematic = false;
		itemCollider.enabled = true;

		returnToPool();
		isOnDieAnimation = false;
	}

	protected abstract void useItem(GameObject player);
}
