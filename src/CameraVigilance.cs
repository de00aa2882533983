/*
 * Runs a security-camera enemy that grows in, sweeps its yaw back and forth around its starting
 * heading, and on seeing the player stops sweeping, spawns two box spawners, turns toward the
 * target and fires pooled bullets until it dies. The rotate flag is shared state: the sweep
 * coroutines continue only while it is true, and calculateIA tracks the target only after
 * turnOffLightView has cleared it. Blend shape 1 shows the light going out, and blend shape 2 is
 * first the lit state and then the charge indicator for each shot. On death it hides the model,
 * marks its boxes not alive and, once the death particles finish, passes itself to the callback
 * given to onSpawn.
 */
using System.Collections;
using UnityEngine;

public class CameraVigilance : EnemyController
{
    public float rotationAngle;
    public float rotationSpeed;
    public float waitTimeBetweenRotation;
    public float lookSmooth;
    public float shootTime;
    public float timeBetweenShoots;

    public AnimationCurve rotationSmoothCurve;

    public Pool boxesPool;
    public Pool bulletsPool;

    public Transform point1;
    public Transform point2;

    public SpriteRenderer spriteRenderer;
    public Collider bodyCollider;
    public Collider viewCollider;

    public ParticleSystem dieParticle;

    private Vector3 dieSpeed;

    private float originalYRotation;
    /// <summary>
    /// Sweep limits in [0,360), recomputed on every reset from originalYRotation plus or minus
    /// rotationAngle.
    /// </summary>
    private float minRotationAngle;
    private float maxRotationAngle;

    /// <summary>
    /// True while sweeping; clearing it ends the sweep coroutines and lets calculateIA start
    /// tracking.
    /// </summary>
    private bool rotate;

    private CameraTrackerSpawnerBox spawnerBox1;
    private CameraTrackerSpawnerBox spawnerBox2;

    /// <summary>
    /// Set by onSpawn and invoked after the death particles finish; null when spawned through the
    /// parameterless overload.
    /// </summary>
    private System.Action<CameraVigilance> callback;
    private SoundFXController fxController;

    protected override void initStats()
    {
        base.initStats();
        fxController = GetComponent<SoundFXController>();
        originalYRotation = transform.rotation.eulerAngles.y;
    }

    protected override void resetStats()
    {
        base.resetStats();
        dieSpeed = Vector3.zero;
        viewCollider.enabled = false;
        bodyCollider.enabled = true;
        skinedMeshRenderer.enabled = true;
        // Example: original yaw 10 and rotationAngle 45 give min 325 and max 55.
        minRotationAngle = clampAngle(originalYRotation - rotationAngle);
        maxRotationAngle = clampAngle(originalYRotation + rotationAngle);
        // Shape 1 at 0 and shape 2 at 100 are the lit starting state that turnOffLightView swaps.
        skinedMeshRenderer.SetBlendShapeWeight(1, 0f);
        skinedMeshRenderer.SetBlendShapeWeight(2, 100f);
    }

    public override void onSpawn()
    {
        onSpawn(null);
    }

    public void onSpawn(System.Action<CameraVigilance> callback)
    {
        base.onSpawn();
        StartCoroutine(appearCorutine(0.5f));
        // Stored after the appear coroutine starts; it is read only at the end of dieCorutine.
        this.callback = callback;
    }

    private void FixedUpdate()
    {
        if (alive)
        {
            calculateIA();
        }
    }

    protected override void calculateIA()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so with lookSmooth 5 and a 0.02 s
        // step each call closes about a tenth of the remaining angle.
        if (!rotate && IAGlobalController.targetTransform != null)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation,
                                        Quaternion.LookRotation(IAGlobalController.targetTransform.position - transform.position),
                                        lookSmooth * Time.deltaTime);
        }
    }

    //Metodo que devolvera el daño al objeto con el que choco.
    protected override void doDamage(AmmoController ammoInfo)
    {
        // Life is reduced before the base call, so the death check and hit sound see the new
        // value.
        life -= ammoInfo.getTotalDamage();
        if (life <= 0)
        {
            dieSpeed = ammoInfo.OriginalSpeed;
            die();
        }
        else if (ammoInfo.getTotalDamage() > 0 && life > 0)
        {
            // Only non-lethal hits with positive damage play the hit clip, with a random value
            // between 0.8 and 1.1.
            fxController.playClip("enemyHit1", UnityEngine.Random.Range(0.8f, 1.1f));
        }
        base.doDamage(ammoInfo);
    }

    protected override void doDamageExplosion(ExplosionController explosion)
    {
        life -= explosion.damage;
        if (life <= 0)
        {
            dieSpeed = transform.position - explosion.transform.position;
            die();
        }
        else if (explosion.damage > 0 && life > 0)
        {
            fxController.playClip("enemyHit1", UnityEngine.Random.Range(0.8f, 1.1f));
        }
        base.doDamageExplosion(explosion);
    }

    public void playerEnteredView()
    {
        fxController.playClip("vigilanceCamera_detect");
        // Shooting starts alongside the light fade, and its first shot begins no sooner than 0.5 s
        // later.
        StartCoroutine(turnOffLightView(0.4f));
        StartCoroutine(shootCorutine(shootTime));
    }

    protected override void die()
    {
        if (alive)
        {
            fxController.playClip("vigilanceCamera_death");
            base.die();
            StartCoroutine(dieCorutine());
        }
    }

    private void spawnBoxes()
    {
        if (boxesPool != null)
        {
            // Both boxes come from the same pool, get it as PoolToReturn, and take point1 and
            // point2's position and rotation before onSpawn.
            spawnerBox1 = boxesPool.getObjectFromPool(PoolableEnum.CameraBoxSpawner).GetComponent<CameraTrackerSpawnerBox>();
            spawnerBox2 = boxesPool.getObjectFromPool(PoolableEnum.CameraBoxSpawner).GetComponent<CameraTrackerSpawnerBox>();
			spawnerBox1.PoolToReturn = boxesPool;
			spawnerBox1.transform.position = point1.position;
            spawnerBox1.MaxPlayerDistance = 220f;
            spawnerBox1.spawnLookingAtplayer = false;
            spawnerBox1.transform.rotation = point1.rotation;
            spawnerBox1.onSpawn();
			spawnerBox2.PoolToReturn = boxesPool;
			spawnerBox2.transform.position = point2.position;
            spawnerBox2.MaxPlayerDistance = 220f;
            spawnerBox2.spawnLookingAtplayer = false;
            spawnerBox2.transform.rotation = point2.rotation;
            spawnerBox2.onSpawn();
        }
    }

    //Metodo para devolver un angulo entre [0,360].
    private float clampAngle(float angle)
    {
        // Example: -35 becomes 325; Mathf.Repeat also wraps 400 to 40.
        while (angle < 0f)
        {
            angle += 360f;
        }
        return Mathf.Repeat(angle, 360);
    }

    //Metodo que compara dos angulos basandose en la distancia a nuestro angulo original, con el objetivo de saber si b es mas o menos optimo que a
    private bool compareAngles(float a, float b)
    {
        // Mathf.DeltaAngle gives a signed difference in [-180,180], so this is true when a lies
        // further in the positive direction from originalYRotation than b.
        return Mathf.DeltaAngle(a, originalYRotation) < Mathf.DeltaAngle(b, originalYRotation);
    }

    //Corutina que realiza la aparicion del modelo
    private IEnumerator appearCorutine(float appearTime)
    {
        spriteRenderer.enabled = true;
        Color color = spriteRenderer.color;
        // Scale and sprite alpha grow linearly from zero; with appearTime 0.5, after 0.25 s both
        // are at half.
        Vector3 originalSize = skinedMeshRenderer.transform.localScale;
        Vector3 auxVector3 = Vector3.zero;
        skinedMeshRenderer.transform.localScale = auxVector3;
        Vector3 memoryCacheVector = auxVector3;

        float timer = 0f;
        while (timer < appearTime)
        {
            timer += Time.deltaTime;
            color.a = timer / appearTime;
            spriteRenderer.color = color;

            memoryCacheVector.x = originalSize.x * (timer / appearTime);
            memoryCacheVector.y = originalSize.y * (timer / appearTime);
            memoryCacheVector.z = originalSize.z * (timer / appearTime);
            skinedMeshRenderer.transform.localScale = memoryCacheVector;
            yield return null;
        }
        // The last frame can overshoot appearTime, so the exact original scale is restored.
        skinedMeshRenderer.transform.localScale = originalSize;
        // The camera becomes alive only now, so FixedUpdate and the shooting loop stay idle during
        // the appearance.
        alive = true;
        rotate = true;
        viewCollider.enabled = true;
        // A random delay of up to 0.5 s and a random first direction keep cameras spawned together
        // from sweeping in step.
        yield return new WaitForSeconds(Random.Range(0f, 0.5f));
        if (Random.value < 0.5f)
        {
            StartCoroutine(rotateLeft(waitTimeBetweenRotation));
        }
        else
        {
            StartCoroutine(rotateRight(waitTimeBetweenRotation));
        }
    }

    //Corutina que rota la camara hasta su maximo a la izquierda y despues llama a la corutina para rotar en sentido contrario
    private IEnumerator rotateLeft(float waitTime)
    {
        // Turns in the positive direction until the yaw reaches maxRotationAngle; a cleared rotate
        // ends the loop and blocks the next leg.
        while (compareAngles(maxRotationAngle, transform.rotation.eulerAngles.y) && rotate)
        {
            // The curve input is the remaining angle to max over rotationAngle: with rotationAngle
            // 45 it is 2 at min, 1 at the original heading and near 0 at max.
            transform.Rotate(0f, rotationSpeed * Time.deltaTime * rotationSmoothCurve.Evaluate(Mathf.DeltaAngle(transform.rotation.eulerAngles.y, maxRotationAngle) / rotationAngle), 0f);
            yield return null;
        }
        yield return new WaitForSeconds(waitTime);
        if (rotate)
        {
            StartCoroutine(rotateRight(waitTime));
        }
    }

    //Corutina que rota la camara hasta su maximo a la derecha y despues llama a la corutina para rotar en sentido contrario
    private IEnumerator rotateRight(float waitTime)
    {
        // Mirror of rotateLeft: turns in the negative direction until minRotationAngle, with the
        // remaining angle to min as the curve input.
        while (compareAngles(transform.rotation.eulerAngles.y, minRotationAngle) && rotate)
        {
            transform.Rotate(0f, -rotationSpeed * Time.deltaTime * rotationSmoothCurve.Evaluate(Mathf.DeltaAngle(minRotationAngle, transform.rotation.eulerAngles.y) / rotationAngle), 0f);
            yield return null;
        }
        yield return new WaitForSeconds(waitTime);
        if (rotate)
        {
            StartCoroutine(rotateLeft(waitTime));
        }
    }

    //Corutina que desactiva el pilotito de la camara
    private IEnumerator turnOffLightView(float time)
    {
        if (alive)
        {
            spawnBoxes();
        }
        Color color = spriteRenderer.color;
        // Disabling the view collider keeps it from reporting the player again.
        viewCollider.enabled = false;
        float timer = time;

        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            color.a = timer / time;
            spriteRenderer.color = color;

            // Shape 1 rises from 0 to 100 while shape 2 and alpha fall to zero; with time 0.4,
            // both shapes are 50 at 0.2 s.
            skinedMeshRenderer.SetBlendShapeWeight(1, 100 * ((time - timer) / time));
            skinedMeshRenderer.SetBlendShapeWeight(2, 100 * timer / time);
            // The sweep stops halfway through the fade, handing rotation to calculateIA.
            if (rotate && skinedMeshRenderer.GetBlendShapeWeight(1) > 50f)
            {
                rotate = false;
            }
            yield return null;
        }
        skinedMeshRenderer.SetBlendShapeWeight(1, 100f);
        spriteRenderer.enabled = false;
    }

    //Corutina que dispara infinitamente con un parametro de tiempo de preparacion de cada disparo
    private System.Collections.IEnumerator shootCorutine(float shootTime)
    {
        float nextShoot = Time.fixedTime + 0.5f;
        while (alive)
        {
            if (nextShoot < Time.fixedTime)
            {
                // The interval counts from the start of each charge: shootTime 1 and
                // timeBetweenShoots 2 give a 0.7 s charge, the shot, a 0.3 s release, and the next
                // charge 2 s after this one began.
                nextShoot = Time.fixedTime + timeBetweenShoots;
                float timer = 0f;
                float time = shootTime * 0.7f;

                while (timer < time)
                {
                    timer += Time.deltaTime;
                    skinedMeshRenderer.SetBlendShapeWeight(2, 100 * timer / time);
                    yield return null;
                }
                // Dying during the charge cancels the shot.
                if (!alive)
                {
                    break;
                }

                //Disparar
                BulletMachineGunBoss bullet = bulletsPool.getObjectFromPool(PoolableEnum.BulletMachineGunBoss).GetComponent<BulletMachineGunBoss>();
                bullet.gameObject.SetActive(true);
                bullet.transform.SetParent(null);
                fxController.playClip("vigilanceCamera_shoot");
                // The bullet leaves from the view collider's parent position, with this transform
                // and the pool passed along.
                bullet.fireBullet(viewCollider.transform.parent.transform.position, this.transform, bulletsPool);

                time = shootTime * 0.3f;
                timer = time;
                while (timer > 0f)
                {
                    timer -= Time.deltaTime;
                    skinedMeshRenderer.SetBlendShapeWeight(2, 100 * timer / time);
                    yield return null;
                }
                skinedMeshRenderer.SetBlendShapeWeight(2, 0f);
            }
            yield return null;
        }
    }

    //Corutina que realizara la parte grafica de la muerte del enemigo
    private IEnumerator dieCorutine()
    {
        bodyCollider.enabled = false;
        // A camera killed before detecting anyone still has its light on, so it is faded here in
        // 0.25 s.
        if (rotate)
        {
            StartCoroutine(turnOffLightView(0.25f));
        }
        // Boxes exist only if detection happened; otherwise these fields are null.
        if (spawnerBox1 != null && spawnerBox1.Alive)
        {
            spawnerBox1.Alive = false;
        }
        if (spawnerBox2 != null && spawnerBox2.Alive)
        {
            spawnerBox2.Alive = false;
        }
        dieParticle.Play();
        // The mesh vanishes 0.2 s into the effect, and the callback waits until the particles
        // stop.
        yield return new WaitForSeconds(0.2f);
        skinedMeshRenderer.enabled = false;
        yield return new WaitWhile(() => dieParticle.isPlaying);
        if (callback != null)
        {
            callback.Invoke(this);
        }
        yield return null;
    }
}
