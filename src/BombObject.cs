/*
 * A pickup that, when collected, plays the bombObject sound and takes an explosion from the pool
 * at the item's position, damaging enemies with this item's damage, range, duration and color.
 */
using UnityEngine;

public class BombObject : Collectable {

	public int damage;
	public float explosionDuration;
	public float explosionRange;
	public Color explosionColor;
	private SoundFXController fxController;

	protected override void Awake(){
		base.Awake();
		fxController = GetComponent<SoundFXController>();
	}

	protected override void useItem(GameObject player){
		fxController.playClip("bombObject");
		PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>().createExplosion(transform.position, damage, explosionRange, explosionDuration, explosionColor, ExplosionController.ExplosionDamageType.Enemies);
	}
}
