/*
 * Fires laser bolts in bursts whose length grows from one shot at level 1 to five at level 5.
 * shoot counts shots within a burst, waits burstFireSpeed between them and fireSpeed after the
 * last, then starts over.
 */
using UnityEngine;

public class LaserCannon : BasicShootWeapon 
{
	int burst;
	public float burstFireSpeed;//burst firerate
	float auxBurstCount;

	int[] damagePerLevel;
	float[] fireRatePerLevel;
	int[] burstPerLevel;
	GameObject aux;
	Vector3 ammoScale;

	float angleDesv;

	#region  functions
	protected override void initComponentsAwake()
	{
		base.initComponentsAwake ();

		ammoScale = new Vector3 (4.5f, 1, 4.5f);
		
		damagePerLevel = new int[]{ 2, 2, 4, 4, 6 };
		fireRatePerLevel = new float[]{0.65f, 0.5f, 0.5f, 0.35f, 0.35f};
		burstPerLevel = new int[]{ 1, 2, 3, 4, 5 };
	}

	protected override void setLevelParameters(int level)
	{
		if (level > 0 && level <= levelMax)
		{
			weaponDamage = damagePerLevel [level - 1];
			fireSpeed = fireRatePerLevel [level - 1];
			// One shot per burst until configureUpgrade sets the level's burst length.
			burst = 1;	
		}
	}
	
	protected override void configureUpgrade(int level)
	{
		burst = burstPerLevel [level-1];
	}
	
	// aiming functions
	public override void shoot()
	{
		if(WeaponEnabled)
		{
			if (timeToCanShoot <= 0)
	        {
				auxBurstCount ++;
				// The first bolt of a burst uses the normal spread. Later bolts spread from -4 to
				// +3 times ammoDesviation, so follow-up bolts scatter wider and more to one side.
				if(auxBurstCount == 1)
					angleDesv = Random.Range(-ammoDesviation, ammoDesviation);
				else
					angleDesv = Random.Range(-ammoDesviation * 4, ammoDesviation*3);

				// With burst 3 at level 3, shots one and two wait burstFireSpeed, and the third
				// waits fireSpeed (0.5) and resets the count to 0.
				if (auxBurstCount == burst)
				{
					timeToCanShoot = fireSpeed;
					auxBurstCount = 0;
				}
				else
					timeToCanShoot = burstFireSpeed;

	            ammoAux = ammoPool.getObjectFromPool(weaponAmmo);
	            ammoAux.GetComponent<AmmoController>().ammoPool = ammoPool;
	            ammoAux.transform.SetParent(aliveAmmoContainer.transform);
				ammoAux.transform.localScale = ammoScale;
				ammoAux.transform.position = this.transform.position;
				// The bolt takes the player weapon anchor's angles, with 90 degrees added to the
				// yaw.
				ammoAux.transform.rotation = Quaternion.Euler (player.weaponAnchor.transform.rotation.eulerAngles.x, player.weaponAnchor.transform.rotation.eulerAngles.y + 90, player.weaponAnchor.transform.rotation.eulerAngles.z);
	            fireDirectionAux.y = 0;
	            fireDirectionAux.x = projectileSpeed * Mathf.Sin(((anchorPoint.transform.rotation.eulerAngles.y + angleDesv + angleDesviationFromOrigin) * Mathf.Deg2Rad));
	            fireDirectionAux.z = projectileSpeed * Mathf.Cos(((anchorPoint.transform.rotation.eulerAngles.y + angleDesv + angleDesviationFromOrigin) * Mathf.Deg2Rad));

	            modifyAmmo(ammoAux.GetComponent <AmmoController>());

				playShootSound();
	        }
		}
	}

	protected override void playShootSound ()
	{
		if (this.IsMainWeapon)
		{
			fxController.playClip ("laserCannon_shoot", Random.Range (0.8f, 1.0f));
		}
	}
	#endregion
}
