/*
 * A stationary spawner box. After reset, it animates in: its blend shapes morph, its shields grow,
 * and it opens. Only while open, FixedUpdate spawns minions at randomized intervals, up to
 * maxNumberOfMinions alive at once. When the player goes beyond MaxPlayerDistance, the box kills
 * itself silently. Each minion gets a callback that frees its slot on death. A round counter stops
 * minions from an earlier life of this box from changing the count after reuse. At death the box
 * returns to PoolToReturn and calls Callback, or to the global pool when PoolToReturn is null.
 */
using UnityEngine;
using System.Collections;

public class CameraTrackerSpawnerBox : EnemyController {

	public float delayBetweenspawns, maxPlayerDistance, delayDeviationBetweenSpawns, dieTime;
	public int maxNumberOfMinions;
	public Transform shields;
	public Pool minionsPool;
	public ParticleSystem dieParticle;
	public bool spawnLookingAtplayer = true;

	private int minionsCount, spawnRound;
	/// <summary>
	/// dieSpeed is the direction of the killing hit, and it stays zero for a forced death, which
	/// leaves the box in place.
	/// </summary>
	protected Vector3 iaMoveDirection, dieSpeed;
	protected Rigidbody rigidBody;
	private float nextSpawn;
	private bool isOpen;
	private Vector3 originalShieldsSize;
	public float MaxPlayerDistance {
		get {
			return maxPlayerDistance;
		} 
		set {
			maxPlayerDistance = value;
			// Keeps the squared distance in step, so the range check in calculateIA avoids a
			// square root.
			sqrMaxPlayerDistance = maxPlayerDistance * maxPlayerDistance;
		}
	}
	private float sqrMaxPlayerDistance;
	private Pool poolToReturn = null;
	public Pool PoolToReturn {
		get {
			return poolToReturn;
		}
		set {
			poolToReturn = value;
		}
	}
	public System.Action Callback {
		get;
		set;
	}

	public Spawner.Loot [] loot;

	private GameObject auxObject;
	private GameObject lootObject;

	public float moneyChance;
	public int minMoneyGiven;
	public int maxMoneyGiven;

	private SoundFXController fxController;
	private bool forcedDeath;

	protected override void initStats() {
		lootObject = transform.FindChild ("Loot").gameObject;
		originalShieldsSize = shields.localScale;
		rigidBody = GetComponent<Rigidbody> ();
		// Recomputed here because values set in the inspector go straight to the field and skip
		// the property setter.
		sqrMaxPlayerDistance = MaxPlayerDistance * MaxPlayerDistance;
		fxController = GetComponent<SoundFXController> ();
	}

	protected override void resetStats() {
		base.resetStats ();
		generateLoot ();
		alive = true;
		isOpen = false;
		nextSpawn = 0;
		minionsCount = 0;
		// A new round makes callbacks from minions of the box's previous life do nothing.
		spawnRound++;
		rigidBody.velocity = Vector3.zero;
		dieSpeed = Vector3.zero;
		forcedDeath = false;
		skinedMeshRenderer.enabled = true;
		if (spawnLookingAtplayer) {
			// After the extra 90° yaw, -transform.right points at the player, and that is the
			// direction minions are launched in.
			transform.rotation = Quaternion.LookRotation (IAGlobalController.getPlayerTransform().position - transform.position) * Quaternion.Euler(0, 90, 0);
		}
		// 0.625 s for each half of the appear morph, a 0.5 s pause, then 0.75 s to open, about 2 s
		// before the first spawn.
		StartCoroutine (appear (1.25f, 0.75f));
	}

	void FixedUpdate() {
		if (alive && isOpen) {
			calculateIA ();	
		}
	}

	protected override void calculateIA () {
		if (nextSpawn < Time.fixedTime) {
			// Like the snake's timer: with delay 3 and deviation 1, the next attempt comes 2 to 4
			// s later. A full box still spends the attempt.
			nextSpawn = Time.fixedTime + delayBetweenspawns + UnityEngine.Random.Range (-delayDeviationBetweenSpawns, delayDeviationBetweenSpawns);
			if (minionsCount < maxNumberOfMinions) {
				spawnMinion ();
			}
		}
		// Checked on every open fixed step. Beyond the range, the box dies with forcedDeath set,
		// which skips the death clip.
		if ((IAGlobalController.getPlayerTransform().position - transform.position).sqrMagnitude > sqrMaxPlayerDistance) {
			forcedDeath = true;
			die ();
		}
	}

	protected override void doDamage(AmmoController ammoInfo) {
		life -= ammoInfo.getTotalDamage();	
		if (life <= 0) {
			dieSpeed = ammoInfo.OriginalSpeed;
			die ();
		} else if (ammoInfo.getTotalDamage() > 0) {
			fxController.playClip ("enemyHit1", UnityEngine.Random.Range (0.8f, 1.1f));
		}
		base.doDamage (ammoInfo);
	}

	protected override void doDamageExplosion (ExplosionController explosion) {
		life -= explosion.damage;
		if (life <= 0) {
			dieSpeed = transform.position - explosion.transform.position;
			die ();
		} else if (explosion.damage > 0) {
			fxController.playClip ("enemyHit1", UnityEngine.Random.Range (0.8f, 1.1f));
		}
		base.doDamageExplosion (explosion);
	}

	protected override void die() {
		if (alive) {
			base.die ();
			if (!forcedDeath) {
				fxController.playClip ("cameraSpawner_death");
			}
			// With a zero dieSpeed, as after a forced death, the normalized vector is zero and the
			// box does not move.
			rigidBody.velocity = dieSpeed.normalized * 8;
			StartCoroutine (dieCorutine (dieTime));
		}
	}

	private void spawnMinion() {
		CameraTrackerMinion auxMinion = minionsPool.getObjectFromPool(PoolableEnum.CameraTrackerMinion).GetComponent<CameraTrackerMinion> ();
		// Captures this spawn's round, so the callback counts the death only if the box has not
		// been reset since.
		int round = spawnRound;
		auxMinion.onSpawn ();
		// Launched along -right, with an integer yaw jitter from -12 to 11 degrees and a speed
		// from 6 to 10.
		auxMinion.launch (Quaternion.Euler(0, UnityEngine.Random.Range (-12, 12), 0) * -transform.right * UnityEngine.Random.Range (6f, 10f), minionsPool, minion => {
			if (round == spawnRound) {
				minionDeath (minion);
			}
		});
		auxMinion.transform.rotation = UnityEngine.Random.rotation;
		// Minions start at the minion pool's position, not at the box itself.
		auxMinion.transform.position = minionsPool.transform.position;
		minionsCount++;
	}

	private void minionDeath(CameraTrackerMinion minionController) {
		// Called by each minion of this spawn as it returns to the pool, freeing a spawn slot.
		minionsCount--;
	}

	private IEnumerator appear(float appearTime, float openTime) {
		shields.localScale = Vector3.zero;
		skinedMeshRenderer.SetBlendShapeWeight (2, 100);
		skinedMeshRenderer.SetBlendShapeWeight (3, 100);
		float time = appearTime / 2;
		float timer = time;
		while (timer > 0) {
			timer -= Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (3, 100f * (timer / time));
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (3, 0);
		time = appearTime / 2;
		timer = time;
		while (timer > 0) {
			timer -= Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (2, 100f * (timer / time));
			// Shields grow from zero to full size while shape 2 fades out.
			shields.localScale = originalShieldsSize * ((time - timer) / time);
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (2, 0);
		shields.localScale = originalShieldsSize;
		yield return new WaitForSeconds (0.5f);
		StartCoroutine (open (openTime));
	}

	private IEnumerator open(float openTime) {
		skinedMeshRenderer.SetBlendShapeWeight (1, 0);
		float timer = 0;
		while (timer < openTime) {
			timer += Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (1, 100f * (timer / openTime));
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (1, 100);
		// From here on, FixedUpdate starts calling calculateIA.
		isOpen = true;
	}

	private IEnumerator dieCorutine(float dieTime) {
		skinedMeshRenderer.SetBlendShapeWeight (2, 0);
		skinedMeshRenderer.SetBlendShapeWeight (3, 0);
		dieParticle.Play ();
		float timer = 0f;
		while (timer < dieTime) {
			timer += Time.deltaTime;
			// Plays the appear and open morphs in reverse: shape 1 closes while shapes 2 and 3
			// return and the shields shrink to zero.
			skinedMeshRenderer.SetBlendShapeWeight (1, 100f * ((dieTime - timer) / dieTime));
			skinedMeshRenderer.SetBlendShapeWeight (2, 100f * (timer / dieTime));
			skinedMeshRenderer.SetBlendShapeWeight (3, 100f * (timer / dieTime));
			shields.localScale = originalShieldsSize * ((dieTime - timer) / dieTime);
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (2, 100f);
		skinedMeshRenderer.SetBlendShapeWeight (3, 100f);
		shields.localScale = Vector3.zero;
		skinedMeshRenderer.enabled = false;
		yield return new WaitWhile(() => dieParticle.IsAlive());
		if (poolToReturn == null) {
			PoolsController.getInstance ().putIntoPool (GetComponent<Poolable> ());
		} else {
			poolToReturn.putGameObjectIntoPool (GetComponent<Poolable> ());
			if (Callback != null) {
				Callback ();
			}
		}
		// Cleared so that a later life falls back to the global pool unless PoolToReturn is set
		// again.
		poolToReturn = null;
	}

	void OnDrawGizmos() {
		// Draws the player-distance limit in the editor.
		Gizmos.DrawWireSphere (transform.position, MaxPlayerDistance);
	}

	private void generateLoot() {
		if (loot != null) {
			for (int i = 0; i < loot.Length; i++) {
				if (UnityEngine.Random.value < loot [i].probability) {
					auxObject = PoolsController.getInstance ().getFromPool (loot [i].loot);
					auxObject.SetActive (false);
					auxObject.transform.SetParent (lootObject.transform); 
				}
			}
			// Same rules as the minion's loot: each entry rolls on its own, and money is drawn
			// from min to max inclusive and split into coins.
			if (UnityEngine.Random.value <= moneyChance) {
				int moneyGiven = UnityEngine.Random.Range (minMoneyGiven, maxMoneyGiven + 1);
				int[] coins = Coin.getCoinsFromValue (moneyGiven);
				if (coins != null) {
					for (int i = 0; i < coins.Length; i++) {
						auxObject = PoolsController.instance.getFromPool (PoolableEnum.Coin);
						Coin auxCoin = auxObject.GetComponent<Coin> ();
						auxCoin.value = coins [i];
						auxCoin.centerRenderer.gameObject.transform.localScale = Vector3.one * 0.22f + Vector3.one * 0.22f * ((coins [i] - 1) / 25f);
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
