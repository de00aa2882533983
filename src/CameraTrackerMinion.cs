/*
 * A pooled minion that a spawner fires out with launch. launch sets its velocity, stores the pool
 * and the callback to use on death, detaches it from its parent and plays the appear morph, at the
 * end of which alive is set. die stops the minion, plays its sound and morph, returns it to the
 * pool given at launch and then fires the callback. On reset, loot is rolled in advance and parked
 * inactive under the "Loot" child. A "finalBossDeath" notification clears Alive.
 */
using UnityEngine;
using System.Collections;

public class CameraTrackerMinion : EnemyTrakerController {

	public float appearTime, dieTime;
	public Collider cameraCollider;
	public ParticleSystem deathParticle;

	private float originalSpeed;
	/// <summary>
	/// Both are set only by launch, and the callback is cleared after it fires.
	/// </summary>
	private Pool poolToReturn = null;
	private System.Action<CameraTrackerMinion> callback = null;

	public Spawner.Loot [] loot;

	private GameObject auxObject;
	private GameObject lootObject;

	public float moneyChance;
	public int minMoneyGiven;
	public int maxMoneyGiven;

	SoundFXController fxController;

	protected override void initStats() {
		damageOnCollision = true;
		originalSpeed = speed;
		fxController = GetComponent<SoundFXController> ();
		// Registers for "finalBossDeath", which reaches the finalBossDeath method below.
		NotificationCenter.DefaultCenter.AddObserver(this, "finalBossDeath");
		lootObject = transform.FindChild ("Loot").gameObject;
		base.initStats ();
	}

	protected override void resetStats() {
		base.resetStats ();
		generateLoot ();
		cameraCollider.enabled = true;
		skinedMeshRenderer.enabled = true;
		skinedMeshRenderer.SetBlendShapeWeight (blendShapeDamageIndex, 0);
		speed = originalSpeed;
	}

	protected override void doDamage(AmmoController ammoInfo) {
		base.doDamage (ammoInfo);
		// The hit clip plays only when the damage was positive and life is still above zero after
		// the base handler.
		if (ammoInfo.getTotalDamage () > 0 && life > 0) {
			fxController.playClip ("enemyHit1", UnityEngine.Random.Range (0.8f, 1.1f));
		}
	}

	protected override void doDamageExplosion(ExplosionController explosion) {
		base.doDamageExplosion (explosion);
		if (explosion.damage > 0 && life > 0) {
			fxController.playClip ("enemyHit1", UnityEngine.Random.Range (0.8f, 1.1f));
		}
	}

	protected override void die() {
		if (alive) {
			base.die ();
			rigidBody.velocity = Vector3.zero;
			cameraCollider.enabled = false;
			fxController.playClip ("cameraTracker_death", UnityEngine.Random.Range (1f, 1.5f));
			StartCoroutine (dieCorutine (dieTime));
		}
	}

	public void launch(Vector3 speed, Pool poolToReturn, System.Action<CameraTrackerMinion> callback) {
		rigidBody.velocity = speed;
		this.poolToReturn = poolToReturn;
		this.callback = callback;
		// Detaching lets the minion move in world space, free of whatever object it was pooled
		// under.
		transform.SetParent (null);
		StartCoroutine (appearCorutine (appearTime));
	}

	private IEnumerator dieCorutine(float dieTime) {
		if (skinedMeshRenderer.isVisible) {
			rigidBody.velocity = dieSpeed.normalized * 2;
			float timer = 0;
			while (timer < dieTime) {
				timer += Time.deltaTime;
				skinedMeshRenderer.SetBlendShapeWeight (0, 100f * (timer / dieTime));
				if (skinedMeshRenderer.GetBlendShapeWeight (0) > 50f && !deathParticle.isPlaying) {
					deathParticle.Play ();
				}
				yield return null;
			}
			while (deathParticle.IsAlive ()) {;
				yield return null;
			}
			skinedMeshRenderer.enabled = false;
		}
		// Goes to the pool given at launch, not to the global PoolsController.
		poolToReturn.putGameObjectIntoPool (GetComponent<Poolable> ());
		if (callback != null) {
			callback (this);
		}
		// Cleared so that a reused minion reports to a spawner only if launch hands it a new
		// callback.
		callback = null;
	}

	private IEnumerator appearCorutine(float appearTime) {
		cameraCollider.enabled = false;
		skinedMeshRenderer.SetBlendShapeWeight (0, 100f);
		skinedMeshRenderer.SetBlendShapeWeight (1, 100f);
		float timer = appearTime / 2 - 0.2f;
		while (timer > 0) {
			timer -= Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (0, 100f * (timer / (appearTime * 0.5f)));
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (0, 0);
		yield return new WaitForSeconds (0.2f);
		timer = appearTime / 2f;
		while (timer > 0) {
			timer -= Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (1, 100f * (timer / (appearTime / 2)));
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (1, 0);
		// The collider and alive come back only once the morph ends, so a minion in the middle of
		// appearing takes no hits.
		speed = originalSpeed;
		cameraCollider.enabled = true;
		alive = true;
	}

	void finalBossDeath() {
		Alive = false;
	}

	private void generateLoot() {
		if (loot != null) {
			for (int i = 0; i < loot.Length; i++) {
				// Each entry is rolled on its own, so zero, some or all of them can drop.
				if (UnityEngine.Random.value < loot [i].probability) {
					auxObject = PoolsController.getInstance ().getFromPool (loot [i].loot);
					auxObject.SetActive (false);
					auxObject.transform.SetParent (lootObject.transform); 
				}
			}
			if (UnityEngine.Random.value <= moneyChance) {
				// Unity's int Random.Range excludes the max, hence the +1. Min 5 and max 10 give 5
				// to 10.
				int moneyGiven = UnityEngine.Random.Range (minMoneyGiven, maxMoneyGiven + 1);
				int[] coins = Coin.getCoinsFromValue (moneyGiven);
				if (coins != null) {
					for (int i = 0; i < coins.Length; i++) {
						auxObject = PoolsController.instance.getFromPool (PoolableEnum.Coin);
						Coin auxCoin = auxObject.GetComponent<Coin> ();
						auxCoin.value = coins [i];
						// The coin grows with its value: value 1 gives scale 0.22, and value 26
						// gives 0.44.
						auxCoin.centerRenderer.gameObject.transform.localScale = Vector3.one * 0.22f + Vector3.one * 0.22f * ((coins [i] - 1) / 25f); 
						// For example, a value of 25 gives a pickup particle size of 1.0.
						auxCoin.ParticlePickUp.startSize = 0.5f + auxCoin.value/50f;
						auxObject.transform.position = transform.position;
						auxObject.SetActive (false);
						auxObject.transform.SetParent (lootObject.transform);
					}
				}
			} 
		}
	}
}
