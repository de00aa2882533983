/*
 * Fires one spinning grenade per shot whose damage comes entirely from its explosion. Damage and
 * radius are set per level, and the number of splits is set per upgrade. shoot takes a round from
 * the pool and aims it, then modifyAmmo copies the explosion settings onto it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrenadeLauncher : BasicShootWeapon 
{
	float explosionRadius;
	int splitAmount;
	int explosionDamage;

	int[] damagePerLevel;
	float[] explosionRadiusPerLevel;
	int[] splitAmountPerLevel;
	List<GameObject> auxCannons;
	GameObject aux;
	Vector3 auxVec;
	
	#region  functions
	protected override void initComponentsAwake()
	{
		base.initComponentsAwake();

		damagePerLevel = new int[]{4, 4, 6, 6, 8};
		explosionRadiusPerLevel = new float[]{4.5f, 6, 6, 7.5f, 7.5f};
		splitAmountPerLevel = new int[]{0, 1, 2, 3, 4};

		auxVec = new Vector3();
	}

	protected override void setLevelParameters(int level)
	{
		if (level > 0 && level <= levelMax)
		{
			// Direct-hit damage is zero and explosionDamage carries the level's damage instead;
			// level 3, for example, gives 6 damage with radius 6.
			weaponDamage = 0;			
			explosionDamage = damagePerLevel[level - 1];
			explosionRadius = explosionRadiusPerLevel[level - 1];						
		}
	}
	
	protected override void configureUpgrade(int level)
	{
		// splitAmount runs from 0 at level 1 to 4 at level 5.
		splitAmount = splitAmountPerLevel[level-1];
	}

	// aiming functions
	public override void shoot()
	{
		if(WeaponEnabled)
		{
			if (timeToCanShoot <= 0)
	        {
	           	timeToCanShoot = fireSpeed;            

	            float fireAngle = Random.Range(-ammoDesviation, ammoDesviation);
	            ammoAux = ammoPool.getObjectFromPool(weaponAmmo);
	            ammoAux.GetComponent<AmmoController>().ammoPool = ammoPool;
	            ammoAux.transform.parent = aliveAmmoContainer.transform;
	            ammoAux.transform.position = this.transform.position;

				// The spin axis (cos y, 0, -sin y) has a zero dot product with the heading (sin y,
				// 0, cos y), so it is horizontal and perpendicular to flight. The grenade
				// therefore tumbles forward at 10 rad/s; at yaw 0 the axis is (10, 0, 0).
				auxVec.Set(Mathf.Cos(anchorPoint.transform.rotation.eulerAngles.y * Mathf.Deg2Rad) * 10 ,0 ,- Mathf.Sin(anchorPoint.transform.rotation.eulerAngles.y * Mathf.Deg2Rad) * 10);
				ammoAux.GetComponent <Rigidbody>().angularVelocity = auxVec;

	            fireDirectionAux.y = 0;
	            fireDirectionAux.x = projectileSpeed * Mathf.Sin(((anchorPoint.transform.rotation.eulerAngles.y + fireAngle + angleDesviationFromOrigin) * Mathf.Deg2Rad));
	            fireDirectionAux.z = projectileSpeed * Mathf.Cos(((anchorPoint.transform.rotation.eulerAngles.y + fireAngle + angleDesviationFromOrigin) * Mathf.Deg2Rad));

				modifyAmmo(ammoAux.GetComponent <AmmoController>());

				playShootSound ();
	        } 
		}
	}

	protected override AmmoController modifyAmmo(AmmoController ammoInfo)
	{
		ammoInfo.setSpeed(fireDirectionAux);
		ammoInfo.WeaponDamage = 0; 
		// The cast throws InvalidCastException unless the pooled weaponAmmo object carries
		// GrenadeLauncherAmmo.
		GrenadeLauncherAmmo ammoController = (GrenadeLauncherAmmo)ammoInfo;
		ammoController.ExplosionDamage = this.explosionDamage; 
		ammoController.ExplosionRadius = this.explosionRadius;
		ammoController.SplitAmount = this.splitAmount;
		ammoController.WeaponAmmo = this.weaponAmmo;
		ammoController.AliveAmmoContainer = this.aliveAmmoContainer;
		return ammoInfo;
	}

	protected override void playShootSound ()
	{
		fxController.playClip ("grenadeLauncher_shoot");
	}
	#endregion
}
