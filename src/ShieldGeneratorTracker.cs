/*
 * A support enemy with a shield: after touching another tracker enemy of a different type it
 * follows that enemy at a fraction of its speed, otherwise it heads for the global target. Bullets
 * that hit the shield are destroyed until the player enters it. Then the shield collider turns
 * off, blend shape 1 opens to 50 and ammo goes to base handling. Once the player is 9.5 units or
 * more away, calculateIA turns the collider back on and closes the shell. Death shrinks the shield
 * over 0.3 s while the death effect plays, then returns the enemy to the pool.
 */
using System.Collections;
using UnityEngine;

public class ShieldGeneratorTracker : EnemyTrakerController {

    public float openSpeed;

    /// <summary>
    /// Fraction of the followed enemy's speed: 0.9 with an escort speed of 5 gives 4.5.
    /// </summary>
    public float enemyTrackSpeedReduction = 0.9f;

    public GameObject physicalParts;
    public GameObject shield;
    public Collider centerCollider;
    public Collider shieldCollider;

    public GameObject deathEffect;

    private bool isPlayerInsideShield;
    private bool inOpenAnimation;
    private bool inCloseAnimation; 

    /// <summary>
    /// Enemy being followed, or null when following the global target.
    /// </summary>
    private EnemyController temporalObjective;
    private float originalSpeed;
    private SoundFXController fxController;

    private Vector3 originalScale;

    protected override void initStats()
    {
        base.initStats();
        fxController = GetComponent<SoundFXController>();
        originalSpeed = speed;
        // Shield scale saved because disableShield shrinks it to zero; resetStats restores it.
        originalScale = shield.transform.localScale;
    }

    protected override void resetStats()
    {
        base.resetStats();
        alive = true;
        // This enemy does no damage on contact.
        damageOnCollision = false;
        physicalParts.SetActive(true);
        skinedMeshRenderer.enabled = true;
        skinedMeshRenderer.SetBlendShapeWeight(0, 0);
        skinedMeshRenderer.SetBlendShapeWeight(1, 0);
        isPlayerInsideShield = false;
        inOpenAnimation = false;
        inCloseAnimation = false;
        shieldCollider.enabled = true;
        centerCollider.enabled = true;
        shield.SetActive(true);
        shield.transform.localScale = originalScale;
        temporalObjective = null;
        speed = originalSpeed;
    }

    protected override void calculateIA()
    {
        if(temporalObjective != null)
        {
            // The followed enemy takes priority over the global target; with neither, the enemy
            // stops.
            iaMoveDirection = (temporalObjective.transform.position - transform.position).normalized;
        } else if (IAGlobalController.targetTransform != null)
        {
            iaMoveDirection = (IAGlobalController.targetTransform.position - transform.position).normalized;
        } else
        {
            iaMoveDirection = Vector3.zero;
        }

        // The exit test uses the player's transform directly rather than targetTransform.
        if (isPlayerInsideShield && Vector3.Distance(transform.position, IAGlobalController.getPlayerTransform().position) >= 9.5f)
        {
            isPlayerInsideShield = false;
            shieldCollider.enabled = true;
            if (inOpenAnimation || inCloseAnimation)
            {
                // Cancels an open or close in progress so two animations do not drive the blend
                // shape at once; it also stops any other coroutine on this component.
                StopAllCoroutines();
            }
            StartCoroutine(closeShell());
        }

        // A dead escort is dropped and normal speed restored.
        if(temporalObjective != null && !temporalObjective.Alive)
        {
            temporalObjective = null;
            speed = originalSpeed;
        }
    }

    protected override void collisionWithAmmo(AmmoController ammoInfo)
    {
        if (!isPlayerInsideShield)
        {
            // While the player is outside, bullets reaching the shield are destroyed without doing
            // damage.
            ammoInfo.kill();
        } else
        {
            base.collisionWithAmmo(ammoInfo);
        }
    }

    protected override void collisionWithPlayer(GameObject player)
    {
        isPlayerInsideShield = true;
        // Turning off the shield collider lets the player move inside.
        shieldCollider.enabled = false;
        if(inOpenAnimation || inCloseAnimation)
        {
            StopAllCoroutines();
        }
        StartCoroutine(openShell());
    }

    protected override void collisionWithOther(GameObject other)
    {
        // Only the first Enemy-tagged contact counts, and only while no escort is set.
        if(other.tag.Equals("Enemy") && temporalObjective == null)
        {
            temporalObjective = other.GetComponent<EnemyController>();

            // Only tracker enemies of a different type are followed; the escort's speed is read
            // once, at contact.
            if(temporalObjective is EnemyTrakerController && temporalObjective.type != type )
            {
                speed = ((EnemyTrakerController)temporalObjective).speed * enemyTrackSpeedReduction;
            } else
            {
                temporalObjective = null;
                speed = originalSpeed;
            }
        }
    }

    protected override void doDamage(AmmoController ammoInfo)
    {
        base.doDamage(ammoInfo);
        if (ammoInfo.getTotalDamage() > 0 && life > 0)
        {
            fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
        }
    }

    protected override void doDamageExplosion(ExplosionController explosion)
    {
        base.doDamageExplosion(explosion);
        if (explosion.damage > 0 && life > 0)
        {
            fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
        }
    }

    protected override void die()
    {
        if (alive)
        {
            base.die();
            fxController.playClip("shieldTracker_death");
            StartCoroutine(dieCoroutine());
            StartCoroutine(disableShield(0.3f));
        }
    }

    private IEnumerator disableShield(float shrinkTime)
    {
        float timer = 0;
        while(timer < shrinkTime)
        {
            timer += Time.deltaTime;
            // Uses only the x scale for all three axes; with x 10, the shield is a uniform 5
            // halfway through.
            shield.transform.localScale = Vector3.one * (originalScale.x - (originalScale.x * timer / shrinkTime));
            yield return null;
        }
        shieldCollider.enabled = false;
        shield.SetActive(false);
    }

    private IEnumerator openShell()
    {
        inOpenAnimation = true;
        // Opens to 50 at openSpeed per second; the value is snapped to exactly 50 once the loop
        // ends.
        while (skinedMeshRenderer.GetBlendShapeWeight(1) < 50)
        {
            skinedMeshRenderer.SetBlendShapeWeight(1, skinedMeshRenderer.GetBlendShapeWeight(1) + openSpeed * Time.deltaTime);
            yield return null;
        }
        inOpenAnimation = false;
        skinedMeshRenderer.SetBlendShapeWeight(1, 50);
    }

    private IEnumerator closeShell()
    {
        inCloseAnimation = true;
        // Closes back to 0; the value is snapped to exactly 0 once the loop ends.
        while (skinedMeshRenderer.GetBlendShapeWeight(1) > 0)
        {
            skinedMeshRenderer.SetBlendShapeWeight(1, skinedMeshRenderer.GetBlendShapeWeight(1) - openSpeed * Time.deltaTime);
            yield return null;
        }
        inCloseAnimation = false;
        skinedMeshRenderer.SetBlendShapeWeight(1, 0);
    }

    /// <summary>
    /// Hides the body and turns off both colliders at once, shows the death effect for one second,
    /// then pools the enemy.
    /// </summary>
    private IEnumerator dieCoroutine()
    {
        skinedMeshRenderer.enabled = false;
        shieldCollider.enabled = false;
        centerCollider.enabled = false;
        deathEffect.SetActive(true);
        yield return new WaitForSeconds(1);
        deathEffect.SetActive(false);
        PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
    }

}
