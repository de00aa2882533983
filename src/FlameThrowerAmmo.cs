/*
 * A pooled flame puff that grows every fixed step and fades out over the second half of its life.
 * It stops colliding once mostly transparent and moves at its base speed plus the player's current
 * rigidbody velocity.
 */
using UnityEngine;

public class FlameThrowerAmmo : AmmoController
{
    public float sizePerSecond;

    private Collider sphereCollider;
    private Vector3 aux;
    private Color auxColor;
    private Rigidbody playerRigidBody;

    public Rigidbody PlayerRigidBody
    {
        get
        {
            return playerRigidBody;
        }

        set
        {
            playerRigidBody = value;
        }
    }

    protected override void initComponents()
    {
        base.initComponents();
        sphereCollider = GetComponent<Collider>();
    }

    protected override void resetComponents()
    {
        base.resetComponents();
        // The starting scale is uniform, between 6 and 18.
        transform.localScale = Vector3.one * 2 * Random.Range(3f, 9f);
        float auxValue = Random.Range(-sizePerSecond / 3f, sizePerSecond / 3f);
        // Growth per second is sizePerSecond plus or minus a third, equal on x and z and zero on
        // y.
        aux = new Vector3(sizePerSecond + auxValue, 0, sizePerSecond + auxValue);
        // Red with a random green channel, giving colours from orange-red to yellow.
        auxColor = new Color(1, Random.Range(0.2f, 1f), 0, 1);
        if (sRenderer != null)
        {
            sRenderer.color = auxColor;
        }
        if (sphereCollider != null)
        {
            sphereCollider.enabled = true;
        }
    }

    protected override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        if (alive)
        {
            transform.localScale += aux * Time.deltaTime;
            if (maxTimeAlive / 2f <= timeAlive)
            {
                auxColor = sRenderer.color;
                // At 60% of maxTimeAlive the alpha is 0.4; past that point the collider turns off
                // and growth doubles.
                auxColor.a = 1 - timeAlive / maxTimeAlive;
                sRenderer.color = auxColor;
                if (auxColor.a < 0.4f)
                {
                    sphereCollider.enabled = false;
                    transform.localScale += aux * Time.deltaTime;
                }
            }
            recalculateSpeed();
        }
    }

    protected override void checkAutoDestroy()
    {    
            timeAlive += Time.deltaTime;
            if (timeAlive >= maxTimeAlive)
            {           
                ammoPool.putGameObjectIntoPool(GetComponent<Poolable>());
            }
    }

    private void recalculateSpeed()
    {
        // PlayerRigidBody must be assigned before the puff is alive.
        RigiBody.velocity = OriginalSpeed + PlayerRigidBody.velocity;
    }
}
