using UnityEngine;

/* Abstract class that contains all the basic information that an ammunition weapon should have:
* ammo creation, shooting control, shooting speed, shooting direction, ammount of ammunition.
* The child should have information about a single ammo, and its behaviour when hit.
* The user should be able to modify the damage, speed and fire speed; player is the only one capable to modify it (upgrade).
* Note that in this case direction depends on the rotation of the anchor point
*/
public abstract class BasicShootWeapon : Weapon
{
    #region members

    #region public
    [HideInInspector]
    public float angleDesviationFromOrigin = 0;

    public float ammoDesviation;
    public bool lookWhileShooting;
    public float lookDistance;
    #endregion
    #region protected
    protected GameObject ammoAux;

    protected SoundFXController fxController;
    #endregion

    #endregion
    #region methods

    #region unity

    /// <summary>
    /// The weapon is rotated and its cooldown reduced once per physics step, not once per rendered
    /// frame.
    /// </summary>
    void FixedUpdate()
    {
        updateWeapon();
    }

    #endregion

    //Updates the weapon every frame
    protected virtual void updateWeapon()
    {
        rotateWeapon();

        reduceShootCooldown();
    }

    //Init the different components
    protected override void initComponentsAwake()
    {
        fxController = GetComponent<SoundFXController>();
    }

    //Method used to shoot
    public override void shoot()
    {
        //If time to can shoot is <= 0, and the weapon is enabled
        if (WeaponEnabled && timeToCanShoot <= 0)
        {
            // The cooldown restarts before the shot is built, so only one shot passes per
            // cooldown.
            timeToCanShoot = fireSpeed;

            //Se coge el ángulo de desviacion aleatorio y se le añade el de la dirección del lookController
            float ammoDesviationAux = Random.Range(-ammoDesviation, ammoDesviation);

            //Creacion del ammo
            ammoAux = ammoPool.getObjectFromPool(weaponAmmo);
            ammoAux.GetComponent<AmmoController>().ammoPool = ammoPool;
            ammoAux.transform.parent = aliveAmmoContainer.transform;
            ammoAux.transform.position = transform.position;

            // The shot stays on the horizontal plane. A yaw of 0° fires along +z and 90° along +x.
            // Example: yaw 90, no spread, speed 10 gives (10, 0, 0).
            fireDirectionAux.y = 0;
            fireDirectionAux.x = projectileSpeed * Mathf.Sin((anchorPoint.transform.rotation.eulerAngles.y + ammoDesviationAux + angleDesviationFromOrigin) * Mathf.Deg2Rad);  //Esto lo paso a radianes
            fireDirectionAux.z = projectileSpeed * Mathf.Cos((anchorPoint.transform.rotation.eulerAngles.y + ammoDesviationAux + angleDesviationFromOrigin) * Mathf.Deg2Rad);

            //SE INICIALIZAN LOS DATOS DEL AMMO CON LOS ACTUALES
            modifyAmmo(ammoAux.GetComponent<AmmoController>());

            playShootSound();
        }
    }

    //Hacer los sonidos de disparo
    protected virtual void playShootSound() {}

    //Youll have to modify this method depending of what ammo you need
    protected virtual AmmoController modifyAmmo(AmmoController ammoInfo)
    {
        // Relies on fireDirectionAux having been set in shoot() just before this call, so
        // overrides must keep that order.
        ammoInfo.setSpeed(fireDirectionAux);
        ammoInfo.WeaponDamage = weaponDamage;

        return ammoInfo;
    }

    #endregion
}
