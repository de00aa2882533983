/*
 * Grenade shot that detonates once its rigidbody slows below 5 units per second. It then returns
 * to its ammo pool, fires a pooled explosion at its position, plays a sound and throws splitAmount
 * child grenades from the same pool. Children deal no direct damage and half the explosion damage,
 * and they never split further. They also keep their collider off for 0.4 seconds, counted down in
 * checkAutoDestroy.
 */
using UnityEngine;

public class GrenadeLauncherAmmo : AmmoController
{
    private int explosionDamage;
    private float explosionRadius;
    private int splitAmount;
    /// <summary>
    /// Explosion lifetime passed to the explosion controller.
    /// </summary>
    private float explosionDuration = 0.25f;
    private PoolableEnum weaponAmmo;
    private GameObject aliveAmmoContainer;

    private GameObject ammoAux;
    private Vector3 auxVec;
    private float timeToEnableCol;

    // Optimizacion
    private SoundFXController fxController;

    public float ExplosionRadius
    {
        get
        {
            return explosionRadius;
        }

        set
        {
            explosionRadius = value;
        }
    }

    public int SplitAmount
    {
        get
        {
            return splitAmount;
        }

        set
        {
            splitAmount = value;
        }
    }

    public PoolableEnum WeaponAmmo
    {
        get
        {
            return weaponAmmo;
        }

        set
        {
            weaponAmmo = value;
        }
    }

    public GameObject AliveAmmoContainer
    {
        get
        {
            return aliveAmmoContainer;
        }

        set
        {
            aliveAmmoContainer = value;
        }
    }

    public int ExplosionDamage
    {
        get
        {
            return explosionDamage;
        }

        set
        {
            explosionDamage = value;
        }
    }

    protected override void initComponents()
    {
        base.initComponents();
        auxVec = new Vector3();
        // Optimizacion
        fxController = GetComponent<SoundFXController>();
    }

    protected override void checkAutoDestroy()
    {        
        // Checked on every call, so a grenade launched slower than 5 detonates at once.
        if (RigiBody.velocity.magnitude < 5f)
        {
            kill();
        }
        if (!ammoCollider.enabled)
        {
            // Counts down while the collider is off, then turns the collider back on and clears
            // the timer.
            if (timeToEnableCol > 0 )
            {
                timeToEnableCol -= Time.deltaTime;
            } else
            {
                timeToEnableCol = 0;
                ammoCollider.enabled = true;
            }
        }
    }

    public override void kill()
    {
        alive = false;
        ammoPool.putGameObjectIntoPool(GetComponent<Poolable>());
        PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>().createExplosion(transform.position, explosionDamage, explosionRadius, explosionDuration, Color.magenta, ExplosionController.ExplosionDamageType.Enemies);
        fxController.playClip("grenadeLauncher_explode", Random.Range(0.8f, 1f));
        for (int i = 0; i < splitAmount; i++)
        {
            ammoAux = ammoPool.getObjectFromPool(WeaponAmmo);
            // Children get this pool, so they return to it when they die.
            ammoAux.GetComponent<AmmoController>().ammoPool = ammoPool;
            ammoAux.transform.parent = aliveAmmoContainer.transform;
            ammoAux.transform.position = transform.position;

            auxVec.y = 0;
            // Each horizontal component is 5.5 to 10 in size with a random sign, so a child starts
            // at about 7.8 units per second or faster, above the 5 that would detonate it.
            if (Random.value < 0.5f)
            {
                auxVec.x = Random.Range(-10f, -5.5f);
            } else
            {
                auxVec.x = Random.Range(5.5f, 10f);
            }
            if (Random.value < 0.5f)
            {
                auxVec.z = Random.Range(-10f, -5.5f);
            }
            else
            {
                auxVec.z = Random.Range(5.5f, 10f);
            }
            ammoAux.GetComponent<Rigidbody>().velocity = auxVec;

            // The spin reuses the same horizontal vector.
            auxVec.Set(auxVec.x, 0, auxVec.z);
            ammoAux.GetComponent<Rigidbody>().angularVelocity = auxVec;

            GrenadeLauncherAmmo ammoAuxController = ammoAux.GetComponent<GrenadeLauncherAmmo>();
            ammoAuxController.WeaponDamage = 0;
            // Integer division: 25 becomes 12.
            ammoAuxController.ExplosionDamage = explosionDamage / 2;
            ammoAuxController.ExplosionRadius = explosionRadius;
            ammoAuxController.SplitAmount = 0;
            ammoAuxController.WeaponAmmo = weaponAmmo;
            ammoAuxController.AliveAmmoContainer = aliveAmmoContainer;
            ammoAuxController.timeToEnableCol = 0.4f;
            ammoAuxController.ammoCollider.enabled = false;

        }
    }
}
