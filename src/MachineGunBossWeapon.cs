/*
 * Controls one boss gun. It takes damage from player ammo and from explosions aimed at enemies,
 * and flashes a blend shape on each hit. At zero life it plays its death, reports to
 * MachineGunBoss through weaponDied, and deactivates its slot. Damage is ignored while its shield
 * object is active or while the boss's IsWeaponDying flag is set, and this class sets and clears
 * that flag around its own death.
 */
using UnityEngine;
using System.Collections;

public class MachineGunBossWeapon : MonoBehaviour {

	public GameObject shield;
	public int initLife = 20;

	private int life;

	private bool isDying = false;
	public bool IsDying {get {return isDying;}}
	private MachineGunBoss machineGunBoss;

	private SkinnedMeshRenderer meshRenderer;
	private AmmoController ammoInfo;
	private float invencibilityTimer;
	private float invencibilityTime = 0.01f;

	private SoundFXController fxController;
	private Animator animator;

	private void Awake(){
		meshRenderer = GetComponent<SkinnedMeshRenderer> (); 
		// The boss must sit four parents up and the slot Animator on the direct parent.
		machineGunBoss = transform.parent.parent.parent.parent.GetComponent<MachineGunBoss> (); 
		fxController = GetComponent<SoundFXController> ();
		animator = transform.parent.GetComponent<Animator> ();
	}

	/// <summary>
	/// Each reactivation of the slot, including after a death, restores full life.
	/// </summary>
	private void OnEnable(){
		life = initLife;
		isDying = false;
	}

	/// <summary>
	/// A collision hit damages once and destroys non-persistent ammo; the trigger paths leave the
	/// ammo alone.
	/// </summary>
	private void OnCollisionEnter(Collision collision){
		if (collision.gameObject.tag.Equals ("PlayerAmmo")) {
			ammoInfo = collision.gameObject.GetComponent<AmmoController> ();
			doDamage (ammoInfo.getTotalDamage());
			if (!ammoInfo.isPersistent) {
				ammoInfo.kill ();
			}
		}
	}

	private void OnTriggerEnter(Collider other){
		if (other.gameObject.tag.Equals ("PlayerAmmo")) {
			// invencibilityTimer is shared by ammo and explosion triggers on enter and stay, so at
			// most one trigger hit lands every 0.01 s.
			if (invencibilityTimer < Time.time) {
				invencibilityTimer = Time.time + invencibilityTime;
				doDamage (other.gameObject.GetComponent<AmmoController> ().getTotalDamage ());
			}
		}else if(other.gameObject.tag.Equals("Explosion")){
			if (other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.All || other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.Enemies) {
				if (invencibilityTimer < Time.time) {
					invencibilityTimer = Time.time + invencibilityTime;
					doDamageExplosion (other.GetComponentInParent<ExplosionController> ());
				}
			}
		}
	}

	/// <summary>
	/// A staying collision does damage on every physics step, with no invincibility window.
	/// </summary>
	private void OnCollisionStay(Collision collision){
		if (collision.gameObject.tag.Equals ("PlayerAmmo")) {
			doDamage(collision.gameObject.GetComponent<AmmoController> ().getTotalDamage());
		}
	}

	private void OnTriggerStay(Collider other){
		if (other.gameObject.tag.Equals ("PlayerAmmo")) {
			if (invencibilityTimer < Time.time) {
				invencibilityTimer = Time.time + invencibilityTime;
				doDamage (other.gameObject.GetComponent<AmmoController> ().getTotalDamage ());
			}
		}else if(other.gameObject.tag.Equals("Explosion")){
			if (other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.All || other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.Enemies) {
				if (invencibilityTimer < Time.time) {
					invencibilityTimer = Time.time + invencibilityTime;
					doDamageExplosion (other.GetComponentInParent<ExplosionController> ());
				}
			}
		}
	}

	private void doDamage(int damage){
		// The hit effects need positive damage and an active object, since coroutines cannot start
		// on an inactive one; isDying stops a second death from starting.
		if (!shield.activeSelf && !machineGunBoss.IsWeaponDying) {
			life -= damage;
			if (damage > 0 && gameObject.activeSelf) {
				fxController.playClip ("mgBoss_cannonHit", Random.Range (0.5f, 1f));
				StartCoroutine (damageAnimationCoroutine (0.4f));
			}
			if (life <= 0 && !isDying) {
				fxController.playClip ("mgBoss_cannonExplode");
				machineGunBoss.IsWeaponDying = true;
				StartCoroutine (dieCoroutine ());
			}
		}
	}

	private void doDamageExplosion(ExplosionController explosionInfo){
		if (!shield.activeSelf && !machineGunBoss.IsWeaponDying) {
			life -= explosionInfo.damage;
			if (explosionInfo.damage > 0 && gameObject.activeSelf) {
				fxController.playClip ("mgBoss_cannonHit", Random.Range (0.5f, 1f));
				StartCoroutine (damageAnimationCoroutine (0.4f));
			}
			if (life <= 0 && !isDying) {
				fxController.playClip ("mgBoss_cannonExplode");
				machineGunBoss.IsWeaponDying = true;
				StartCoroutine (dieCoroutine ());
			}
		}
	}

	public void resetLife(){
		life = initLife;
	}

	/// <summary>
	/// isDying is set before weaponDied so the boss's recount leaves this gun out. After 0.8 s the
	/// slot is disabled and the shared flag is cleared, so other guns can be hurt again.
	/// </summary>
	private IEnumerator dieCoroutine(){
		isDying = true;
		animator.SetTrigger ("Die");
		machineGunBoss.weaponDied ();
		yield return new WaitForSeconds (0.8f);
		transform.parent.gameObject.SetActive (false); //Desactivamos el objeto
		machineGunBoss.IsWeaponDying = false;
		isDying = false;
	}

	private IEnumerator damageAnimationCoroutine (float recoverTime){
		float auxTimer = 0f;
		meshRenderer.SetBlendShapeWeight(0, 100f);
		while (auxTimer < recoverTime) {
			auxTimer += Time.deltaTime;
			meshRenderer.SetBlendShapeWeight(0, meshRenderer.GetBlendShapeWeight(0) - 100f / recoverTime * Time.deltaTime);
			yield return null;
		}
		meshRenderer.SetBlendShapeWeight(0, 0);
	}
}
