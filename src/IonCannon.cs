/*
 * Fires a fan of ion shots from one to five cannons. The main instance builds inactive clones of
 * its own GameObject in setLevelParameters, destroying any earlier set. configureUpgrade then
 * activates those clones and places them on an arc in front of the player. shoot fires the main
 * cannon through the base class, then calls shoot on each active clone. Every cannon posts a
 * notification on each sound call, but only the main one plays the clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class IonCannon : BasicShootWeapon
{
	/// <summary>
	/// Cannons at the current level, main one included, from 1 at level 1 to 5 at level 5.
	/// </summary>
	int numberOfCannons;
	
	int[] damagePerLevel;
	float[] fireRatePerLevel;
	int[] maxNumberOfCanons;

	List<GameObject> auxCannons;
	GameObject aux;

	#region functions
	protected override void initComponentsAwake()
	{
		base.initComponentsAwake ();

		damagePerLevel = new int[]{1, 1, 2, 2, 3};
		fireRatePerLevel = new float[]{0.12f, 0.105f, 0.105f, 0.09f, 0.09f};
		maxNumberOfCanons = new int[]{1, 2, 3, 4, 5};
	}

	protected override void setLevelParameters(int level)
	{
		if (level > 0 && level <= levelMax)
		{
			weaponDamage = damagePerLevel[level - 1];
			fireSpeed = fireRatePerLevel [level - 1];
			numberOfCannons = maxNumberOfCanons[level - 1];

			if (IsMainWeapon)
			{
				// Clones from an earlier level are destroyed before rebuilding, so repeated level
				// changes do not leave extra cannons behind.
				if (auxCannons != null)
				{
					for (int i = 0; i < auxCannons.Count; i++)
					{
						Destroy(auxCannons[i]);
					}
				}
				auxCannons = new List<GameObject>();
				// Each clone shares the main anchorPoint so every cannon aims with the same yaw.
				// IsMainWeapon false keeps the clone from building or firing clones of its own.
				for (int i = 0; i < numberOfCannons - 1; i++)
				{
					aux = Instantiate(this.gameObject, transform.position, transform.rotation) as GameObject;
                    aux.transform.parent = this.transform.parent;
                    aux.GetComponent<Weapon>().IsMainWeapon = false;
                    aux.GetComponent<Weapon>().anchorPoint = anchorPoint;
                    aux.SetActive(false);
                    auxCannons.Add(aux);
				}
			}
		}
	}
	
	protected override void configureUpgrade(int level)
	{
		// Hides every clone of the current level before the switch turns on the ones the level
		// uses; at level 1 there are none and the loop is skipped.
		for(int i = 0; i < numberOfCannons - 1; i++)
		{
			auxCannons[i].SetActive(false);
		}

		Vector3 newPosition = new Vector3();

		// Cannons sit at (sin a, 0, cos a) times distanceFromPlayer with angleDesviationFromOrigin
		// = a and a local yaw of 270 + a, so position, model and shot share one angle.
		// Neighbouring cannons are always 15 degrees apart.
		switch (level)
		{
			case 1:
				newPosition.Set(Mathf.Sin(0), 0, Mathf.Cos(0));
				this.transform.localPosition = (newPosition) * distanceFromPlayer;
				this.angleDesviationFromOrigin=0;
				break;
			case 2:

				auxCannons[0].SetActive(true);

				// Two cannons at +7.5 and -7.5 degrees; +7.5 gives a yaw of 277.5.
				newPosition.Set(Mathf.Sin(7.5f* Mathf.Deg2Rad), 0, Mathf.Cos(7.5f* Mathf.Deg2Rad));
                this.transform.localPosition = (newPosition) * distanceFromPlayer;
                this.transform.localRotation = Quaternion.Euler(0,277.5f,270);
				this.angleDesviationFromOrigin=7.5f;
				
				newPosition.Set(Mathf.Sin(-7.5f* Mathf.Deg2Rad), 0, Mathf.Cos(-7.5f* Mathf.Deg2Rad));
	            auxCannons[0].transform.localPosition = (newPosition) * distanceFromPlayer;
	            auxCannons[0].transform.localRotation = Quaternion.Euler(0,262.5f,270);
				auxCannons[0].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin=-7.5f;
				break;
			case 3:

				auxCannons[0].SetActive(true);
				auxCannons[1].SetActive(true);

				// Three cannons at 0 and plus or minus 15 degrees.
				newPosition.Set(Mathf.Sin(0), 0, Mathf.Cos(0));
                this.transform.localPosition = (newPosition) * distanceFromPlayer;
                this.transform.localRotation = Quaternion.Euler(0, 270, 270);
				this.angleDesviationFromOrigin=0;

				newPosition.Set(Mathf.Sin(15* Mathf.Deg2Rad), 0, Mathf.Cos(15* Mathf.Deg2Rad));
                auxCannons[0].transform.localPosition = (newPosition) * distanceFromPlayer;
                auxCannons[0].transform.localRotation = Quaternion.Euler(0,285,270);
				auxCannons[0].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin=15;

				newPosition.Set(Mathf.Sin(-15* Mathf.Deg2Rad), 0, Mathf.Cos(-15* Mathf.Deg2Rad));
                auxCannons[1].transform.localPosition = (newPosition) * distanceFromPlayer;
                auxCannons[1].transform.localRotation = Quaternion.Euler(0,255,270);
				auxCannons[1].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin=-15;
				break;
			case 4:

				auxCannons[0].SetActive(true);
				auxCannons[1].SetActive(true);
				auxCannons[2].SetActive(true);
				
				// Four cannons at plus or minus 7.5 and plus or minus 22.5 degrees.
				newPosition.Set(Mathf.Sin (7.5f * Mathf.Deg2Rad), 0, Mathf.Cos (7.5f*Mathf.Deg2Rad));
				this.transform.localPosition = (newPosition * distanceFromPlayer); 
                this.transform.localRotation = Quaternion.Euler(0,277.5f,270);
				this.angleDesviationFromOrigin=7.5f;
				
				newPosition.Set(Mathf.Sin (-7.5f * Mathf.Deg2Rad), 0, Mathf.Cos (-7.5f* Mathf.Deg2Rad));
		        auxCannons[0].transform.localPosition = (newPosition * distanceFromPlayer);
		        auxCannons[0].transform.localRotation = Quaternion.Euler(0,262.5f,270);
				auxCannons[0].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin=-7.5f;
				
				newPosition.Set(Mathf.Sin (22.5f * Mathf.Deg2Rad), 0, Mathf.Cos (22.5f* Mathf.Deg2Rad));
		        auxCannons[1].transform.localPosition = (newPosition * distanceFromPlayer);
		        auxCannons[1].transform.localRotation = Quaternion.Euler(0,292.5f,270);
				auxCannons[1].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin=22.5f;
				
				newPosition.Set(Mathf.Sin (-22.5f * Mathf.Deg2Rad), 0, Mathf.Cos (-22.5f* Mathf.Deg2Rad));
		        auxCannons[2].transform.localPosition = (newPosition * distanceFromPlayer);
		        auxCannons[2].transform.localRotation = Quaternion.Euler(0,247.5f,270);
				auxCannons[2].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin=-22.5f;
				break;
			case 5:
				
				auxCannons[0].SetActive(true);
				auxCannons[1].SetActive(true);
				auxCannons[2].SetActive(true);
				auxCannons[3].SetActive(true);
				
				// Five cannons at 0, plus or minus 15 and plus or minus 30 degrees, a 60-degree
				// fan.
				newPosition.Set(Mathf.Sin (0), 0, Mathf.Cos (0)); 
				this.transform.localPosition = (newPosition * distanceFromPlayer);
                this.transform.localRotation = Quaternion.Euler(0, 270, 270);
				this.angleDesviationFromOrigin=0;
				
				newPosition.Set(Mathf.Sin (15* Mathf.Deg2Rad), 0, Mathf.Cos (15* Mathf.Deg2Rad)); 
		        auxCannons[0].transform.localPosition = (newPosition * distanceFromPlayer); 
		        auxCannons[0].transform.localRotation = Quaternion.Euler(0,285,270);
				auxCannons[0].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin=15;
				
				newPosition.Set(Mathf.Sin (-15* Mathf.Deg2Rad), 0, Mathf.Cos (-15* Mathf.Deg2Rad)); 
		        auxCannons[1].transform.localPosition = (newPosition * distanceFromPlayer);
		        auxCannons[1].transform.localRotation = Quaternion.Euler(0,255,270); 
				auxCannons[1].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin=-15; 
				
				newPosition.Set(Mathf.Sin (30 * Mathf.Deg2Rad), 0, Mathf.Cos (30* Mathf.Deg2Rad));
		        auxCannons[2].transform.localPosition = (newPosition * distanceFromPlayer);
		        auxCannons[2].transform.localRotation = Quaternion.Euler(0,300,270);
				auxCannons[2].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin=30;
				
				newPosition.Set(Mathf.Sin (-30 * Mathf.Deg2Rad), 0, Mathf.Cos (-30* Mathf.Deg2Rad));
		        auxCannons[3].transform.localPosition = (newPosition * distanceFromPlayer); 
		        auxCannons[3].transform.localRotation = Quaternion.Euler(0,240,270); 
				auxCannons[3].GetComponent <BasicShootWeapon>().angleDesviationFromOrigin=-30;
				break;
		}
	}

	// aiming functions
	public override void shoot()
	{
		base.shoot();
		
		if (IsMainWeapon && numberOfCannons > 1)
		{
			// Only active clones fire, so configureUpgrade must have run for this level; the main
			// cannon's base.shoot has already run above.
			for(int i = 0; i < numberOfCannons - 1; i++)
			{
				if(auxCannons[i].activeSelf)
				{
					auxCannons[i].GetComponent<Weapon>().shoot();
				}
			}
		}
	}

	protected override void playShootSound ()
	{
		// Posted on every call, from clones as well as from the main cannon; the clip itself plays
		// only on the main one, with a random second argument between 0.8 and 1.2.
		NotificationCenter.DefaultCenter.PostNotification(this, "IonCannonAmmoShooted");
		if (IsMainWeapon)
		{
			fxController.playClip ("ionCannon_shoot", Random.Range (0.8f, 1.2f));
		}
	}
	#endregion

    /// <summary>
    /// Shows or hides only the visible parts of clones that are active.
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
