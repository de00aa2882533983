/*
 * Moves a satellite of the center turret in a circle and sets off an explosion when the player
 * comes near. Awake offsets the physical parts and the range trigger along local x by
 * distanceFromTurret, so rotating this transform about y carries them around at rotationSpeed
 * degrees per second. A Player entering the trigger slows rotation to a stop, plays a charge
 * effect, spawns a pooled explosion at the parts and speeds back up. disappear, called when the
 * turret dies, stops every coroutine, collapses the model and deactivates the object once its
 * death particles end.
 */
using System.Collections;
using UnityEngine;

public class CenterTurretOrbiter : MonoBehaviour
{
    public float distanceFromTurret;
    public float rotationSpeed;
    public float appearTime;
    public float stopBeforeShootTime;
    public float shootTime;

    public Transform physicalParts;
    public SphereCollider rangeCollider;
    public CenterTurretBody turret;

    public SkinnedMeshRenderer topRenderer;
    public SkinnedMeshRenderer bottomRenderer;

    public ParticleSystem chargeParticle;
    public ParticleSystem topDeathParticle;
    public ParticleSystem bottomDeathPaticle;

    public int explosionDamage;
    public float explosionRange;
    public float explosionDuration;
    public Color explosionRingColor;
    public ExplosionController.ExplosionDamageType explosionType;

    private float originalRotationSpeed;
    private bool move;
    private SoundFXController fxController;

    private void Awake()
    {
        move = false;
        // The inspector speed is kept as the target for every speed ramp.
        originalRotationSpeed = rotationSpeed;
        fxController = GetComponent<SoundFXController>();
        physicalParts.transform.localPosition = (Vector3.right * distanceFromTurret);
		rangeCollider.center = (Vector3.right * distanceFromTurret);
        appear();
    }

    private void FixedUpdate()
    {
        if (move)
        {
            transform.Rotate(0f, rotationSpeed * Time.fixedDeltaTime, 0f);
        }
    }

    public void appear()
    {
        StartCoroutine(appearCorutine(appearTime));
    }

    public void disappear()
    {
        StopAllCoroutines();
        StartCoroutine(disappearCorutine(0.75f));
    }

    private void shoot()
    {
        StartCoroutine(shootCorutine(stopBeforeShootTime, shootTime));
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.CompareTag("Player"))
        {
            shoot();
        }
    }

    private IEnumerator shootCorutine(float stopTime, float shootTime)
    {
        float timer = stopTime;
        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            // Speed falls linearly to zero; with stopTime 1 it is at half after 0.5 s.
            rotationSpeed = timer / stopTime * originalRotationSpeed;
            yield return null;
        }
        chargeParticle.Play();
        fxController.playClip("turretOrbiter_explosion");
        // The explosion comes two thirds into shootTime, and the speed-up starts after the
        // remaining third.
        yield return new WaitForSeconds(shootTime * (2f / 3f));
        ExplosionController explosion = PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>();
        explosion.createExplosion(physicalParts.position, explosionDamage, explosionRange, explosionDuration, explosionRingColor, explosionType);
        yield return new WaitForSeconds(shootTime / 3f);
        timer = 0f;
        while (timer < stopTime)
        {
            timer += Time.deltaTime;
            rotationSpeed = timer / stopTime * originalRotationSpeed;
            yield return null;
        }
    }

    private IEnumerator appearCorutine(float appearTime)
    {
        topRenderer.SetBlendShapeWeight(0, 100f);
        bottomRenderer.SetBlendShapeWeight(0, 100f);
        // The trigger stays off while appearing, so no shot can start yet.
        rangeCollider.enabled = false;
        float timer = appearTime;

        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            topRenderer.SetBlendShapeWeight(0, 100f * (timer / appearTime));
            bottomRenderer.SetBlendShapeWeight(0, 100f * (timer / appearTime));
            yield return null;
        }
        topRenderer.SetBlendShapeWeight(0, 0f);
        bottomRenderer.SetBlendShapeWeight(0, 0f);
        move = true;
        // Rotation begins at zero and reaches full speed over 0.5 s.
        rotationSpeed = 0f;
        rangeCollider.enabled = true;
        timer = 0f;

        while (timer < 0.5f)
        {
            timer += Time.deltaTime;
            rotationSpeed = originalRotationSpeed * (timer / 0.5f);
            yield return null;
        }
        rotationSpeed = originalRotationSpeed;
    }

    private IEnumerator disappearCorutine(float shrinkTime)
    {
        // Full speed is restored, since disappear may have interrupted a slowdown.
        rotationSpeed = originalRotationSpeed;
        rangeCollider.enabled = false;
        float timer = 0f;

        while (timer < shrinkTime)
        {
            timer += Time.deltaTime;
            topRenderer.SetBlendShapeWeight(0, 100f * (timer / shrinkTime));
            bottomRenderer.SetBlendShapeWeight(0, 100f * (timer / shrinkTime));
            yield return null;
        }
        topDeathParticle.Play();
        bottomDeathPaticle.Play();
        topRenderer.enabled = false;
        bottomRenderer.enabled = false;
        // The wait lasts the particle duration plus start lifetime before the orbiter is
        // deactivated.
        yield return new WaitForSeconds(topDeathParticle.duration + topDeathParticle.startLifetime);
        gameObject.SetActive(false);
    }
}
