/*
 * Drives a flamethrower with up to three cannons: one main instance plus inactive clones of its
 * own GameObject that it creates and places around the player. setLevelParameters reads the
 * per-level tables and builds the clones on the main instance. configureUpgrade then activates and
 * positions them, so it expects the same level to have gone through setLevelParameters first. Each
 * shot pulls a flame from the pool and aims it along the shared anchor's yaw, after which the main
 * instance calls shoot on its clones. One looping AudioSource, scaled by the saved effects volume,
 * plays only on the main instance and stops when firing ends or the game pauses.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlameThrower : BasicShootWeapon
{
	/// <summary>
	/// Cannons at the current level, main one included; only the first numberOfCannons-1 entries of
	/// auxCannons are used.
	/// </summary>
	int numberOfCannons;
	float ammoLife;
	/// <summary>
	/// The per-level tables below hold five entries each and are read at index level-1, so levels
	/// run from 1 to 5.
	/// </summary>
	int[] damagePerLevel;
	float[] ammoLifePerLevel;
	float[] rotationSpeedPerLevel;
	int[] maxNumberOfCanons;
	float[] fireRatePerLevel;
	List<GameObject> auxCannons;
	GameObject aux;
	AudioSource shootAS;
	FlameThrowerAmmo ammoController;
	/// <summary>
	/// Volume the AudioSource had at start, kept so the saved effects setting always scales from it
	/// rather than from an already scaled value.
	/// </summary>
	float maxVolume;

	#region functions
	protected override void initComponentsAwake()
	{
		base.initComponentsAwake ();

		damagePerLevel = new int[]{ 1, 1, 2, 2, 3 };
		ammoLifePerLevel = new float[]{ 0.25f, 0.32f, 0.32f, 0.38f, 0.38f };
		rotationSpeedPerLevel = new float[] { 0.8f, 1.15f, 1.15f, 1.5f, 1.5f };
		maxNumberOfCanons = new int[]{ 1, 1, 2, 2, 3 };
		fireRatePerLevel = new float[]{ 0.01f, 0.01f, 0.01f, 0.01f, 0.01f };

		shootAS = GetComponent <AudioSource>();
		maxVolume = shootAS.volume;
		// FxVolume works as a percentage: a starting volume of 0.8 with FxVolume 50 gives 0.8 * 50
		// / 100 = 0.4.
		shootAS.volume = maxVolume * SavedDataController.instance.SettingsSavedData.FxVolume / 100;

		// The notification names match the two handler methods below, which rescale the volume and
		// stop the loop on pause.
		NotificationCenter.DefaultCenter.AddObserver (this, "fxVolumeChanged");
		NotificationCenter.DefaultCenter.AddObserver (this, "gamePaused");
	}

	protected override void updateWeapon()
	{
		base.updateWeapon ();

		// && binds tighter than ||, so the loop stops whenever the weapon is disabled, or when the
		// shoot input is released while the sound is playing.
		if (!WeaponEnabled || !(InputController.getInstance ().Shooting) && shootAS.isPlaying)
		{
			shootAS.Stop ();
		}
	}

	// aiming functions
	public override void shoot()
	{
		if (timeToCanShoot <= 0)
		{
			timeToCanShoot = fireSpeed;

			// Runs once per shot; each active clone's own shoot adds its flame, so a level-5 shot
			// emits three.
			for (int i = 0; i < 1; i++)
			{
				float fireAngle = Random.Range (-ammoDesviation, ammoDesviation);
				ammoAux = ammoPool.getObjectFromPool (weaponAmmo);
				ammoAux.GetComponent <AmmoController> ().ammoPool = ammoPool;
				ammoAux.transform.parent = aliveAmmoContainer.transform;
				ammoAux.transform.position = this.transform.position;
				ammoAux.transform.rotation = anchorPoint.rotation;
				fireDirectionAux.y = 0;
				// The direction is the anchor's yaw plus a random spread plus this cannon's fixed offset.
				fireDirectionAux.x = projectileSpeed * Mathf.Sin(((anchorPoint.transform.rotation.eulerAngles.y + fireAngle + angleDesviationFromOrigin) * Mathf.Deg2Rad));
				fireDirectionAux.z = projectileSpeed * Mathf.Cos(((anchorPoint.transform.rotation.eulerAngles.y + fireAngle + angleDesviationFromOrigin) * Mathf.Deg2Rad));

				ammoController = ammoAux.GetComponent <FlameThrowerAmmo>();
				ammoController.PlayerRigidBody = player.gameObject.GetComponent <Rigidbody>();
				
				// Speed is jittered by a factor of 0.8 to 1.2. With yaw 90, offset 180 and no
				// spread the angle is 270 degrees, so x = -projectileSpeed and z is about 0 before
				// the jitter.
				ammoController.setSpeed (fireDirectionAux * Random.Range (0.8f, 1.2f));
				ammoController.WeaponDamage = weaponDamage;
				ammoController.maxTimeAlive = ammoLife; 
			}
			
			playShootSound ();

			// Clones have IsMainWeapon false, so their shoot does not recurse; one clone fires at
			// levels 3 and 4, two at level 5.
			if (this.IsMainWeapon && numberOfCannons>1)
			{
				for(int i = 0; i < numberOfCannons-1; i++)
				{

					auxCannons[i].GetComponent<Weapon>().shoot();
				}
			}
		}
	}

	protected override void setLevelParameters(int level)
	{
		if (level > 0 && level <= levelMax)
		{
			weaponDamage = damagePerLevel[level-1];			
			turnSmooth = rotationSpeedPerLevel[level-1];
			numberOfCannons = maxNumberOfCanons[level-1];
			fireSpeed = fireRatePerLevel [level-1];

			// The first entry is used here; configureUpgrade replaces it with the level's own
			// lifetime.
			ammoLife = ammoLifePerLevel [0];

			if (IsMainWeapon)
			{
				// Each clone shares the main anchorPoint so all cannons turn together. It starts
				// inactive until configureUpgrade places it.
				auxCannons = new List<GameObject>();
				for (int i = 0; i < numberOfCannons-1; i++)
				{
					aux = Instantiate(this.gameObject, transform.position, transform.rotation) as GameObject;
                    aux.transform.parent = this.transform.parent;
                    aux.GetComponent<Weapon>().IsMainWeapon = false;
                    aux.GetComponent<Weapon>().anchorPoint = anchorPoint;
                    aux.SetActive(false);
                    auxCannons.Add (aux);
				}
			}
		}
	}
	
	protected override void configureUpgrade(int level)
	{
		// Hides the clones first so only the ones the chosen level names end up active.
		for (int i = 0; i < numberOfCannons -1; i++)
			auxCannons[i].SetActive (false);

		ammoLife = ammoLifePerLevel[level - 1];

		Vector3 newPosition = new Vector3 ();

		// Cannons sit on a circle of radius distanceFromPlayer at angle a via (sin a, 0, cos a),
		// and angleDesviationFromOrigin equals a so flames leave outward: 0 gives (0,0,1) in
		// front, PI gives (0,0,-1) behind.
		switch (level)
		{
			case 1:
				newPosition.Set(Mathf.Sin (0), 0, Mathf.Cos (0));
				this.transform.localPosition = (newPosition * distanceFromPlayer);
				this.angleDesviationFromOrigin = 0;
				break;
			case 2:
				newPosition.Set(Mathf.Sin (0), 0, Mathf.Cos (0));
				this.transform.localPosition = (newPosition * distanceFromPlayer);
				this.transform.localRotation = Quaternion.Euler(0, 270, 180);
				this.angleDesviationFromOrigin = 0;
				break;
			case 3:				

				auxCannons[0].SetActive (true);
				
				newPosition.Set(Mathf.Sin (0), 0, Mathf.Cos (0));
				this.transform.localPosition = (newPosition * distanceFromPlayer);
				this.transform.localRotation = Quaternion.Euler(0, 270, 180);
				this.angleDesviationFromOrigin = 0;
				
				newPosition.Set(Mathf.Sin (Mathf.PI), 0, Mathf.Cos (Mathf.PI));
				auxCannons[0].transform.localPosition = (newPosition * distanceFromPlayer);
				auxCannons[0].transform.localRotation = Quaternion.Euler(0, 90, 180);
				auxCannons[0].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin = 180;
				auxCannons[0].GetComponent <FlameThrower>().ammoLife = ammoLife;
				break;
			case 4:
				
				auxCannons[0].SetActive (true);
				
				newPosition.Set(Mathf.Sin (0), 0, Mathf.Cos (0));
				this.transform.localPosition = (newPosition * distanceFromPlayer);
				this.transform.localRotation = Quaternion.Euler(0, 270, 180);
				this.angleDesviationFromOrigin = 0;
				
				newPosition.Set(Mathf.Sin (Mathf.PI), 0, Mathf.Cos (Mathf.PI));
				auxCannons[0].transform.localPosition = (newPosition * distanceFromPlayer);
				auxCannons[0].transform.localRotation = Quaternion.Euler(0, 90, 180);
				auxCannons[0].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin = 180;
				auxCannons[0].GetComponent <FlameThrower>().ammoLife = ammoLife;
				break;
			// Three cannons 120 degrees apart; the clone at 120 degrees sits at (0.866, 0, -0.5)
			// times distanceFromPlayer.
			case 5:
				
				auxCannons[0].SetActive (true);
				auxCannons[1].SetActive (true);
				
				newPosition.Set(Mathf.Sin (0), 0, Mathf.Cos (0));
				this.transform.localPosition = (newPosition * distanceFromPlayer);
				this.transform.localRotation = Quaternion.Euler(0, 270, 180);
				this.angleDesviationFromOrigin = 0;
				
				//cannon 2
				newPosition.Set(Mathf.Sin ((2*Mathf.PI)/3), 0, Mathf.Cos ((2*Mathf.PI)/3));
				auxCannons[0].transform.localPosition = (newPosition * distanceFromPlayer);
				auxCannons[0].transform.localRotation = Quaternion.Euler(0, 30, 180);
				auxCannons[0].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin = 120;
				auxCannons[0].GetComponent <FlameThrower>().ammoLife = ammoLife;
				
				//cannon 3
				newPosition.Set(Mathf.Sin ((4*Mathf.PI)/3), 0, Mathf.Cos ((4*Mathf.PI)/3));
				auxCannons[1].transform.localPosition = (newPosition * distanceFromPlayer);
				auxCannons[1].transform.localRotation = Quaternion.Euler(0, 150, 180);
				auxCannons[1].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin = 240;
				auxCannons[1].GetComponent <FlameThrower>().ammoLife = ammoLife;				
				break;
		}
	}

	protected override void playShootSound ()
	{
		// Past 1.8 s the clip jumps back to 0.4 s, so a held trigger loops that stretch instead of
		// replaying the clip's first 0.4 s; clones never touch the source.
		if (this.IsMainWeapon)
		{
			if(shootAS.isPlaying)
			{
				if (shootAS.time >= 1.8f)
				{
					shootAS.time = 0.4f;
				}
			}
			else
			{
				shootAS.time = 0.0f;
				shootAS.Play();
			}
		}
	}
	#endregion

	#region notification Handlers
	void fxVolumeChanged()
	{
		shootAS.volume = maxVolume * SavedDataController.instance.SettingsSavedData.FxVolume / 100;
	}

	void gamePaused()
	{
		if (shootAS.isPlaying)
			shootAS.Stop();
	}
	#endregion

    /// <summary>
    /// Shows or hides the visible parts of active clones only; inactive clones are left as they
    /// are.
    /// </summary>
    protected override void weaponEnabledChanged(bool enabled)
    {
        if (enabled)
        {
            for (int i = 0; i < auxCannons.Count; i++)
            {
                if (auxCannons[i].activeSelf)
                {
                    auxCannons[i].GetComponent <Weapon>().pyhisicalParts.SetActive(true);
                }
            }
        }
        else
        {
            for (int i = 0; i < auxCannons.Count; i++)
            {
                if (auxCannons[i].activeSelf)
                {
                    auxCannons[i].GetComponent <Weapon>().pyhisicalParts.SetActive(false);
                }
            }
        }
    }
}
