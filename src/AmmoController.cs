using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base for pooled projectiles; OnEnable resets state so reused bullets start fresh.
/// </summary>
public abstract class AmmoController : MonoBehaviour {
    public int ammoDamage;        
    public float maxTimeAlive = 3f;
    public float deathTime = 0.2f;   
    public bool isPersistent;       
    public bool doDamageOverTime;

    protected int weaponDamage;
    protected PoolableEnum ammoPoolableEnum;
    public Pool ammoPool;
    protected float timeAlive;
    protected bool alive;
    protected bool onDieAnimation;
    protected Collider ammoCollider;
    protected SpriteRenderer sRenderer;
    protected Color rendererColor;
    protected bool bounceOnKill;

    private Vector3 auxVector;

    #region Properties
    public PoolableEnum AmmoPoolableEnum {
        get { return ammoPoolableEnum; }
    }
    public int WeaponDamage {
        get { return weaponDamage; }
        set { weaponDamage = value; }
    }

    public Vector3 OriginalSpeed {
        get;
        private set;
    }

    public Rigidbody RigiBody {
        get;
        private set;
    }
    #endregion

    #region Unity Methods
	private void Awake () {
        this.initComponents();
    }

    private void OnEnable() {
        this.resetComponents();
    }

    private void FixedUpdate() {
        OnFixedUpdate();
    }
    #endregion

    #region Normal Methods
    /** Retorna el daño total que hace la munición */
    public int getTotalDamage() {
        // Dead ammo deals 0 damage, so hits during the death animation do nothing.
        if (alive) {
            return ammoDamage + weaponDamage;
        }
        return 0;
    }

    /** Asigna la velocidad que tomará */
    public virtual void setSpeed(Vector3 speed) {
        OriginalSpeed = speed;
        RigiBody.velocity = speed;
    }

    /** Asigna la velocidad que tomará [y la orientacion necesaria para la misma] */
    public virtual void setNewSpeed(Vector3 speed) {
        setSpeed(speed);
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, Mathf.Atan2(-OriginalSpeed.z, OriginalSpeed.x) * Mathf.Rad2Deg, transform.rotation.eulerAngles.z);
    }

    /** Inicia los valores necesarios al comienzo del juego */
    protected virtual void initComponents() {
        ammoPoolableEnum = GetComponent<Poolable>().poolableType;
        RigiBody = GetComponent<Rigidbody>();
        ammoCollider = GetComponent<Collider>();
        sRenderer = GetComponentInChildren<SpriteRenderer>();
        auxVector = new Vector3();
        rendererColor = new Color();
        onDieAnimation = false;
        resetComponents();
    }

    /** Retorna los valores necesarios a "comienzo del juego" pero para su reinicio justo al coger las balas de la pool */
    protected virtual void resetComponents() {
        timeAlive = 0f;
        transform.localScale = Vector3.one;
        alive = true;
        bounceOnKill = true;
        if (sRenderer != null) {
            // Keeps the current tint but restores full alpha after a fade.
            rendererColor = sRenderer.color;
            rendererColor.a = 1f;
            sRenderer.color = rendererColor;
        }
    }

    protected virtual void OnFixedUpdate() {
        if (alive) {
            checkAutoDestroy();
        }
    }

    /** Comprueba si hay q destruir el ataque porque se le acabó el tiempo*/
    protected virtual void checkAutoDestroy() {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so lifetime advances per
        // physics tick.
        timeAlive += Time.deltaTime;
        if (timeAlive >= maxTimeAlive) {
            // A timeout death skips the bounce, so expired ammo fades in place.
            bounceOnKill = false;
            kill();
        }
    }

    /** Inicia la rutina de muerte del snowball si lo mata el enemigo */
    public virtual void kill() {
        if (alive && ammoPoolableEnum == PoolableEnum.IonCannonAmmo) NotificationCenter.DefaultCenter.PostNotification(this, "IonCannonAmmoDestroyed");
        alive = false;
        if(bounceOnKill) {
            auxVector = OriginalSpeed;
            // Bounces back against the original direction, turned by up to 80 degrees either way.
            float randomAngle = Random.Range(-80f, 80f);
            auxVector = Quaternion.Euler(0f, randomAngle, 0f) * auxVector;
            RigiBody.velocity = -auxVector;
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + randomAngle, transform.rotation.eulerAngles.z);
        }

        // A coroutine cannot start on an inactive object.
        if (gameObject.activeSelf) {
            StartCoroutine(dieCoroutine(deathTime));
        }            
    }

    /** Inicia la animacion de muerte y al terminar el snowball se devuelve a la pool */
    private IEnumerator dieCoroutine(float deathTime) {
        // Ammo that is off screen goes straight back to the pool without the animation.
        if (sRenderer.isVisible) { 
            timeAlive = 0;
            // Grows x and z by 1 over deathTime; with deathTime 0.2 the rate is 5 per second, so
            // scale ends near 2.
            auxVector.Set(1f / deathTime, 0, 1f / deathTime);
            rendererColor = sRenderer.color;

            onDieAnimation = true;
            while (timeAlive < deathTime) {
                rendererColor.a = 1f - (timeAlive / deathTime);
                transform.localScale += auxVector * Time.deltaTime;
                sRenderer.color = rendererColor;
                timeAlive += Time.deltaTime;
                yield return null;
            }
            onDieAnimation = false;
        }
        // ammoPool must be assigned before any kill.
        ammoPool.putGameObjectIntoPool(GetComponent<Poolable>()); 
    }
    #endregion
}
