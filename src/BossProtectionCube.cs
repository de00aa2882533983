/*
 * Each cube is one hittable piece of the boss shell. Player ammo and explosions that touch it
 * flash its blend shape and pass their damage to the shared BossProtection. BossProtection decides
 * when to call die, which turns off the collider, plays the particles and hides the mesh.
 */
using UnityEngine;
using System.Collections;

public class BossProtectionCube : MonoBehaviour {
    
    public BossProtection bossProtection;
    public float damageTime = 0.2f;
    private SkinnedMeshRenderer meshRenderer;
    
    public ParticleSystem dieParticle;

    public void die()
    {
        // The coroutine turns the collider off on its first step, so a dying cube stops taking
        // hits at once. The mesh hides 0.2 seconds later, after the particles have started.
        StartCoroutine(dieCorutine());
        bossProtection = transform.parent.GetComponent<BossProtection>();
    }

	void OnEnable () 
    {
        // The renderer is fetched again on each enable, and both coroutines read it.
        meshRenderer = GetComponent<SkinnedMeshRenderer>();
	}

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("PlayerAmmo"))
        {
            AmmoController ammoInfo = collision.gameObject.GetComponent<AmmoController>();
            if (ammoInfo.getTotalDamage() > 0)
            {
                StartCoroutine(damageCorutine(damageTime));
                bossProtection.doDamage(ammoInfo.getTotalDamage(), this);
            }
            // The ammo is killed on any contact, even when it carries no damage.
            ammoInfo.kill();
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.CompareTag("PlayerAmmo"))
        {
            AmmoController ammoInfo = collider.gameObject.GetComponent<AmmoController>();
            if (ammoInfo.getTotalDamage() > 0)
            {
                StartCoroutine(damageCorutine(damageTime));
                bossProtection.doDamage(ammoInfo.getTotalDamage(), this);
            }
            ammoInfo.kill();
        }
        else if (collider.gameObject.CompareTag("Explosion"))
        {
            ExplosionController explosion = collider.gameObject.GetComponent<ExplosionController>();
            if (explosion.damage > 0)
            {
                StartCoroutine(damageCorutine(damageTime));
                bossProtection.doDamage(explosion.damage, this);
            }
        }
    }

    /// <summary>
    /// Fades blend shape 0 in a straight line from 100 to 0 over time seconds. With time 0.2 and
    /// 0.05-second frames, the weight steps 75, 50, 25 and then 0, when timer is no longer
    /// positive.
    /// </summary>
    private IEnumerator damageCorutine(float time)
    {
        meshRenderer.SetBlendShapeWeight(0, 100f);
        float timer = time;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            meshRenderer.SetBlendShapeWeight(0, 100f * timer / time);
            yield return null;
        }
        meshRenderer.SetBlendShapeWeight(0, 0f);
    }

    private IEnumerator dieCorutine()
    {
        GetComponent<Collider>().enabled = false;
        dieParticle.Play();
        yield return new WaitForSeconds(0.2f);
        meshRenderer.enabled = false;
    }
}
