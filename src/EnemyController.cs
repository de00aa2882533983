/*
 * Base behaviour for enemies. It sends physics contacts, sorted by tag (player ammo, player, wall,
 * explosion, anything else), to hooks that subclasses can override. It limits repeated hits with
 * invencibilityTimer and plays a blend-shape damage flash. Awake calls initStats and onSpawn calls
 * resetStats, so subclasses set up and reset their stats there and decide how damage changes life.
 * die is guarded by alive: it scatters the items under the Loot child around the enemy, detaches
 * them, adds score and posts an EnemyDestroyed notification.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class EnemyController : MonoBehaviour
{

    public int initLife;
    [HideInInspector]
    public int life;
    /**
     * Daño que inflinge el enemigo al colisionar con el player
     */
    protected bool damageOnCollision;
    protected bool alive;

    public Spawner.SpawnerType type;

    protected SkinnedMeshRenderer skinedMeshRenderer;
    public int blendShapeDamageIndex;

    protected bool isInDamageAnimation;
    protected Vector2 lootDropLocalPosition;

    protected float invencibilityTimer;
    public float invencibilityTime = 0.2f;

    protected int lifeIncrement;
    private float auxTimer; 


    [HideInInspector]
    public bool ignoreDeath;

    private Vector3 auxVec;

    public bool DamageOnCollision
    {
        get { return this.damageOnCollision; }
        set { damageOnCollision = value; }
    }

    public bool Alive
    {
        get { return this.alive; }
        set
        {
            // Setting false never writes the field directly. It calls die, which clears alive only
            // if it was true.
            if (!value)
            {
                die();
            }
            else
            {
                alive = value;
            }
        }
    }

    /**
     * Posicion relativa con respecto a la central del objeto donde se dropeará el loot
     */
    public Vector2 LootDropDeviation
    {
        get { return this.lootDropLocalPosition; }
    }

    void Awake()
    {

        skinedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        auxVec = new Vector3(1f, 0f, 1f);


        if (skinedMeshRenderer == null)
        {
            Debug.LogError("Enemigo sin skinedMeshRenderer");
        }

        // A missing Loot child is only logged here, yet die uses this child to place the drops.
        if (transform.FindChild("Loot") == null)
        {
            Debug.LogError("Enemigo sin objeto loot" + this.ToString());
        }

        initStats();
    }

    public virtual void setLifeIncrement(int lifeIncrement)
    {
        this.lifeIncrement = lifeIncrement;

        // Life becomes base plus increment: initLife 10 with increment 5 gives 15. resetStats
        // applies the stored increment again on each spawn.
        life = initLife + lifeIncrement;
    }

    protected virtual void initStats()
    {

    }


    protected virtual void resetStats()
    {

        life = initLife + lifeIncrement;
        isInDamageAnimation = false;
        // Clears any damage-flash weight left on the blend shape from earlier.
        skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 0);
        ignoreDeath = false;
    }

    public virtual void onSpawn()
    {
        resetStats();
    }

    protected virtual void doDamage(AmmoController ammoInfo)
    {
        if (alive && ammoInfo.getTotalDamage() > 0)
        {

            // The base version only runs the flash; any change to life is left to overrides. If
            // the throttle window from the last hit is still open, the running flash is stopped so
            // the new one starts again from full weight. The string form of StartCoroutine lets
            // StopCoroutine find it by name. Unity does not start coroutines on an inactive
            // object, hence the activeSelf check.
            if (invencibilityTimer > Time.time)
            {
                StopCoroutine("damageAnimationCoroutine");
            }

            if (gameObject.activeSelf)
            {
                StartCoroutine("damageAnimationCoroutine", invencibilityTime);
            }
        }
    }

    protected virtual void doDamageExplosion(ExplosionController explosionInfo)
    {
        if (alive)
        {

            if (invencibilityTimer > Time.time)
            {
                StopCoroutine("damageAnimationCoroutine");
            }

            if (gameObject.activeSelf)
            {
                StartCoroutine("damageAnimationCoroutine", invencibilityTime);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag.Equals("PlayerAmmo"))
        {
            collisionWithAmmo(collision.gameObject.GetComponent<AmmoController>());
        }
        else if (collision.gameObject.tag.Equals("Player"))
        {
            collisionWithPlayer(collision.gameObject);
        }
        else if (collision.gameObject.tag.Equals("Wall"))
        {
            collisionWithWall();
        }
        else
        {
            collisionWithOther(collision.gameObject);
        }
    }

    void OnCollisionStay(Collision collision)
    {
        //Este if es para evitar que un ataque que tiene que ser muy rapido mate tan reapido al enemigo. 
        //Ralentiza el tiempo en que el ataque hace efecto
        if (invencibilityTimer < Time.time && collision.gameObject.tag.Equals("PlayerAmmo"))
        {
            // Ammo that keeps touching the enemy deals damage at most once per invencibilityTime.
            // With 0.2, ammo resting on the enemy from t=1.0 hits at 1.0 and again only after 1.2.
            // OnCollisionEnter neither checks nor sets this timer.
            invencibilityTimer = Time.time + invencibilityTime;
            collisionWithAmmo(collision.gameObject.GetComponent<AmmoController>());
        }
    }

    protected virtual void collisionWithPlayer(GameObject player){

    }

    protected virtual void collisionWithWall(){

    }

    protected virtual void collisionWithOther(GameObject other){

    }

    void OnTriggerEnter(Collider other)
    {
        switch (other.gameObject.tag)
        {
            case "PlayerAmmo":
                // Damage-over-time ammo is skipped when it enters. It is handled only in
                // OnTriggerStay, which also requires it to be persistent.
                if (!other.gameObject.GetComponent<AmmoController>().doDamageOverTime)
                {
                    collisionWithAmmo(other.gameObject.GetComponent<AmmoController>());
                }
                break;
            case "Player":
                collisionWithPlayer(other.gameObject);
                break;
            case "Explosion":
                // Only explosions marked All or Enemies hurt enemies. They share the stay-contact
                // timer, so an explosion that overlaps for several frames damages once per
                // invencibilityTime.
                if (other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.All
                    || other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.Enemies)
                {
                    if (invencibilityTimer < Time.time)
                    {
                        invencibilityTimer = Time.time + invencibilityTime;

                        doDamageExplosion(other.GetComponentInParent<ExplosionController>());
                    }
                }
                break;
            default:
                collisionWithOther(other.gameObject);
                break;
        }
    }

    void OnTriggerStay(Collider other)
    {
        switch (other.gameObject.tag)
        {
            case "Explosion":
                if (other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.All
                    || other.GetComponentInParent<ExplosionController>().explosionDamageType == ExplosionController.ExplosionDamageType.Enemies)
                {
                    if (invencibilityTimer < Time.time)
                    {
                        invencibilityTimer = Time.time + invencibilityTime;

                        doDamageExplosion(other.GetComponentInParent<ExplosionController>());

                    }
                }
                break;
            case "PlayerAmmo":
                if (other.gameObject.GetComponent<AmmoController>().isPersistent && other.gameObject.GetComponent<AmmoController>().doDamageOverTime)
                {
                    if (invencibilityTimer < Time.time)
                    {
                        invencibilityTimer = Time.time + invencibilityTime;

                        collisionWithAmmo(other.gameObject.GetComponent<AmmoController>());
                    }
                }
                break;
        }
    }

    protected virtual void collisionWithAmmo(AmmoController ammoInfo)
    {
        doDamage(ammoInfo);
        // Ammo that is not persistent is used up after one hit. Persistent ammo survives, so
        // OnTriggerStay can keep applying it.
        if (!ammoInfo.isPersistent)
        {
            ammoInfo.kill();
        }
    }


    public virtual Vector2 calculateDropDeviation()
    {
        return Vector2.zero;
    }

    protected virtual void die()
    {
        if (alive)
        {

            alive = false;

            Transform loot = transform.FindChild("Loot");


            
			
			int droppedItems = loot.childCount;
			
			// Counts down from the last child because SetParent(null) removes each item from Loot,
			// and going down keeps the lower indices in place. Each item is switched on and placed
			// at the enemy's x and z, plus calculateDropDeviation, plus a random offset of up to
			// 0.5. Its y is forced to 0 and its rotation is reset.
			for (int i = droppedItems; i > 0; i--) { 
			    loot.GetChild(i-1).gameObject.SetActive(true);
			    lootDropLocalPosition = this.calculateDropDeviation();
                auxVec.Set(transform.position.x + lootDropLocalPosition.x + UnityEngine.Random.Range(-0.5f, 0.5f), 0f,
					transform.position.z + lootDropLocalPosition.y + UnityEngine.Random.Range(-0.5f, 0.5f));
                loot.GetChild(i - 1).position = auxVec;

                loot.GetChild(i-1).transform.rotation = Quaternion.identity; 
                loot.GetChild(i - 1).SetParent(null);

			}
            // Needs a ScorableItem on the same object.
            GetComponent<ScorableItem>().addScore();

            NotificationCenter.DefaultCenter.PostNotification(this, "EnemyDestroyed");
        }
    }


    protected virtual IEnumerator damageAnimationCoroutine(float recoverTime)
    {
        isInDamageAnimation = true;
        auxTimer = 0f;
        skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 100f);
        while (auxTimer < recoverTime)
        {
            auxTimer += Time.deltaTime;
            // The weight starts at 100 and drops by 100/recoverTime per second of frame time. With
            // recoverTime 0.2 and 0.05-second frames it goes 75, 50, 25, 0. auxTimer is a shared
            // field, so a restarted flash resets it.
            skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, skinedMeshRenderer.GetBlendShapeWeight(blendShapeDamageIndex) - (100f / recoverTime) * Time.deltaTime);
            yield return null;
        }

        // A dead enemy keeps whatever weight was left instead of snapping back to 0.
        if (alive)
        {
            skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 0f);
        }

        isInDamageAnimation = false;
    }

    protected abstract void calculateIA();


    void OnDrawGizmos()
    {
        Matrix4x4 gizmoMatrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        Gizmos.matrix = gizmoMatrix;

        if (alive)
        {
            // The colour runs from green toward red by the share of maximum life lost: life 5 of
            // max 20 gives t 0.75. The solid bar's depth grows by life/10, and the white wire
            // frame shows initLife/10.
            float lostLife = this.initLife + this.lifeIncrement - this.life;
            float maxLife = this.initLife + this.lifeIncrement;
            float tLife = lostLife / maxLife;
            Gizmos.color = Color.Lerp(Color.green, Color.red, tLife);
            Gizmos.DrawCube(Vector3.up * 3f, (Vector3.one * 0.55f) + (Vector3.forward * ((float)this.life) / 10f));
        }
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(Vector3.up * 3f, (Vector3.one * 0.55f) + (Vector3.forward * ((float)this.initLife) / 10f));

        Gizmos.matrix = Matrix4x4.identity;
    }
}
