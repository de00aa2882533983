/*
 * A pooled sphere shot whose collider and visible sphere grow from nothing over expansionTime. On
 * kill it may bounce back at a random angle, then it shrinks over deathTime before returning to
 * its pool. The read-only properties expose the base class's timer and state.
 */
using UnityEngine;
using System.Collections;

public class IonBlasterAmmo : AmmoController
{
    public float expansionTime; // debe ser magintud veces la velocidad (t = dist/vel)
    public Transform bulletSphereTransform;
    private float radius;
    private Vector3 aux;

    [HideInInspector]
    public float size = 1f;
    public float TimeAlive
    {
        get
        {
            return timeAlive;
        }
        set
        {
            timeAlive = value;
        }
    }
    public float Radius
    {
        get
        {
            return radius;
        }
    }

    public bool Alive
    {
        get
        {
            return alive;
        }
    }

    public bool OnDieAnimation
    {
        get
        {
            return onDieAnimation;
        }
    }

    protected override void resetComponents()
    {
        base.resetComponents();
        aux = Vector3.zero;
        ((SphereCollider)ammoCollider).radius = radius = 0;
        bulletSphereTransform.localScale = Vector3.zero;
        ammoCollider.enabled = true;
    }

    protected override void OnFixedUpdate()
    {
        base.OnFixedUpdate();
        if (alive)
        {
            if (timeAlive < expansionTime)
            {
                // The radius grows by size / (2 * expansionTime) per second up to size/2; for
                // example, size 1 over 0.5 seconds grows 1 per second and ends at 0.5.
                radius = ((SphereCollider)ammoCollider).radius += Time.deltaTime * (size / (2 * expansionTime));
                // The visible sphere is 2.1 times the radius, slightly wider than the collider's
                // diameter.
                bulletSphereTransform.localScale = Vector3.one * (radius * 2.1f);
            }
        }
    }



    public override void kill()
    {
        alive = false;
        if (bounceOnKill)
        {

            aux = OriginalSpeed;
            // Turns the original velocity by up to 80 degrees either way, and the negation sends
            // the shot back.
            aux = Quaternion.Euler(0, Random.Range(-80, 80f), 0) * aux;
            setSpeed(-aux);
        }
        // Unity refuses to start coroutines on an inactive object.
        if (gameObject.activeSelf)
        {
            StartCoroutine(dieShrink());
        }
    }

    private IEnumerator dieShrink()
    {
        // Off-screen shots skip the shrink and go straight back to the pool.
        if (gameObject.GetComponentInChildren<MeshRenderer>().isVisible)
        {
            onDieAnimation = true;
            // timeAlive is reused as the shrink timer, and the collider is off so the shot hits
            // nothing more.
            timeAlive = 0;
            ammoCollider.enabled = false;
            while (timeAlive < deathTime)
            {
                timeAlive += Time.deltaTime;
                radius = ((SphereCollider)ammoCollider).radius -= Time.deltaTime * (size / (2 * deathTime));
                bulletSphereTransform.localScale = Vector3.one * (radius * 2.1f);
                if (radius < 0)
                {
                    break;
                }
                yield return null;
            }
            onDieAnimation = false;
        }
        ammoPool.putGameObjectIntoPool(GetComponent<Poolable>());
    }
}
