/*
 * Drives a pooled enemy that launches from a spawn point, fades in, chases the target and fires a
 * short laser when the target comes within range, then plays a death sequence and returns itself
 * to its pool. initialize resets state and starts appearCorutine, which holds canMove false and
 * isAppearing true until the fade ends, so the minion neither moves nor shoots during it.
 * calculateIA starts the shoot coroutine, whose isShooting flag stays set through charge, fire and
 * recharge, so cycles never overlap. die stops every coroutine and starts dieCorutine, which
 * undoes laser and physics changes before the callback and pool return.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaserTrackerMinion : EnemyTrakerController
{
    /// <summary>
    /// Serves both as the trigger range, compared squared in calculateIA, and as the beam length
    /// and collider size.
    /// </summary>
    public float laserRadius;
    /// <summary>
    /// Maximum random yaw offset in degrees, either way, applied to each shot.
    /// </summary>
    public float laserDeviation;
    public float delayBetweenShoots;
    public float laserChargeTime;
    public float laserShootTime;

    public LineRenderer lineRenderer;
    public ParticleSystem preLaserParticle;
    public Renderer centerRenderer;
    public ParticleSystem dieParticle;

    /// <summary>
    /// Cached square so calculateIA can compare against sqrMagnitude without a square root.
    /// </summary>
    private float laserRadiusSqr;
    private bool isShooting;
    private bool canMove;
    /// <summary>
    /// Saved so shoot and dieCorutine can restore the mass after shoot sets it to 100.
    /// </summary>
    private float originalMass;
    private BoxCollider laserCollider;
    private Collider bodyCollider;
    /// <summary>
    /// Copy made in initStats and assigned to the skinned mesh in resetStats; every fade and
    /// flicker writes its _Alpha.
    /// </summary>
    private Material exteriorMaterial;
    /// <summary>
    /// Target of the fade-in and starting point of the fade-outs.
    /// </summary>
    private float originalAlpha;
    private bool isAppearing;
    private bool isDisappearing;
    private bool followPlayer;
    private EnemyController ramielController;

    private Pool poolToReturn;
    private System.Action<LaserTrackerMinion> callback;

    private SoundFXController fxController;

    protected override void initStats()
    {
        base.initStats();

        laserRadiusSqr = laserRadius * laserRadius;
        originalMass = rigidBody.mass;
        damageOnCollision = true;

        fxController = GetComponent<SoundFXController>();

        laserCollider = preLaserParticle.GetComponent<BoxCollider>();
        bodyCollider = GetComponent<SphereCollider>();

        // Sizes the particle shape, its offset and the collider from laserRadius before the
        // collider is switched off.
        resizeLaser(laserRadius);

        laserCollider.enabled = false;

        exteriorMaterial = new Material(skinedMeshRenderer.material);
        originalAlpha = exteriorMaterial.GetFloat("_Alpha");
    }

    protected override void resetStats()
    {
        base.resetStats();

        canMove = true;
        isShooting = false;
        preLaserParticle.Stop();
        centerRenderer.enabled = true;
        // Stays off until appearCorutine has run 0.2 s of the launch.
        bodyCollider.enabled = false;

        skinedMeshRenderer.material = exteriorMaterial;
        skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 0f);

        followPlayer = true;

        isAppearing = false;
        isDisappearing = false;
    }

    protected override void calculateIA()
    {
        base.calculateIA();

        // Fires only with a target, no cycle running, no appearance in progress, and the target in
        // range; with laserRadius 6, laserRadiusSqr is 36, so a target 5 units away (25) triggers
        // a shot.
        if (IAGlobalController.targetTransform != null && !isShooting && (IAGlobalController.targetTransform.position - transform.position).sqrMagnitude <= laserRadiusSqr && !isAppearing)
        {
            StartCoroutine(shoot(laserChargeTime, laserShootTime, delayBetweenShoots));
        }
    }

    protected override void move()
    {
        // canMove is false during the appearance and from the start of a charge until the beam
        // ends.
        if (canMove)
        {
            base.move();
        }
    }
    
    protected override void doDamage(AmmoController ammoInfo)
    {
        base.doDamage(ammoInfo);

        // Sound and flicker play only for hits that dealt positive damage and left the minion
        // alive after base.doDamage.
        if (ammoInfo.getTotalDamage() > 0 && alive)
        {
            fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
            StartCoroutine(flickerCorutine());
        }
    }

    protected override void die()
    {
        // In the shown code alive becomes true only at the end of appearCorutine.
        if(alive)
        {
            base.die();

            // Halts any shoot, flicker or appear coroutine mid-way; dieCorutine then resets the
            // laser and physics state they may have left behind.
            StopAllCoroutines();

            fxController.playClip("laserTracker_die");

            StartCoroutine(dieCorutine(0.5f));

            rigidBody.velocity = dieSpeed.normalized * 4.0f;
            dieParticle.transform.LookAt(dieParticle.transform.position + dieSpeed, Vector3.up);
        }
    }

    /// <summary>
    /// Stores the callback and pool, places and detaches the object, resets stats, and only then
    /// starts the appearance.
    /// </summary>
    public void initialize(Vector3 position, Vector3 direction, int initLife, float launchTime, float appearTime, float launchSpeed, Pool poolToReturn, System.Action<LaserTrackerMinion> callback)
    {
        this.callback = callback;
        this.poolToReturn = poolToReturn;

        transform.position = position;
        this.initLife = initLife;
        transform.SetParent(null);

        resetStats();

        StartCoroutine(appearCorutine(launchTime, appearTime, direction, launchSpeed));
    }

    public void resizeLaser(float newSize)
    {
        ParticleSystem.ShapeModule data = preLaserParticle.shape;
        data.radius = newSize / 2.0f;
        // Halving centers the effect on the beam: newSize 6 gives shape radius 3, offset 3 along
        // local x, and a collider 6 long, spanning from the center to the line's end point at
        // laserRadius.
        preLaserParticle.transform.localPosition = Vector3.right * (newSize / 2.0f);
        laserCollider.size = new Vector3(newSize, 0.2f, 0.5f);
    }

    private IEnumerator appearCorutine(float launchTime, float appearTime, Vector3 direction, float launchSpeed)
    {
        isAppearing = true;
        canMove = false;

        exteriorMaterial.SetFloat("_Alpha", 0f);
        centerRenderer.transform.localScale = Vector3.zero;

        // Launch velocity; braked to near zero in the second loop.
        rigidBody.velocity = direction.normalized * launchSpeed;

        //Main sphere scale up begin
        float timer = 0f;
        while(timer < launchTime)
        {
            timer += Time.deltaTime;

            if (!bodyCollider.enabled && timer > 0.2f) {
                bodyCollider.enabled = true;
            }

            // Grows at 1/launchTime per second, so launchTime 0.5 grows 2 per second and reaches
            // about 1, then is set exactly to 1 below.
            centerRenderer.transform.localScale += Vector3.one * (1.0f / launchTime * Time.deltaTime);
            yield return null;
        }
        centerRenderer.transform.localScale = Vector3.one;
        //Main sphere scale up end

        //Exterior sphere scale up begin
        timer = 0f;
        while (timer < appearTime)
        {
            timer += Time.deltaTime;
            // Alpha rises originalAlpha/appearTime per second while velocity lerps toward zero at
            // rate 5 per second.
            exteriorMaterial.SetFloat("_Alpha", exteriorMaterial.GetFloat("_Alpha") + (originalAlpha / appearTime) * Time.deltaTime);
            rigidBody.velocity = Vector3.Lerp(rigidBody.velocity, Vector3.zero, 5f * Time.deltaTime);
            yield return null;
        }
        exteriorMaterial.SetFloat("_Alpha", originalAlpha);
        //Exterior sphere scale up end

        canMove = true;
        isAppearing = false;
        alive = true;
    }

    /// <summary>
    /// Mirrors the appearance: alpha and center scale fall linearly from full to zero over
    /// disappearTime, then are set exactly.
    /// </summary>
    private IEnumerator disappearCorutine(float disappearTime)
    {
        isDisappearing = true;
        exteriorMaterial.SetFloat("_Alpha", originalAlpha);
        centerRenderer.transform.localScale = Vector3.one;

        float timer = 0f;
        while (timer < disappearTime)
        {
            timer += Time.deltaTime;
            exteriorMaterial.SetFloat("_Alpha", exteriorMaterial.GetFloat("_Alpha") - (originalAlpha / disappearTime) * Time.deltaTime);
            centerRenderer.transform.localScale -= Vector3.one * (1.0f / disappearTime * Time.deltaTime);
            yield return null;
        }

        centerRenderer.transform.localScale = Vector3.zero;
        exteriorMaterial.SetFloat("_Alpha", 0f);
        isDisappearing = false;
    }

    private IEnumerator shoot(float chargeTime, float shootTime, float rechargeTime)
    {
        //Se pone el estado en isShooting rápidamente para que no vuelva a disparar el corutine en el update
        isShooting = true;
        
        // The look rotation faces away from the target; the extra 90 degree yaw turns the local +x
        // axis, along which beam and collider lie, back toward the target, plus up to
        // laserDeviation degrees.
        lineRenderer.transform.rotation = Quaternion.LookRotation(transform.position - IAGlobalController.targetTransform.position, Vector3.up);
        lineRenderer.transform.Rotate(0f, Random.Range(-laserDeviation, laserDeviation) + 90f, 0f);

        preLaserParticle.Play();
        canMove = false;

        // Heavy mass and high drag keep collisions from pushing the minion while it charges and
        // fires.
        rigidBody.mass = 100f;
        rigidBody.drag = 10f;
        rigidBody.angularDrag = 10f;

        yield return new WaitForSeconds(chargeTime);

        rigidBody.velocity = Vector3.zero;
        lineRenderer.enabled = true;
        lineRenderer.SetPosition(1, Vector3.right * laserRadius);

        laserCollider.enabled = true;

        preLaserParticle.Stop();

        fxController.playClip("laserTracker_shoot");

        yield return new WaitForSeconds(shootTime);

        lineRenderer.SetPosition(1, Vector3.zero);
        lineRenderer.enabled = false;
        laserCollider.enabled = false;
        canMove = true;

        // Physics is restored 0.5 s after the beam ends; the remaining rechargeTime - 0.5
        // completes the cooldown, so charge 1, shoot 0.5 and delay 2 allow the next shot 3.5 s
        // after this one began.
        yield return new WaitForSeconds(0.5f);
        rigidBody.mass = originalMass;
        rigidBody.drag = 0f;
        rigidBody.angularDrag = 0f;

        yield return new WaitForSeconds(rechargeTime - 0.5f);

        isShooting = false;
    }

    private IEnumerator flickerCorutine()
    {
        // A 0.05 s dip to 0.1 alpha, then two single-frame toggles.
        exteriorMaterial.SetFloat("_Alpha", 0.1f);
        yield return new WaitForSeconds(0.05f);
        exteriorMaterial.SetFloat("_Alpha", originalAlpha);
        yield return null;
        exteriorMaterial.SetFloat("_Alpha", 0.1f);
        yield return null;
        exteriorMaterial.SetFloat("_Alpha", originalAlpha);
    }

    private IEnumerator dieCorutine(float dieTime)
    {
        //Reiniciamos el estado por si estaba disparando cuando la mataron
        preLaserParticle.Stop();
        lineRenderer.SetPosition(1, Vector3.zero);
        // Two vertices match indices 0 and 1 used by SetPosition.
        lineRenderer.SetVertexCount(2);
        lineRenderer.enabled = false;
        laserCollider.enabled = false;
        rigidBody.mass = originalMass;
        rigidBody.drag = 0f;
        rigidBody.angularDrag = 0f;
        resizeLaser(laserRadius);

        // Only a visible minion plays the full effect; an offscreen one goes straight to the
        // callback and pool return.
        if(skinedMeshRenderer.isVisible)
        {
            skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 100f);
            exteriorMaterial.SetFloat("_Alpha", 0f);
            centerRenderer.enabled = false;
            dieParticle.Play();
            bodyCollider.enabled = false;

            yield return new WaitForSeconds(0.04f);

            //Flicker 1
            exteriorMaterial.SetFloat("_Alpha", originalAlpha);
            yield return null;
            exteriorMaterial.SetFloat("_Alpha", 0f);
            yield return null;
            exteriorMaterial.SetFloat("_Alpha", originalAlpha);

            float timer = 0f;
            while (timer < dieTime)
            {
                timer += Time.deltaTime;
                exteriorMaterial.SetFloat("_Alpha", exteriorMaterial.GetFloat("_Alpha") - (originalAlpha / dieTime) * Time.deltaTime);
                yield return null;
            }
            exteriorMaterial.SetFloat("_Alpha", 0f);
            // Waits out the rest of the particle's duration; duration 1.5 and dieTime 0.5 wait 1.0
            // s more.
            yield return new WaitForSeconds(dieParticle.duration - dieTime);
        }

        // The callback runs before the pool return and is cleared after it.
        if(callback != null)
        {
            callback(this);
        }

        poolToReturn.putGameObjectIntoPool(GetComponent<Poolable>());
        callback = null;
    }
}
