/*
 * Runs a boss with six weapon slots around a core as a timed state machine. FixedUpdate calls
 * calculateIA, which counts cycles of iaRefreshTime seconds and, after ciclesTillRefresh cycles,
 * picks the next state from how many guns remain. setState starts the coroutine for the new state,
 * and each shooting coroutine loops only while currentState still names it, so a state change ends
 * it. MachineGunBossWeapon calls weaponDied when a gun starts dying, which recounts the guns and
 * forces a decision on the next physics step. The core takes damage only in centerOpenForDamage,
 * which is reached once no guns remain.
 */
using UnityEngine;
using System.Collections;

public class MachineGunBoss : EnemyController {

	public int weaponLife;
	public float iaRefreshTime = 2f;

	public GameObject slot1;
	public GameObject slot2;
	public GameObject slot3;
	public GameObject slot4;
	public GameObject slot5;
	public GameObject slot6;
	public GameObject machineGun;

	public Pool bulletPool;
	public SkinnedMeshRenderer center;
	public SphereCollider shellCollider;
	public Collider centerCollider;

	public Animator animator;

	public float shortShootTime;
	public float mediumShootTime;
	public float longShootTime;

	public float burstBulletsPerCicle;
	public float burstWaitTime;

	private Animator slot1Animator;
	private Animator slot2Animator;
	private Animator slot3Animator;
	private Animator slot4Animator;
	private Animator slot5Animator;
	private Animator slot6Animator;
	private GameObject[] weaponSlots; 
	private Animator[] slotAnimators; 

	private MultiFXClipController fxClipController;
	private SoundFXController fxController;

	private float auxIaTimer = 0f;
	private int auxIaCicles = 0;
	private int ciclesTillRefresh = 1; 
	private IaState currentState = IaState.movingToCenter;
	private IaState lastStateBeforeIdle = IaState.openForDamage;

	private int numberOfWeapons;
	private bool lookAtPlayer = false;
	private float rotationFromLastSlot;
	private Rigidbody bossRigidBody;
	private bool isWeaponDying = false;
	private Transform lastCannon;
	private Transform lastCannonSlot;
	/// <summary>
	/// Shared by all six guns: a gun sets it when it starts dying and clears it 0.8 seconds later,
	/// and no gun takes damage while it is set, so guns die one at a time.
	/// </summary>
	public bool IsWeaponDying { get { return isWeaponDying; } set { isWeaponDying = value; }}

	//CUIDADO AL CAMBIAR ESTOS VALORES PORQUE AL CAMBIAR LOS TIEMPOS DE ANIMACIÃN EN UNITY HAY QUE AJUSTAR LA SINCRONIZACIÃN DE LOS DISPAROS CON LAS ANIMACIONES
	public void weaponDied(){
		// When the last gun dies the count is already 1, so it drops to 0 and the next decision
		// picks centerOpenForDamage; otherwise the guns are recounted.
		if (numberOfWeapons != 1) {
			// With the timer at iaRefreshTime and the cycle count at ciclesTillRefresh, the next
			// calculateIA passes both checks, so the boss reacts on the next physics step instead
			// of finishing the current state's cycles.
			auxIaTimer = iaRefreshTime;
			auxIaCicles = ciclesTillRefresh;
			numberOfWeapons = 0;
			GameObject fatherOfLastWeapon = null; 
			foreach (GameObject weaponSlot in weaponSlots) {
				// The dying gun set IsDying before calling here, so it is left out; losing one of
				// six guns gives a count of 5.
				if (weaponSlot.activeSelf && !weaponSlot.GetComponentInChildren<MachineGunBossWeapon> ().IsDying) {
					numberOfWeapons++;
					fatherOfLastWeapon = weaponSlot;
				}
			}
			// enableShields also refills every active gun's life, so damage on surviving guns is
			// lost.
			if (numberOfWeapons > 3) {
				StartCoroutine (enableShields (true));
			}
			// The lone survivor gets full life before it becomes the last cannon.
			if (numberOfWeapons == 1) {
				fatherOfLastWeapon.GetComponentInChildren<MachineGunBossWeapon> ().resetLife ();
			}
		}else{
			numberOfWeapons = 0;
		}
	}

	/// <summary>
	/// Slots and their animators are stored in the same order, so index i in weaponSlots and
	/// slotAnimators is the same slot.
	/// </summary>
	protected override void initStats (){
		base.initStats ();

		slot1Animator = slot1.GetComponent<Animator> ();
		slot2Animator = slot2.GetComponent<Animator> ();
		slot3Animator = slot3.GetComponent<Animator> ();
		slot4Animator = slot4.GetComponent<Animator> ();
		slot5Animator = slot5.GetComponent<Animator> ();
		slot6Animator = slot6.GetComponent<Animator> ();
		weaponSlots = new GameObject[]{slot1, slot2, slot3, slot4, slot5, slot6};
		slotAnimators = new Animator[]{slot1Animator, slot2Animator, slot3Animator, slot4Animator, slot5Animator, slot6Animator};

		fxClipController = GetComponent<MultiFXClipController> ();
		fxController = GetComponent<SoundFXController> ();
		bossRigidBody = GetComponent<Rigidbody> ();
	}

	/// <summary>
	/// Runs on each spawn and restores the opening setup: closed shields, core collider off, six
	/// guns counted, and slot1's own gun and shield shown again, since moveLastCannon may have
	/// hidden them.
	/// </summary>
	protected override void resetStats (){
		base.resetStats ();
		lookAtPlayer = false;
		centerCollider.enabled = false;
		shellCollider.enabled = true;
		StartCoroutine (enableShields (true));
		center.enabled = true;
		lastStateBeforeIdle = IaState.openForDamage;
		currentState = IaState.movingToCenter;
		numberOfWeapons = 6;
		alive = true;
		slot1.transform.FindChild ("MachineGun").gameObject.SetActive(true);
		slot1.transform.FindChild ("Shield").gameObject.SetActive(true);
		StartCoroutine (moveToCenter ());
	}

	/// <summary>
	/// Each gun's starting life becomes weaponLife plus the increment, for example 20 + 5 = 25, and
	/// is applied at once through resetLife.
	/// </summary>
	public override void setLifeIncrement(int lifeIncrement){
		base.setLifeIncrement (lifeIncrement);
		MachineGunBossWeapon weapon;
		foreach (GameObject slot in weaponSlots) {
			weapon = slot.GetComponentInChildren<MachineGunBossWeapon> ();
			weapon.initLife = weaponLife + lifeIncrement;
			weapon.resetLife ();
		}
	}


	private void FixedUpdate(){
		if(alive){
			calculateIA ();
		}
	}

	private enum IaState {idle, openForDamage, centerOpenForDamage, movingToCenter, shootPatronShort, shootPatronMedium, shootPatronLong, shootBurst};

	protected override void calculateIA(){
		if (alive){

			// Scaled by timeScale, so the AI clock slows or stops with the game.
			auxIaTimer += Time.fixedDeltaTime * Time.timeScale;
			if (lookAtPlayer) {
				// Turns a fixed fraction of the way each step toward the rotation whose forward
				// points from the player to the boss.
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (transform.position - IAGlobalController.getPlayerTransform ().position), 8f * Time.deltaTime );
			}
			if (auxIaTimer > iaRefreshTime) {
				auxIaTimer = 0f;
				auxIaCicles++;
				// No decision is made while movingToCenter; moveToCenter leaves that state itself.
				if (auxIaCicles >= ciclesTillRefresh && currentState != IaState.movingToCenter) {
					auxIaCicles = 0;
					// On leaving openForDamage the shields close again if more than three guns
					// remain, and open for good otherwise.
					if (currentState == IaState.openForDamage && numberOfWeapons > 3) {
						StartCoroutine (enableShields (true));
					}
					else if (currentState == IaState.openForDamage) {
						StartCoroutine (disableShieldsForever ());
					}
					// With more than three guns the boss cycles through idle for 1 cycle,
					// openForDamage for 3 to 5 cycles, idle again, then a burst or long pattern
					// for 4 or 5 cycles. lastStateBeforeIdle tells the two idle passes apart.
					// Random.Range with ints excludes its upper bound.
					if (numberOfWeapons > 3) {
						if (currentState != IaState.idle) {
							setState (IaState.idle, 1);
						} else if (lastStateBeforeIdle != IaState.openForDamage && currentState == IaState.idle) {
							setState (IaState.openForDamage, Random.Range(3,6));
						} else {
							if (Random.value < 0.5f) {
								setState (IaState.shootBurst, Random.Range(4,6));
							} else {
								setState (IaState.shootPatronLong, Random.Range(4,6));
							}
						}
					} else if (numberOfWeapons > 1) {			// Caso de solo 3 pistolas, le damos un tiempo de margen para que el last puntee bien con las otras
						if(currentState != IaState.shootPatronMedium){
							setState (IaState.shootPatronMedium, 1);	// en este caso no ponemos idle por que da muy mal rollo y quitaria mucha dificultad a fase ya de por si facilona
						}
					} else if (numberOfWeapons == 1) {
						if(currentState != IaState.shootPatronShort){
							lookAtPlayer = true;
							StartCoroutine (moveLastCannon ());
							animator.SetFloat ("AnimationSpeed", 2f);
							setState (IaState.shootPatronShort, 2);
						}
					} else {
						lookAtPlayer = false;
						animator.SetFloat ("AnimationSpeed", 1f);
						setState (IaState.centerOpenForDamage, 10000);
					}
				}
			}
		}
	}

	/// <summary>
	/// Outside centerOpenForDamage every ammo hit is destroyed without doing damage, persistent or
	/// not.
	/// </summary>
	protected override void collisionWithAmmo(AmmoController ammoInfo){
		if (currentState == IaState.centerOpenForDamage) {
			doDamage (ammoInfo);
			if(!ammoInfo.isPersistent){
				ammoInfo.kill();
			}
		} else {
			ammoInfo.kill ();
		}
	}

	protected override void doDamage(AmmoController ammoInfo){
		life -= ammoInfo.getTotalDamage ();
		if (life <= 0) {
			die ();
		}
		base.doDamage (ammoInfo);
	}

	/// <summary>
	/// Outside centerOpenForDamage an explosion does nothing, and the base handling is skipped as
	/// well.
	/// </summary>
	protected override void doDamageExplosion(ExplosionController explosionInfo) {
		if (currentState == IaState.centerOpenForDamage) {
			life -= explosionInfo.damage;
			if (life <= 0) {
				die ();
			}
			base.doDamageExplosion (explosionInfo);
		}
	}

	protected override void die () {
		base.die ();
		center.enabled = false;
		fxController.playClip ("mgBoss_death");
		centerCollider.enabled = false;
		animator.SetTrigger ("Die");
	}

	/// <summary>
	/// lastStateBeforeIdle changes only when leaving a non-idle state, so during idle it holds the
	/// state that came before.
	/// </summary>
	private void setState(IaState newState, int cicles){
		if (currentState != IaState.idle) {
			lastStateBeforeIdle = currentState;
		}
		currentState = newState;
		ciclesTillRefresh = cicles;

		switch (currentState) {
		case IaState.idle:
			animator.SetBool ("WeaponRotateFast", false);
			animator.SetBool ("WeaponRotateSlow", false);
			break;
		case IaState.openForDamage:
			StartCoroutine (enableShields (false));
			break;
		case IaState.centerOpenForDamage:
			StartCoroutine (centerOpenForDamage ());
			break;
		case IaState.shootPatronLong:
			StartCoroutine (shootPatronLong ());
			break;
		case IaState.shootPatronMedium:
			StartCoroutine (shootPatronMedium ());
			break;
		// No coroutine starts here; moveLastCannon starts shootPatronShort once the gun has been
		// moved.
		case IaState.shootPatronShort:
			break;
		case IaState.shootBurst:
			StartCoroutine (shootBurst ());
			break;
		}
	}

	private BulletMachineGunBoss getBulletFromPool(){
		return bulletPool.getObjectFromPool (PoolableEnum.BulletMachineGunBoss).GetComponent<BulletMachineGunBoss>();
	}

	private bool wasShooting = false;

	/// <summary>
	/// Each active slot whose gun exists and is not dying fires one pooled bullet from the slot's
	/// position and rotation. The bullet travels along the rotation's up axis. The null check skips
	/// an active slot with no active gun beneath it. The shot sound plays once per volley.
	/// </summary>
	private void shoot(){
		wasShooting = false;
		BulletMachineGunBoss bullet;
		MachineGunBossWeapon weapon;
		foreach (GameObject slot in weaponSlots) {
			weapon = slot.GetComponentInChildren<MachineGunBossWeapon> ();
			if (slot.activeSelf && weapon != null && !weapon.IsDying) {
				bullet = getBulletFromPool ();
				bullet.fireBullet (slot.transform.position, slot.transform.rotation, bulletPool);
				slot.GetComponent<Animator> ().SetTrigger ("Shoot");
				wasShooting = true;
			}
		}
		if (wasShooting) {
			fxClipController.playClip (1, 1);
		}
	}

	/// <summary>
	/// After one second, drives the boss toward the origin at 6 units per second until it is within
	/// 1 unit on x and z. It then sets idle and forces an immediate decision, as weaponDied does.
	/// </summary>
	private IEnumerator moveToCenter(){
		yield return new WaitForSeconds (1f);
		Vector3 vel;
		while (currentState == IaState.movingToCenter) {
			vel = (Vector3.zero - transform.position).normalized * 6f;
			bossRigidBody.velocity = vel;
			if (Mathf.Abs (transform.position.x) < 1f && Mathf.Abs (transform.position.z) < 1f) {
				currentState = IaState.idle;
				auxIaTimer = iaRefreshTime;
				auxIaCicles = ciclesTillRefresh;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Passing true closes the shields (OpenShield false). Active slots are handled one frame apart
	/// and each gun's life is refilled; the sound plays only if some slot was active.
	/// </summary>
	private IEnumerator enableShields(bool enable){
		bool shieldMod = false;
		foreach (Animator anim in slotAnimators) {
			if (anim.gameObject.activeSelf) {
				shieldMod = true;
				anim.SetBool ("OpenShield", !enable);
				anim.transform.GetComponentInChildren<MachineGunBossWeapon> ().resetLife ();
				yield return null;
			}
		}

		if (shieldMod) {
			if (enable) {
				fxClipController.playClip (1, 2);
			} else {
				fxClipController.playClip (1, 3);
			}
		}
	}

	private IEnumerator disableShieldsForever(){
		foreach (Animator slotAnimator in slotAnimators) {
			if (slotAnimator.gameObject.activeSelf) {
				slotAnimator.SetTrigger("OpenShieldForever");
				yield return null;
			}
		}
	}

	/// <summary>
	/// While any pattern shoots, the shell collider grows from 1.8 to 2.88 and touching it hurts
	/// the player. Both are restored when the state changes, after the current wait ends.
	/// </summary>
	private IEnumerator shootPatronShort(){
		shellCollider.radius = 2.88f;
		damageOnCollision = true;
		animator.SetBool ("BulletSpin", true);
		animator.SetBool ("ShieldShooting", true);
		StartCoroutine (startRotationSound ());
		while (currentState == IaState.shootPatronShort) {
			shoot ();
			yield return new WaitForSeconds (shortShootTime);
		}
		StartCoroutine (stopRotationSound ());
		animator.SetBool ("ShieldShooting", false);
		animator.SetBool ("BulletSpin", false);
		shellCollider.radius = 1.8f;
		damageOnCollision = false;
	}

	/// <summary>
	/// Fires every mediumShootTime. After each shot there is a 20% chance the AnimationSpeed sign
	/// flips, which reverses the animation; shootPatronLong uses 50%.
	/// </summary>
	private IEnumerator shootPatronMedium(){
		shellCollider.radius = 2.88f;
		damageOnCollision = true;
		animator.SetBool ("WeaponRotateFast", true);
		animator.SetBool ("BulletSpin", true);
		animator.SetBool ("ShieldShooting", true);
		StartCoroutine (startRotationSound ());
		while (currentState == IaState.shootPatronMedium) {
			shoot ();
			yield return new WaitForSeconds(mediumShootTime);
			if (Random.value > 0.8f) {
				animator.SetFloat ("AnimationSpeed", animator.GetFloat("AnimationSpeed") * -1f);
			}
		}
		animator.SetBool ("WeaponRotateFast", false);
		animator.SetBool ("BulletSpin", false);
		animator.SetBool ("ShieldShooting", false);
		shellCollider.radius = 1.8f;
		damageOnCollision = false;
		StartCoroutine (stopRotationSound ());
	}

	private IEnumerator shootPatronLong(){
		shellCollider.radius = 2.88f;
		damageOnCollision = true;
		animator.SetBool ("WeaponRotateFast", true);
		animator.SetBool ("BulletSpin", true);
		animator.SetBool ("ShieldShooting", true);
		StartCoroutine (startRotationSound ());
		while (currentState == IaState.shootPatronLong) {
			shoot ();
			yield return new WaitForSeconds(longShootTime);
			if (Random.value > 0.5f) {
				animator.SetFloat ("AnimationSpeed", animator.GetFloat("AnimationSpeed") * -1f);
			}
		}
		animator.SetBool ("WeaponRotateFast", false);
		animator.SetBool ("BulletSpin", false);
		animator.SetBool ("ShieldShooting", false);
		shellCollider.radius = 1.8f;
		damageOnCollision = false;
		StartCoroutine (stopRotationSound ());
	}

	private IEnumerator shootBurst(){
		shellCollider.radius = 2.88f;
		damageOnCollision = true;
		animator.SetBool ("BulletSpin", true);
		animator.SetBool ("WeaponRotateSlow", true);
		animator.SetBool ("ShieldShooting", true);
		// Fits a burst and its pause into one AI cycle. With 10 bullets, iaRefreshTime 2 and
		// burstWaitTime 0.5, the rate is 10 / 1.5 ≈ 6.7 shots per second, one every 0.15 s. The 10
		// shots take 1.5 s and the pause fills the rest. burstWaitTime must be below iaRefreshTime
		// to give a positive rate.
		float bulletsPerSecond = burstBulletsPerCicle / (iaRefreshTime - burstWaitTime);
		int bulletsFired = 0;
		burstTimer = 0f;
		StartCoroutine (startRotationSound ());
		while(currentState == IaState.shootBurst){
			burstTimer += Time.deltaTime * Time.timeScale;
			if (burstTimer > 1 / bulletsPerSecond) {
				shoot ();
				bulletsFired++;
				burstTimer = 0f;
			}
			// After a full burst the spin stops for burstWaitTime, and may reverse before the next
			// burst.
			if (bulletsFired >= burstBulletsPerCicle) {
				animator.SetBool ("BulletSpin", false);
				yield return new WaitForSeconds (burstWaitTime);
				animator.SetBool ("BulletSpin", true);
				if (Random.value > 0.5f) {
					animator.SetFloat ("AnimationSpeed", animator.GetFloat("AnimationSpeed") * -1f);
				}
				bulletsFired = 0;
				burstTimer = 0f;
			}

			yield return null;
		}
		animator.SetBool ("WeaponRotateSlow", false);
		animator.SetBool ("BulletSpin", false);
		animator.SetBool ("ShieldShooting", false);
		shellCollider.radius = 1.8f;
		damageOnCollision = false;
		StartCoroutine (stopRotationSound ());
	}

	private float burstTimer;

	/// <summary>
	/// After one second the colliders swap so hits reach the core collider instead of the shell.
	/// </summary>
	private IEnumerator centerOpenForDamage(){
		yield return new WaitForSeconds (1f);
		animator.SetTrigger ("BulletsDown");
		animator.SetTrigger ("ShieldOpen");
		centerCollider.enabled = true;
		shellCollider.enabled = false;
	}

	/// <summary>
	/// After one second, takes the last active, non-dying slot in order and refills its gun's life.
	/// If slot1 was destroyed, it is turned back on with its own gun and shield hidden so it can
	/// hold the survivor. The moved gun and its old slot are saved so dieAnimationEnded can put the
	/// gun back. Shooting starts one second later.
	/// </summary>
	private IEnumerator moveLastCannon(){
		yield return new WaitForSeconds (1f);
		GameObject activeWeapon = null;
		foreach (GameObject weaponSlot in weaponSlots) {
			if (weaponSlot.activeSelf && !weaponSlot.GetComponentInChildren<MachineGunBossWeapon> ().IsDying) {
				activeWeapon = weaponSlot;
				weaponSlot.GetComponentInChildren<MachineGunBossWeapon> ().resetLife ();
			}
		}

		if (!slot1.activeSelf) {
			slot1.transform.FindChild ("MachineGun").gameObject.SetActive (false);
			slot1.transform.FindChild ("Shield").gameObject.SetActive (false);
			slot1.SetActive (true);
		}
		lastCannonSlot = activeWeapon.transform;
		activeWeapon = activeWeapon.transform.FindChild ("MachineGun").gameObject;
		lastCannon = activeWeapon.transform;
		activeWeapon.transform.SetParent (slot1.transform);
		activeWeapon.transform.localPosition = Vector3.zero;
		activeWeapon.transform.localRotation = slot1.transform.localRotation;

		yield return new WaitForSeconds (1f);

		StartCoroutine (shootPatronShort ());
	}

	/// <summary>
	/// The damage blend shape jumps to 100 and falls linearly over recoverTime, for example 250 per
	/// second over 0.4 s. The final zero is written only while alive.
	/// </summary>
	protected override IEnumerator damageAnimationCoroutine(float recoverTime) {
		isInDamageAnimation = true;
		float auxTimer = 0f;
		center.SetBlendShapeWeight(blendShapeDamageIndex, 100f);
		damageSound ();
		while (auxTimer < recoverTime) {
			auxTimer += Time.deltaTime;
			center.SetBlendShapeWeight(blendShapeDamageIndex, center.GetBlendShapeWeight(blendShapeDamageIndex) - 100f / recoverTime * Time.deltaTime);
			yield return null;
		}
		if (alive) {
			center.SetBlendShapeWeight (blendShapeDamageIndex, 0);
		}
		isInDamageAnimation = false;
	}

	/// <summary>
	/// Loops clip 0 on source 0 and ramps its pitch from 0 to 1 over half a second;
	/// stopRotationSound ramps it back down, then stops it.
	/// </summary>
	private IEnumerator startRotationSound(){
		fxClipController.playClip (0,0);
		fxClipController.audioSources [0].loop = true;
		fxClipController.audioSources [0].pitch = 0f;
		float audioCounter = 0f;
		while (audioCounter < 0.5f) {
			fxClipController.audioSources [0].pitch = audioCounter / 0.5f;
			audioCounter += Time.deltaTime;
			yield return null;
		}
	}

	private IEnumerator stopRotationSound(){
		float audioCounter = 0.5f;
		while (audioCounter > 0f) {
			fxClipController.audioSources [0].pitch = audioCounter / 0.5f;
			audioCounter -= Time.deltaTime;
			yield return null;
		}
		fxClipController.stopClip (0);
	}

	private void damageSound(){
		fxClipController.audioSources [1].pitch = Random.Range (0.5f, 1.5f);
		fxClipController.playClip(1, 4);
	}

	public void dieAnimationEnded() { //Llamado desde animacion de dieaInspector en dieState de animator
		NotificationCenter.DefaultCenter.PostNotification(new NotificationCenter.Notification(this, "EnemyDestroyed"));
		// The spawner reads every slot's gun before the next onSpawn, so the boss goes back into
		// the pool whole: the last cannon in its own slot, slot1's gun and every slot on again.
		if (lastCannon != null) {
			lastCannon.SetParent (lastCannonSlot);
			lastCannon.localPosition = Vector3.zero;
			lastCannon.localRotation = Quaternion.identity;
			lastCannon = null;
		}
		slot1.transform.FindChild ("MachineGun").gameObject.SetActive(true);
		foreach (GameObject weaponSlot in weaponSlots) {
			weaponSlot.SetActive (true);
		}
		PoolsController.getInstance().putIntoPool(transform.parent.GetComponent<Poolable>());
	}

}
