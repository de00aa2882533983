/*
 * An enemy that opens its shell while the target is outside closeRange and closes it once the
 * target comes within, so it can be hurt only from a distance. calculateIA compares squared
 * distance and starts openShell or closeShell only while no animation runs; these move blend shape
 * 0 at openSpeed per second between 0 and 100 and flip shellIsOpen partway. A closed shell ignores
 * ammo and explosion damage. On death a visible enemy fires the animator's die trigger, while an
 * offscreen one is pooled at once through dieAnimationEnded.
 */
using System.Collections;
using UnityEngine;

public class ShellTrackerController : EnemyTrakerController {

    public GameObject physicalParts;
    public float closeRange;
    private float closeRangeSqr;
    public float openSpeed;

    private Animator animator;
    private bool shellIsOpen;
    private bool shellIsInAnimation;
    private SoundFXController fxController;

    /// <summary>
    /// The animator and sound controller are fetched once, from Awake, before the base setup.
    /// </summary>
    protected override void initStats()
    {
        animator = GetComponent<Animator>();
        fxController = GetComponent<SoundFXController>();
        base.initStats();
    }

    protected override void resetStats()
    {
        alive = true;
        damageOnCollision = true;
        shellIsOpen = false;
        shellIsInAnimation = false;
        // Recomputed on each reset, from the current closeRange.
        closeRangeSqr = closeRange * closeRange;
        physicalParts.SetActive(true);
        skinedMeshRenderer.SetBlendShapeWeight(0, 0);
    }

    protected override void doDamage(AmmoController ammoInfo)
    {
        if (shellIsOpen)
        {
            base.doDamage(ammoInfo);
            if (ammoInfo.getTotalDamage() > 0 && life > 0)
            {
                fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
            }
        }
        else
        {
            // The closed-shell impact uses a narrow, lower pitch range than the normal hit sound.
            fxController.playClip("shellTracker_impactClosed", Random.Range(0.8f, 0.84f));
        }
    }

    protected override void doDamageExplosion(ExplosionController explosion)
    {
        if (shellIsOpen)
        {
            base.doDamageExplosion(explosion);
            if (explosion.damage > 0 && life > 0)
            {
                fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
            }
        }
    }


    protected override void calculateIA()
    {
        base.calculateIA();

        if (IAGlobalController.targetTransform != null)
        {
            if (!shellIsInAnimation)
            {
                // Target within closeRange: close an open shell; otherwise, in the else branch,
                // open a closed one.
                if (Vector3.SqrMagnitude(IAGlobalController.targetTransform.position - transform.position) <= closeRangeSqr)
                {
                    if (shellIsOpen)
                    {
                        StartCoroutine(closeShell());
                    }
                }
                else
                {
                    if (!shellIsOpen)
                    {
                        StartCoroutine(openShell());
                    }
                }
            }
                
            
        }
        else
        {
            // With no target the shell opens.
            if (!shellIsOpen && !shellIsInAnimation)
            {
                StartCoroutine(openShell());
            }
        }
            
    }

    protected override void die()
    {
        if (!alive) return;
        base.die();
        fxController.playClip("shellTracker_death");
        // Visibility is checked on the first renderer found on this object or its children.
        if (GetComponentInChildren<Renderer>().isVisible)
        {
            animator.SetTrigger("die");
        }
        else
        {
            dieAnimationEnded();
        }
    }

    private IEnumerator openShell()
    {
        shellIsInAnimation = true;
        while (skinedMeshRenderer.GetBlendShapeWeight(0) < 100)
        {
            // Rises by openSpeed per second; with openSpeed 200, opening from 0 takes 0.5 s, and
            // shellIsOpen turns true above 30, so damage is taken early in the motion.
            skinedMeshRenderer.SetBlendShapeWeight(0, skinedMeshRenderer.GetBlendShapeWeight(0) + openSpeed * Time.deltaTime);
            if (skinedMeshRenderer.GetBlendShapeWeight(0) > 30)
            {
                shellIsOpen = true;
            }
            yield return null;
        }
        shellIsInAnimation = false;
    }

    private IEnumerator closeShell()
    {
        shellIsInAnimation = true;
        while (skinedMeshRenderer.GetBlendShapeWeight(0) > 0)
        {
            skinedMeshRenderer.SetBlendShapeWeight(0, skinedMeshRenderer.GetBlendShapeWeight(0) - openSpeed * Time.deltaTime);
            if (skinedMeshRenderer.GetBlendShapeWeight(0) < 15)
            {
                // shellIsOpen stays true until the weight falls below 15, so a closing shell stays
                // vulnerable for most of the motion.
                shellIsOpen = false;
            }
            yield return null;
        }
        shellIsInAnimation = false;
    }

    public void dieAnimationEnded()
    {
        // die calls this directly when the enemy is offscreen.
        PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
    }

}
