/*
 * A pooled enemy shot. Enabling it resets it to its parent's position, fireBullet detaches it and
 * sets a fixed velocity, and each physics step sends it back under the parent once it has been
 * unseen for over a second or its velocity changes. Hitting the player or a wall retires it 0.1
 * seconds later, and incoming damage is ignored.
 */
using UnityEngine;
using System.Collections;

public class BasicEnemyBullet : EnemyController {

    public float speed;
    public Transform parent;
    /// <summary>
    /// Counts unseen physics time. It is only cleared in OnEnable, so unseen spells during one
    /// flight add up.
    /// </summary>
    float offScreenTimer;

    MeshRenderer meshRenderer;
    Rigidbody rigidBody;

    Vector3 originalSpeed;

    void Awake()
    {
        meshRenderer = this.GetComponent<MeshRenderer>();
        rigidBody = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Runs again each time the pool reactivates the bullet, so every shot starts at rest at the
    /// parent.
    /// </summary>
    void OnEnable()
    {
        damageOnCollision = true;

        alive = true;
        rigidBody.velocity = Vector3.zero;
        transform.position = parent.transform.position;
        offScreenTimer = 0;
    }
    void FixedUpdate()
    {
        calculateIA();
    }

    protected override void doDamage(AmmoController ammoInfo)
    {
        
    }

    protected override void doDamageExplosion(ExplosionController explosionInfo)
    {
        
    }

    protected override void collisionWithPlayer(GameObject player)
    {
        StartCoroutine(dieWithDelay(0.1f));
    }

    protected override void collisionWithWall()
    {
       StartCoroutine(dieWithDelay(0.1f));
    }

    protected override void calculateIA()
    {
        if (!meshRenderer.isVisible)
        {
            offScreenTimer += Time.fixedDeltaTime;
            if (offScreenTimer > 1)
            {
                die();
            }
        }

        // The velocity is fixed for the whole flight, so any change, such as a bounce or a push
        // from a collision, ends the shot.
        if (rigidBody.velocity != originalSpeed)
        {
            die();
        }
    }

    /// <summary>
    /// Reparents and deactivates the bullet so it can be reused.
    /// </summary>
    protected override void die()
    {
        alive = false;
        transform.SetParent(parent);
        transform.position = parent.position;
        gameObject.SetActive(false);
    }

    public void fireBullet(Vector3 direction, Quaternion rotation)
    {
        transform.SetParent(null);
        // The direction is normalized, so only speed sets the magnitude.
        rigidBody.velocity = direction.normalized * speed;
        originalSpeed = rigidBody.velocity;
        transform.rotation = rotation;
    }

    IEnumerator dieWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        die();
    }
}
