/*
 * An enemy that chases the target and, once it is within laserRadius, stops, charges and fires a
 * short beam before it may fire again. After enterCristalRange it instead heads for the given
 * cristal and holds a long continuous beam on it. calculateIA uses followPlayer to pick the mode
 * and starts shoot or shootContinuous. Both set isShooting, so no new shot starts until it clears,
 * and both freeze movement through canMove and make the rigidbody heavy and draggy. die stops
 * every coroutine and runs dieCorutine, which undoes the laser and physics changes, fades the
 * per-instance material copy and returns the object to the pool.
 */
using UnityEngine;
using System.Collections;

public class LaserTracker : EnemyTrakerController {

    /// <summary>
    /// Speed used while heading for a cristal; initSpeed keeps the normal speed so exitCristalRange
    /// and resetStats can restore it.
    /// </summary>
    public float onCristalAmpSpeed;

    private float initSpeed;
    public float laserRadius;
    /// <summary>
    /// Square of laserRadius, set in initStats, so range tests compare squared distances and need
    /// no square root.
    /// </summary>
    private float laserRadiusSqr;

    /// <summary>
    /// Largest random yaw, in degrees, added either way to each aimed shot in shoot; the continuous
    /// beam gets no spread.
    /// </summary>
    public float laserDeviation;

    /// <summary>
    /// Time from the end of a beam until isShooting clears; shoot spends the first 0.5 s of it
    /// restoring physics.
    /// </summary>
    public float delayBetweenShoots;

    public float laserChargeTime;
    public float laserShootTime;

    public LineRenderer lineRenderer;
    public ParticleSystem preLaserParticle;
    public Renderer centerRenderer;
    public ParticleSystem dieParticle;

    private bool isTargetInRadius;
    private bool isShooting;
    private bool canMove;
    /// <summary>
    /// Captured in initStats so the mass of 100 set while firing can be undone afterwards.
    /// </summary>
    private float originalMass;

    /// <summary>
    /// Box collider on the pre-laser particle object that acts as the beam's hit area; resizeLaser
    /// sizes it and it is enabled only while a beam is drawn.
    /// </summary>
    private BoxCollider laserCollider;
    private Collider bodyCollider;

    /// <summary>
    /// Copy of the skinned mesh's material; resetStats assigns it back, so alpha changes for
    /// flicker and fade touch only this enemy.
    /// </summary>
    private Material exteriorMaterial;
    private float originalAlpha;

    /// <summary>
    /// True means chase the global target and fire short shots; false means head for
    /// temporalObjective and fire the continuous beam.
    /// </summary>
    private bool followPlayer;
    private Transform temporalObjective;
    private EnemyController temporalObjectiveController;

    private SoundFXController fxController;

    protected override void initStats()
    {
        base.initStats();
        // Must be set before any range test in calculateIA.
        laserRadiusSqr = laserRadius * laserRadius;
        originalMass = rigidBody.mass;
        damageOnCollision = true;

        fxController = GetComponent<SoundFXController>();
        laserCollider = preLaserParticle.GetComponent<BoxCollider>();
        bodyCollider = GetComponent<SphereCollider>();

        // Sizes the particle shape and collider to the normal beam length; the collider stays off
        // until a shot actually fires.
        resizeLaser(laserRadius);
        laserCollider.enabled = false;

        exteriorMaterial = new Material(skinedMeshRenderer.material);
        originalAlpha = exteriorMaterial.GetFloat("_Alpha");
        // Read after base.initStats, so it holds the speed as set up by the base class.
        initSpeed = speed;
    }

    /// <summary>
    /// Runs on each reuse from the pool: clears firing state, shows the core and body collider
    /// again, resets alpha and the damage blend shape, and goes back to chasing the player at
    /// normal speed.
    /// </summary>
    protected override void resetStats()
    {
        base.resetStats();
        canMove = true;
        isShooting = false;
        alive = true;
        preLaserParticle.Stop();
        centerRenderer.enabled = true;
        bodyCollider.enabled = true;

        exteriorMaterial.SetFloat("_Alpha", originalAlpha);
        skinedMeshRenderer.material = exteriorMaterial;
        skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 0);

        followPlayer = true;
        speed = initSpeed;
    }

    protected override void calculateIA()
    {

        if(followPlayer)
        {
            base.calculateIA();
            if (IAGlobalController.targetTransform != null && !isShooting)
            {
                // The assignment stores and tests the result in one step; with laserRadius 5,
                // laserRadiusSqr is 25, so a target 4 units away (16) starts a shot and one 6
                // units away (36) does not.
                if (isTargetInRadius = Vector3.SqrMagnitude(IAGlobalController.targetTransform.position - transform.position) <= laserRadiusSqr)
                {
                    StartCoroutine(shoot(laserChargeTime, laserShootTime, delayBetweenShoots));
                }
            }
        } else
        {
            // A dead cristal ends the cristal mode before temporalObjective is used this call.
            if(!temporalObjectiveController.Alive)
            {
                exitCristalRange();
                return;
            }

            // Steers straight at the cristal and skips base.calculateIA in this mode.
            iaMoveDirection = (temporalObjective.position - transform.position).normalized;
            if (!isShooting)
            {
                if (isTargetInRadius = Vector3.SqrMagnitude(temporalObjective.position - transform.position) <= laserRadiusSqr)
                {
                    // The cristal's position is passed once, so the beam points where the cristal
                    // was when the shot began.
                    StartCoroutine(shootContinuous(laserChargeTime, temporalObjective.position));
                }
            }
        }
    }

    protected override void move()
    {
        // canMove is false from the start of a charge until the beam ends, so base movement is
        // skipped for that whole time.
        if (canMove)
        {
            base.move();
        } 
    }

    protected override void doDamage(AmmoController ammoInfo)
    {
        base.doDamage(ammoInfo);
        // Flicker and hit sound only for hits that do damage while the enemy is still alive.
        if (ammoInfo.getTotalDamage() > 0 && alive)
        {
            StartCoroutine(flickerCorutine());
            fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
        }

    }

    protected override void die()
    {
        // Guard so a second lethal hit does not restart the death sequence.
        if (alive)
        {
            base.die();
            // Stops any shot or flicker in progress so it cannot turn the laser or physics back on
            // while dieCorutine runs.
            StopAllCoroutines();
            StartCoroutine(dieCorutine(0.5f));
            // Pushes the body along dieSpeed at a fixed speed of 4, and the next line points
            // dieParticle the same way.
            rigidBody.velocity = dieSpeed.normalized * 4;
            dieParticle.transform.LookAt(dieParticle.transform.position + dieSpeed, Vector3.up);
            fxController.playClip("laserTracker_die");
        }
    }

    /// <summary>
    /// The transform must carry an EnemyController, because calculateIA reads its Alive on every
    /// call while in cristal mode.
    /// </summary>
    public void enterCristalRange(Transform cristalTransform)
    {
        temporalObjective = cristalTransform;
        temporalObjectiveController = cristalTransform.GetComponent<EnemyController>();
        followPlayer = false;
        speed = onCristalAmpSpeed;
    }

    public void exitCristalRange()
    {
        temporalObjective = null;
        // Setting followPlayer ends the continuous beam's hold loop, which then restores the laser
        // and physics before it clears isShooting.
        followPlayer = true;
        speed = initSpeed;
    }

    /// <summary>
    /// With newSize 10 the shape radius is 5 and the particle object sits 5 units along local X, so
    /// the 10-long box spans from the body out to 10 units.
    /// </summary>
    public void resizeLaser(float newSize)
    {
        ParticleSystem.ShapeModule particleShape = preLaserParticle.shape;
        particleShape.radius = newSize / 2;
        preLaserParticle.transform.localPosition = Vector3.right * (newSize / 2);
        laserCollider.size = new Vector3(newSize, 0.2f, 0.5f);
    }

    /// <summary>
    /// Order: aim, charge with movement frozen, fire for shootTime, hide the beam and allow
    /// movement, restore physics 0.5 s later, then clear isShooting after the rest of rechargeTime.
    /// </summary>
    private IEnumerator shoot(float chargeTime, float shootTime, float rechargeTime)
    {
        isShooting = true;

        // The look rotation faces away from the target; the extra 90° yaw turns the line's local
        // +X, along which the beam is drawn, back toward it, plus up to laserDeviation degrees of
        // random spread.
        lineRenderer.transform.rotation = Quaternion.LookRotation(transform.position - IAGlobalController.targetTransform.position, Vector3.up);
        lineRenderer.transform.Rotate(0, Random.Range(-laserDeviation, laserDeviation) + 90, 0);

        preLaserParticle.Play();
        canMove = false;
        // Heavy, high-drag body so collisions barely shift the enemy while it charges and fires.
        rigidBody.mass = 100;
        rigidBody.drag = 10;
        rigidBody.angularDrag = 10;

        yield return new WaitForSeconds(chargeTime);

        // Clears any motion left from before the charge so the beam fires from a still body.
        rigidBody.velocity = Vector3.zero;

        lineRenderer.enabled = true;
        // Extends the drawn beam out to laserRadius along local X, matching the collider set by
        // resizeLaser.
        lineRenderer.SetPosition(1, Vector3.right * laserRadius);
        laserCollider.enabled = true;
        fxController.playClip("laserTracker_shoot");
        preLaserParticle.Stop();

        yield return new WaitForSeconds(shootTime);

        lineRenderer.SetPosition(1, Vector3.zero);
        lineRenderer.enabled = false;
        laserCollider.enabled = false;
        canMove = true;

        // Physics stays heavy for 0.5 s after movement resumes, so the enemy accelerates slowly at
        // first.
        yield return new WaitForSeconds(0.5f);
        rigidBody.mass = originalMass;
        rigidBody.drag = 0;
        rigidBody.angularDrag = 0;

        yield return new WaitForSeconds(rechargeTime - 0.5f);
        isShooting = false;
    }


    /// <summary>
    /// Beam stays on, with the enemy pinned in place, until exitCristalRange sets followPlayer or
    /// death stops it.
    /// </summary>
    private IEnumerator shootContinuous(float chargeTime, Vector3 positionToShoot)
    {
        // Captured before charging; the hold loop pins the enemy to this spot.
        Vector3 shootPosition = transform.position;
        isShooting = true;
        lineRenderer.transform.rotation = Quaternion.LookRotation(transform.position - positionToShoot, Vector3.up);
        // Same aim as in shoot but with no random spread.
        lineRenderer.transform.Rotate(0, 90, 0);

        preLaserParticle.Play();
        canMove = false;
        rigidBody.mass = 100;
        rigidBody.drag = 10;
        rigidBody.angularDrag = 10;

        yield return new WaitForSeconds(chargeTime);

        rigidBody.velocity = Vector3.zero;

        lineRenderer.enabled = true;
        // Three vertices: vertex 1 marks the normal range and vertex 2, set after 0.1 s, stretches
        // the beam to 100 units.
        lineRenderer.SetVertexCount(3);
        lineRenderer.SetPosition(1, Vector3.right * laserRadius);

        yield return new WaitForSeconds(0.1f);
        // Collider lengthened to cover the long beam, 100 + laserRadius.
        resizeLaser(100 + laserRadius);

        lineRenderer.SetPosition(2, Vector3.right * 100);
        laserCollider.enabled = true;
        preLaserParticle.Stop();

        fxController.playClip("laserTracker_shoot");

        while(!followPlayer)
        {
            // Resets the position every frame, so nothing can push the enemy off its spot while
            // the beam is on.
            transform.position = shootPosition;
            yield return null;
        }

        // Back to two vertices so the next shoot draws a single segment.
        lineRenderer.SetVertexCount(2);
        lineRenderer.SetPosition(1, Vector3.zero);
        resizeLaser(laserRadius);
        lineRenderer.enabled = false;
        laserCollider.enabled = false;
        canMove = true;

        yield return new WaitForSeconds(0.5f);
        rigidBody.mass = originalMass;
        rigidBody.drag = 0;
        rigidBody.angularDrag = 0;

        isShooting = false;
    }

    /// <summary>
    /// Dips alpha to 0.1 for 0.05 s, then toggles it once more over two frames before leaving it at
    /// originalAlpha.
    /// </summary>
    private IEnumerator flickerCorutine()
    {
        exteriorMaterial.SetFloat("_Alpha", 0.1f);
        yield return new WaitForSeconds(0.05f);
        exteriorMaterial.SetFloat("_Alpha", originalAlpha);
        yield return null;
        exteriorMaterial.SetFloat("_Alpha", 0.1f);
        yield return null;
        exteriorMaterial.SetFloat("_Alpha", originalAlpha);
    }

    /// <summary>
    /// First undoes every laser and physics change, because die may have stopped a shot partway; an
    /// offscreen enemy skips the effects and goes straight to the pool.
    /// </summary>
    private IEnumerator dieCorutine(float dieTime)
    {
        preLaserParticle.Stop();
        lineRenderer.SetPosition(1, Vector3.zero);
        lineRenderer.SetVertexCount(2);
        lineRenderer.enabled = false;
        laserCollider.enabled = false;
        rigidBody.mass = originalMass;
        rigidBody.drag = 0;
        rigidBody.angularDrag = 0;
        resizeLaser(laserRadius);

        if (skinedMeshRenderer.isVisible)
        {
            skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 100);
            exteriorMaterial.SetFloat("_Alpha", 0);
            centerRenderer.enabled = false;
            dieParticle.Play();
            bodyCollider.enabled = false;

            yield return new WaitForSeconds(0.04f);

            exteriorMaterial.SetFloat("_Alpha", originalAlpha);
            yield return null;
            exteriorMaterial.SetFloat("_Alpha", 0);
            yield return null;
            exteriorMaterial.SetFloat("_Alpha", originalAlpha);

            float timer = 0;
            while(timer < dieTime)
            {
                timer += Time.deltaTime;
                // Linear fade: alpha drops by originalAlpha / dieTime per second; with
                // originalAlpha 1 and dieTime 0.5 that is 2 per second, reaching about 0 after 0.5
                // s.
                exteriorMaterial.SetFloat("_Alpha", exteriorMaterial.GetFloat("_Alpha") - (originalAlpha / dieTime) * Time.deltaTime);
                yield return null;
            }

            // Forces exactly 0, since the last frame's step can overshoot or stop short.
            exteriorMaterial.SetFloat("_Alpha", 0);

            // Waits out the rest of dieParticle's duration so the effect finishes before the
            // object is pooled.
            yield return new WaitForSeconds(dieParticle.duration - dieTime);
        }

        PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
    }
}
