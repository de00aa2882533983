/*
 * An enemy that loops through aim, charge and launch phases, each coroutine starting the next when
 * it ends. It sets lookAtPlayer for aimTime with speed held at 0, winds up for chargeTime, then
 * dashes at originalSpeed until it touches the player or fullSpeedTime passes, brakes over
 * brakingTime and aims again. calculateIA runs base steering only outside charge and launch, so
 * the dash keeps the heading it had when aiming ended. Blend shape 0 shows the wind-up and
 * braking, and auxPointerTimer is shared by all phases.
 */
using System.Collections;
using UnityEngine;

public class Pointer : EnemyTrakerController {

    public float aimTime;
    public float chargeTime;
    public float fullSpeedTime;
    public float brakingTime;

    private bool isCharging;
    private bool isLaunching;
    private bool playerCollision;
    /// <summary>
    /// Configured speed saved in initStats, because resetStats sets speed to 0 and the phases keep
    /// changing it.
    /// </summary>
    private float originalSpeed;

    /// <summary>
    /// Each phase sets it back to 0 before using it.
    /// </summary>
    private float auxPointerTimer;

    private GameObject deathEffect;
    private Collider collider;
    private SoundFXController fxController;

    protected override void initStats()
    {
        base.initStats();
        originalSpeed = speed;
        fxController = GetComponent<SoundFXController>();
        deathEffect = transform.FindChild("PS_DeathEffect").gameObject;
        collider = GetComponent<Collider>();
    }

    protected override void resetStats()
    {
        base.resetStats();
        isCharging = false;
        isLaunching = false;
        alive = true;
        damageOnCollision = true;
        // Starts at rest; only launch sets speed back to originalSpeed.
        speed = 0;
        isInDamageAnimation = false;
        skinedMeshRenderer.SetBlendShapeWeight(0, 0);
        // StartCoroutine needs an active object, so the loop starts only when the enemy is active.
        if (gameObject.activeSelf)
        {
            StartCoroutine(aimPlayer());
        }
    }

    protected override void calculateIA()
    {
        // Base steering is paused during charge and launch.
        if (!isCharging && !isLaunching)
        {
            base.calculateIA();
        }
    }

    protected override void die()
    {
        if (alive)
        {
            base.die();
            // Ends the aim, charge and launch loop so no phase restarts during death.
            StopAllCoroutines();
            StartCoroutine(dieCoroutine());
        }
    }


    private IEnumerator aimPlayer()
    {
        auxPointerTimer = 0;
        lookAtPlayer = true;
        yield return new WaitForSeconds(aimTime);
        lookAtPlayer = false;
        StartCoroutine(charge());
    }

    private IEnumerator charge()
    {
        auxPointerTimer = 0;
        isCharging = true;
        while(auxPointerTimer < chargeTime)
        {
            auxPointerTimer += Time.deltaTime;

            // Speed falls from 0 toward -originalSpeed; with originalSpeed 10 and chargeTime 1 it
            // reaches about -10 when the charge ends.
            speed -= (originalSpeed / chargeTime) * Time.deltaTime;
            skinedMeshRenderer.SetBlendShapeWeight(0, skinedMeshRenderer.GetBlendShapeWeight(0) - (100 / chargeTime) * Time.deltaTime);
            yield return null;
        }
        skinedMeshRenderer.SetBlendShapeWeight(0, 0);
        isCharging = false;
        StartCoroutine(launch());
    }

    private IEnumerator launch()
    {
        isLaunching = true;
        // The dash starts at full speed at once, whatever the charge left behind.
        speed = originalSpeed;
        playerCollision = false;
        fxController.playClip("pointer_launch");

        auxPointerTimer = 0;
        // Full-speed phase, cut short by contact with the player.
        while(!playerCollision && auxPointerTimer <= fullSpeedTime)
        {
            auxPointerTimer += Time.deltaTime;
            yield return null;
        }

        auxPointerTimer = 0;
        // With originalSpeed 10 and brakingTime 0.5, speed drops 20 per second and reaches about 0
        // after 0.5 s; the speed check also ends the loop once it dips below -0.01.
        while (!playerCollision && auxPointerTimer < brakingTime && speed > -0.01)
        {
            auxPointerTimer += Time.deltaTime;

            speed -= (originalSpeed / brakingTime) * Time.deltaTime;

            skinedMeshRenderer.SetBlendShapeWeight(0, skinedMeshRenderer.GetBlendShapeWeight(0) + (100 / brakingTime) * Time.deltaTime);

            yield return null;
        }
        isLaunching = false;
        skinedMeshRenderer.SetBlendShapeWeight(0, 100);
        // Snaps the shape and speed to their rest values before aiming again.
        speed = 0;

        StartCoroutine(aimPlayer());

    }

    private IEnumerator dieCoroutine()
    {
        // Offscreen deaths skip the effect and go straight to the pool.
        if (skinedMeshRenderer.isVisible)
        {
            deathEffect.SetActive(true);
            fxController.playClip("pointer_death");
            skinedMeshRenderer.enabled = false;
            collider.enabled = false;
            yield return new WaitForSeconds(1);
            deathEffect.SetActive(false);
        }
        PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
        // Turned back on after pooling so the next use is visible and solid.
        skinedMeshRenderer.enabled = true;
        collider.enabled = true;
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

    protected override void collisionWithPlayer(GameObject player)
    {
        // Only sets the flag; the loops in launch read it to end the dash or braking at once.
        playerCollision = true;
    }
}
