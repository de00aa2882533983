/*
 * A throwable bomb skill. useSkill shows the bomb and registers it as the player's weapon.
 * holdBomb waits while the player keeps shooting, then detaches the bomb and launches it along the
 * weapon anchor's facing. The bomb explodes on touching an Enemy or Wall tagged collider, or after
 * maxTimeAlive. The explosion spawns a pooled explosion, plays its particles and posts
 * logicBombExploded. isBombReady stays false from use until explosionEffect reattaches the bomb to
 * the player, so useSkill does nothing in between.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogicBomb : ActiveShootingSkill
{
	public GameObject physicalParts;
	
	private bool isBombReady = true;
	private float[] radiusPerLevel;
	private int[] damagePerLevel;
	private float explosionRadius;
	private int damage;
	private SoundFXController fxController;

	public float speed;
	public float maxTimeAlive;
	public ParticleSystem psExplosion;
	public float explosionDuration = .2f;
	public Color explosionRingColor;

	private Vector3 auxVec;
	private float auxTimer;
	private bool alive;
	
	public override void initComponents(PlayerController player)
	{
		base.initComponents(player);
		fxController = GetComponent<SoundFXController>();
		InternalDistance = new Vector3(0,0,0.2f);
		
		// Level tables indexed by level-1: the radius runs from 8 to 16 and damage from 6 to 45.
		radiusPerLevel = new[] {8f, 10f, 12f, 14f, 16f};
		damagePerLevel = new [] {6, 15, 25, 35, 45};
		
		physicalParts.SetActive(false);

		auxVec = new Vector3();
		
		psExplosion.gameObject.SetActive(false);
	}

	public override float EnergyUse()
	{
		return energyUse;
	}

	public override void useSkill()
	{
		if (isBombReady)
		{
			StartCoroutine(holdBomb());
			
			isBombReady = false;
			
			consumeEnergy();
		}
	}

	IEnumerator holdBomb()
	{
		physicalParts.SetActive(true);
		GetComponent<Rigidbody>().isKinematic = true;
		playerController.setSkillAsWeapon(this);
		fxController.playClip("logicBomb_use");
		
		while (playerController.IsShooting)
		{
			yield return null;
		}
		
		playerController.setSkillAsWeapon(null);
		transform.parent = null;
		GetComponent<Rigidbody>().isKinematic = false;
		
		auxVec.y = 0;
		// The heading comes from the anchor's yaw: at 90 degrees sin is 1 and cos is 0, so a speed
		// of 10 gives a velocity of (10, 0, 0).
		auxVec.x = speed * Mathf.Sin(playerController.weaponAnchor.transform.rotation.eulerAngles.y * Mathf.Deg2Rad);
		auxVec.z = speed * Mathf.Cos(playerController.weaponAnchor.transform.rotation.eulerAngles.y * Mathf.Deg2Rad);		
		
		GetComponent<Rigidbody>().velocity = auxVec;
		
		alive = true;
		
		fxController.playClip("logicBomb_throw");

		auxTimer = 0;
		while (alive && auxTimer <= maxTimeAlive)
		{
			auxTimer += Time.deltaTime * Time.timeScale;
			yield return null;
		}

		// If alive is already false, a trigger has exploded the bomb, so no second explosion
		// happens here.
		if (alive)
		{
			explode();
		}
	}

	private void explode()
	{
		PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>().createExplosion(transform.position, damage,explosionRadius, explosionDuration, explosionRingColor, ExplosionController.ExplosionDamageType.Enemies);
		alive = false;
		physicalParts.SetActive(false);
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		
		fxController.playClip("logicBomb_explode");

		StartCoroutine(explosionEffect());
		NotificationCenter.DefaultCenter.PostNotification(this, "logicBombExploded");
	}
	
	IEnumerator explosionEffect()
	{
		psExplosion.gameObject.SetActive(true);
		// Particle size follows the radius; a radius of 12 (level 3) gives a startSize of 0.6.
		psExplosion.startSize = explosionRadius / 20f;
		psExplosion.Play();
		auxTimer = 0;
		while (auxTimer <= explosionDuration)
		{
			auxTimer += Time.deltaTime;
			yield return null;
		}
		
		psExplosion.gameObject.SetActive(false);
		isBombReady = true;
		// Puts the bomb back under the player's physical parts, undoing the detach done at the
		// throw.
		transform.parent = playerController.physicalParts.transform;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (alive)
		{
			if (other.gameObject.tag.Equals("Enemy") || other.gameObject.tag.Equals("Wall"))
			{
				explode();
			}
		}
	}
	
	protected override void setLevelParameters(int level)
	{
		if (level > 0 && level <= levelMax)
		{
			damage = damagePerLevel[level-1];
			explosionRadius = radiusPerLevel[level-1];
		}
	}
}
