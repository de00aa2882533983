/*
 * Acts as the snake head's hitbox: it forwards ammo and explosion damage to the linked
 * CameraSnakeController, so hits here reduce the shared snake life, and it has no movement logic
 * of its own.
 */
using UnityEngine;

public class CameraSnakeHeadController : EnemyController {

	public CameraSnakeController snakeController;

	void Awake() {
		initStats ();
		skinedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer> ();
		damageOnCollision = true;
	}

	void OnEnable() {
		alive = true;
	}

	protected override void doDamage(AmmoController ammoInfo) {
        snakeController.doDamage(ammoInfo.getTotalDamage(), ammoInfo.OriginalSpeed);
    }

	protected override void doDamageExplosion(ExplosionController explosionInfo) {	
		snakeController.doDamage (explosionInfo.damage, transform.position - explosionInfo.transform.position);
	}

	protected override void calculateIA () {
		;
	}
}
