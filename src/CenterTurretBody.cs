/*
 * Controls the final boss's central turret: it grows in through blend shapes, raises a shield and
 * a laser line, enables its spawner and becomes alive, and on death collapses shield and laser,
 * disables renderers and collider and notifies the pyramid shield. initStats finds the pyramid by
 * tag and calls onSpawn itself, and resetStats clears the laser and hides the shield before
 * starting the appear coroutine. Death also makes the orbiter disappear and advances the music
 * loop by one layer. The death animation plays only while the center renderer is visible.
 */
using System.Collections;
using UnityEngine;

public class CenterTurretBody : EnemyController
{
    public float appearTime;
    /// <summary>
    /// Local x of the fully extended laser tip; the tip moves along x between the line's origin and
    /// this value.
    /// </summary>
    public float laserTipOriginalXPosition = -88.25f;

    public Transform shield;
    public LineRenderer lineRenderer;

    public SkinnedMeshRenderer eyeRenderer;
    public SkinnedMeshRenderer centerRenderer;
    public Collider centerCollider;

    public CenterTurretOrbiter orbiter;

    public SpawnerCameraTrackerBox spawner;

    public Animator eyeAnimator;
    public Animator centerAnimator;
    public Animator shieldAnimator;

    public ParticleSystem centerDieParticle;
    public ParticleSystem eyeDieParticle;

    Vector3 dieSpeed;
    Rigidbody rigidBody;
    Vector3 shieldOriginalScale;

    FinalBossPiramidShield piramidShield;
    private SoundFXController fxController;

    protected override void initStats()
    {
        base.initStats();
        dieSpeed = new Vector3();
        rigidBody = GetComponent<Rigidbody>();
        fxController = GetComponent<SoundFXController>();
        // The base class's skinedMeshRenderer now refers to the center mesh, which dieCorutine
        // uses for visibility and the damage blend shape.
        skinedMeshRenderer = centerRenderer;
        damageOnCollision = false;
        shieldOriginalScale = shield.localScale;
        // The animators stay off until appearCorutine reaches the matching phase.
        eyeAnimator.enabled = false;
        centerAnimator.enabled = false;
        shieldAnimator.enabled = false;
        // Expects an object tagged FinalBossPiramid carrying FinalBossPiramidShield, which is told
        // when this turret dies.
        GameObject piramidGameObject = GameObject.FindGameObjectWithTag("FinalBossPiramid");
        piramidShield = piramidGameObject.GetComponent<FinalBossPiramidShield>();
        onSpawn();
    }

    protected override void resetStats()
    {
        base.resetStats();
        // The laser is collapsed and the shield hidden so the appear animation rebuilds both.
        lineRenderer.SetPosition(1, Vector3.zero);
        shield.gameObject.SetActive(false);
        appear();
    }

    protected override void calculateIA()
    {
    }

    protected override void doDamage(AmmoController ammoInfo)
    {
        life -= ammoInfo.getTotalDamage();
        if (life <= 0)
        {
            dieSpeed = ammoInfo.OriginalSpeed;
            die();
        }
        else if (ammoInfo.getTotalDamage() > 0)
        {
            fxController.playClip("enemyHit1", UnityEngine.Random.Range(0.8f, 1.1f));
        }
        base.doDamage(ammoInfo);
    }

    protected override void doDamageExplosion(ExplosionController explosion)
    {
        // Explosions typed to hit enemies are ignored entirely, base handling included.
        if (explosion.explosionDamageType == ExplosionController.ExplosionDamageType.Enemies)
        {
            return;
        }
        life -= explosion.damage;
        if (life <= 0)
        {
            dieSpeed = transform.position - explosion.transform.position;
            die();
        }
        else if (explosion.damage > 0)
        {
            fxController.playClip("enemyHit1", UnityEngine.Random.Range(0.8f, 1.1f));
        }
        base.doDamageExplosion(explosion);
    }

    protected override void die()
    {
        if (alive)
        {
            base.die();
            fxController.playClip("shieldGenerator_death");
            MusicCenterController.instance.CurrentLoop.playNextLayer(7f, 7f);
            StartCoroutine(dieCorutine(0.5f));
            // The orbiter stops its own coroutines before shrinking away.
            orbiter.disappear();
        }
    }

    public void appear()
    {
        StartCoroutine(appearCorutine());
    }

    private IEnumerator appearCorutine()
    {
        eyeRenderer.SetBlendShapeWeight(0, 100f);
        eyeRenderer.SetBlendShapeWeight(1, 100f);
        centerRenderer.SetBlendShapeWeight(1, 100f);
        centerRenderer.SetBlendShapeWeight(2, 100f);

        float timer = 0f;
        // With appearTime 3, eye shape 0 and center shape 1 fall from 100 to 0 over 2 s, then eye
        // shape 1 and center shape 2 fall over 1 s while the shield and laser grow.
        float time = (2f / 3f) * appearTime;

        while (timer < time)
        {
            timer += Time.deltaTime;
            // Weights drop by a fixed amount per frame rather than being set from the timer, so
            // they are snapped to 0 after the loop.
            eyeRenderer.SetBlendShapeWeight(0, eyeRenderer.GetBlendShapeWeight(0) - (100f / time) * Time.deltaTime);
            centerRenderer.SetBlendShapeWeight(1, centerRenderer.GetBlendShapeWeight(1) - (100f / time) * Time.deltaTime);
            yield return null;
        }
        eyeRenderer.SetBlendShapeWeight(0, 0f);
        centerRenderer.SetBlendShapeWeight(1, 0f);

        timer = 0f;
        time = appearTime / 3f;
        Vector3 shieldReducedScale = Vector3.zero;
        shield.localScale = shieldReducedScale;
        shield.gameObject.SetActive(true);
        StartCoroutine(laserAppear(time));
        // The eye animator starts with the second phase; the center and shield animators start
        // only when it ends.
        eyeAnimator.enabled = true;

        while (timer < time)
        {
            timer += Time.deltaTime;
            eyeRenderer.SetBlendShapeWeight(1, eyeRenderer.GetBlendShapeWeight(1) - (100f / time) * Time.deltaTime);
            centerRenderer.SetBlendShapeWeight(2, centerRenderer.GetBlendShapeWeight(2) - (100f / time) * Time.deltaTime);
            shieldReducedScale = (timer / time) * shieldOriginalScale;
            shield.localScale = shieldReducedScale;
            yield return null;
        }
        centerAnimator.enabled = true;
        shieldAnimator.enabled = true;
        eyeRenderer.SetBlendShapeWeight(1, 0f);
        centerRenderer.SetBlendShapeWeight(2, 0f);
        shield.localScale = shieldOriginalScale;
        // The turret turns alive and its spawner turns on only after the full animation.
        alive = true;
        spawner.Enabled = true;
    }

    private IEnumerator dieCorutine(float dieTime)
    {
        // The spawner stops whether or not the animation plays.
        spawner.Enabled = false;
        // When the renderer is not visible no death animation plays; the renderers, collider and
        // pyramid notification follow either way.
        if (skinedMeshRenderer.isVisible)
        {
            eyeAnimator.enabled = false;
            centerAnimator.enabled = false;
            shieldAnimator.enabled = false;
            skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 0f);
            StartCoroutine(laserDisappear(dieTime));
            StartCoroutine(shieldDisappear(dieTime));
            eyeRenderer.SetBlendShapeWeight(0, 0f);
            centerRenderer.SetBlendShapeWeight(1, 0f);
            float timer = 0f;

            while (timer < dieTime)
            {
                timer += Time.deltaTime;
                eyeRenderer.SetBlendShapeWeight(0, 100f * (timer / dieTime));
                centerRenderer.SetBlendShapeWeight(1, 100f * (timer / dieTime));
                skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 50f * (timer / dieTime));
                // Particles start once the center shape passes 40, about 40% into dieTime; the
                // isPlaying check keeps them from restarting on later frames.
                if (centerRenderer.GetBlendShapeWeight(1) > 40f && !centerDieParticle.isPlaying)
                {
                    centerDieParticle.Play();
                    eyeDieParticle.Play();
                }
                yield return null;
            }
        }
        // Weights are forced to fully collapsed so the end state matches with or without the
        // animation.
        eyeRenderer.SetBlendShapeWeight(0, 100f);
        centerRenderer.SetBlendShapeWeight(1, 100f);
        centerRenderer.enabled = false;
        eyeRenderer.enabled = false;
        centerCollider.enabled = false;
        piramidShield.turretDeath();
    }

    private IEnumerator laserAppear(float appearTime)
    {
        float timer = 0f;
        Vector3 tempInstantPosition = Vector3.zero;
        while (timer < appearTime)
        {
            timer += Time.deltaTime;
            // Example: with the default -88.25, the tip sits at x -44.125 halfway through.
            tempInstantPosition = laserTipOriginalXPosition * (timer / appearTime) * Vector3.right;
            lineRenderer.SetPosition(1, tempInstantPosition);
            yield return null;
        }
        lineRenderer.SetPosition(1, Vector3.right * laserTipOriginalXPosition);
    }

    private IEnumerator laserDisappear(float disappearTime)
    {
        float timer = disappearTime;
        Vector3 tempInstantPosition = Vector3.zero;
        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            tempInstantPosition = laserTipOriginalXPosition * (timer / disappearTime) * Vector3.right;
            lineRenderer.SetPosition(1, tempInstantPosition);
            yield return null;
        }
        // Only the disappear path disables the line renderer.
        lineRenderer.enabled = false;
    }

    private IEnumerator shieldDisappear(float disappearTime)
    {
        float timer = disappearTime;
        Vector3 shieldReducedScale = shieldOriginalScale;
        shield.localScale = shieldReducedScale;

        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            shieldReducedScale = shieldOriginalScale * (timer / disappearTime);
            shield.localScale = shieldReducedScale;
            yield return null;
        }
        shield.gameObject.SetActive(false);
    }
}
