/*
 * Runs a crystal turret that repeatedly turns its guns by 45 degrees and fires four pooled laser
 * bullets. It also fades out and back in when the base state machine relocates it.
 * shootingCorutine drives the fire cycle, while preMove only raises stopShooting, so a move waits
 * until the current cycle ends. waitShooting then restarts everything in order: disappear, the
 * base move, an appear started by postMove, and a fresh shooting loop. One shared material covers
 * the body and every gun mesh, so each fade and flicker applies to all of them.
 */
using UnityEngine;
using System.Collections;

public class CristalLaserShooter : EnemySemiStaticController
{
    public float rotationTime;
    public AnimationCurve rotationCurve;
    public float shootTime;
    public float waitTime;
    public float appearTime;
    public float disappearTime;
    public Pool laserBulletsPool;
    public Transform laserGuns;
	public Transform center;
	public ParticleSystem dieEffect;
    public ParticleSystem preShootParticle1;
    public ParticleSystem preShootParticle2;
    public ParticleSystem preShootParticle3;
    public ParticleSystem preShootParticle4;


    private bool isRotatingGuns;
    private bool isInShootingCorutine;
    private bool isDisappearing;
    private bool isAppearing;
    private bool stopShooting;
    private Material transparentMaterial;
    private float originalAlpha;
    private Collider[] colliders;

    private SoundFXController fxController;
    protected override void initStats()
    {
        base.initStats();
        // A per-instance copy whose starting _Alpha becomes the full-opacity value used by every
        // fade.
        transparentMaterial = new Material(skinedMeshRenderer.material);
        originalAlpha = transparentMaterial.GetFloat("_Alpha");
        assignTransparentMaterial(transparentMaterial);
        this.damageOnCollision = false;
        // Includes colliders on this object and all its children. They are toggled together on
        // death and on reuse.
        colliders = GetComponentsInChildren<Collider>();

        fxController = GetComponent<SoundFXController>();
    }

    protected override void resetStats()
    {
        base.resetStats();
        this.alive = true;
        isInShootingCorutine = false;
        isRotatingGuns = false;
        isAppearing = false;
        isDisappearing = false;
        stopShooting = false;
        center.gameObject.SetActive(true);
        enableColliders(true);
        transparentMaterial.SetFloat("_Alpha", originalAlpha);
        skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 0f);
        // Shooting starts after a delay equal to appearTime, so the first rotation begins as the
        // fade-in finishes.
        StartCoroutine(appearCorutine(appearTime));
        StartCoroutine(shootingCorutine(appearTime));
    }

    protected override void preMove(){
        // Runs every tick while the state is preMove but does not advance the state. The shooting
        // loop consumes the flag at the end of its current cycle.
        stopShooting = true;
    }

    protected override void postMove(){
        // Reached after the base move. The guard keeps the per-tick calls from starting a second
        // appear.
        if (!isAppearing) {
            StartCoroutine(appearCorutine(appearTime));
        }
    }

    protected override void doDamage(AmmoController ammoInfo){
        base.doDamage(ammoInfo);

        // Skipped on the killing hit, because base.doDamage has already called die and cleared
        // alive.
        if (ammoInfo.getTotalDamage() > 0 && alive) {
            fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
            StartCoroutine(flickerCorutine());
        }
    }

    protected override void die(){
        if (alive) {
            base.die();
            // Also stops the shooting loop, the gun rotation and any pending shot.
            StopAllCoroutines();
            StartCoroutine(dieCorutine(2f));
            fxController.playClip("laserShooter_die");
        }
    }

    IEnumerator shootingCorutine(float initialDelay){
        isInShootingCorutine = true;
        yield return new WaitForSeconds(initialDelay);
        while (alive) {
            // Timing example with rotationTime 2, shootTime 1 and waitTime 0.5. The rotation runs
            // from 0 to 2 s, charge particles start at 1.5 s, the lasers fire at 2.5 s and the
            // next cycle begins at 3 s. The shot therefore comes half a shootTime after the
            // rotation's end.
            StartCoroutine(rotateLaserGuns(rotationTime));
            yield return new WaitForSeconds(rotationTime - shootTime*0.5f);
            StartCoroutine(fireBullet(shootTime));
            yield return new WaitForSeconds(shootTime+waitTime);
            // The stop request is checked only here, after the cycle's shot, so a relocation never
            // cuts a cycle short.
            if (stopShooting) {
                stopShooting = false;
                waitShooting();
                break;
            }
        }
        isInShootingCorutine = false;
    }

    void waitShooting(){
        // Stops this loop along with every other coroutine before handing over to
        // waitShootingCorutine.
        StopAllCoroutines();
        StartCoroutine(waitShootingCorutine());
    }

    IEnumerator waitShootingCorutine(){
        StartCoroutine(disappearCorutine(disappearTime));
        // disappear ends by calling base.preMove, the base move teleports, postMove starts appear,
        // and appear's base.postMove returns the state to stop. Only then does shooting resume,
        // after waitTime.
        while (isDisappearing || isAppearing || changePositionState != ChangePositionState.stop) {
            yield return null;
        }
        stopShooting = false;
        StartCoroutine(shootingCorutine(waitTime));
    }

	IEnumerator dieCorutine(float dieTime){
		center.gameObject.SetActive (false);
        enableColliders(false);
        stopPreShootParticles();
		dieEffect.Play ();
		skinedMeshRenderer.SetBlendShapeWeight (blendShapeDamageIndex, 100f);
		// Alpha starts at half and falls at originalAlpha / dieTime per second, so it reaches zero
		// after half of dieTime. It is set to 0 at the end.
		transparentMaterial.SetFloat ("_Alpha", originalAlpha/2);
		float timer = 0f;
		while (timer < dieTime) {
			timer += Time.deltaTime;
			transparentMaterial.SetFloat ("_Alpha", transparentMaterial.GetFloat("_Alpha") - originalAlpha / dieTime * Time.deltaTime);
			yield return null;
		}
		transparentMaterial.SetFloat ("_Alpha", 0f);
		yield return new WaitForSeconds (dieEffect.duration - dieTime);
		PoolsController.getInstance ().putIntoPool (GetComponent<Poolable> ());
	}

    IEnumerator fireBullet(float shootTime){
        playPreShootParticles();
        // Charge particles run for two thirds of shootTime, and the lasers fire one third later.
        yield return new WaitForSeconds(shootTime*2f/3f);
        stopPreShootParticles();
        yield return new WaitForSeconds(shootTime/3f);
        shootLasers();
    }

    IEnumerator rotateLaserGuns(float rotateTime){
        isRotatingGuns = true;
        float timer = 0f;
        Quaternion originalRot = laserGuns.rotation;

        float aux = 0f;

        // The first phase turns up to 47 degrees within 80% of rotateTime, at 47 / (0.8 ·
        // rotateTime) degrees per second scaled by rotationCurve. The second phase turns back
        // toward 45.
        float compare = originalRot.eulerAngles.y + 47f;
        while (timer < rotateTime*4f/5f && laserGuns.rotation.eulerAngles.y < compare) {
            timer += Time.deltaTime;
            aux = laserGuns.rotation.eulerAngles.y + (47f / (rotateTime*0.8f)) * rotationCurve.Evaluate(timer/rotateTime) * Time.deltaTime;
            // eulerAngles.y stays within 0..360, so when aux wraps, both it and compare drop by
            // 360. Starting at 330, compare is 377. At aux 361 they become 1 and 17, and the loop
            // still stops at 17.
            if (aux > 360f) {
                aux -= 360f;
                compare -= 360f;
            }
            laserGuns.rotation = Quaternion.Euler(0, aux, 0);
            yield return null;
        }

        compare = originalRot.eulerAngles.y + 45f;
        // Normalized to 0..360 like eulerAngles.y, so a start of 330 gives a target of 15.
        compare = compare >= 360f ? compare - 360f : compare;
        while (timer < rotateTime && laserGuns.rotation.eulerAngles.y > compare) {
            timer += Time.deltaTime;
            aux = laserGuns.rotation.eulerAngles.y - (4f / (rotateTime * 0.2f)) * rotationCurve.Evaluate(timer / rotateTime) * Time.deltaTime;            
            if (aux > 360f) {
                aux -= 360f;
                compare -= 360f;
            }
            laserGuns.rotation = Quaternion.Euler(0, aux, 0);
            yield return null;
        }
        // Snaps to exactly 45 degrees past the start, so each cycle advances the guns by 45
        // regardless of frame timing.
        laserGuns.rotation = Quaternion.Euler(0, originalRot.eulerAngles.y + 45f, 0);
        isRotatingGuns = false;
    }

    IEnumerator flickerCorutine(){
        if (!isDisappearing && !isAppearing) {
            transparentMaterial.SetFloat("_Alpha", 0.1f);
            yield return new WaitForSeconds(0.05f);
            transparentMaterial.SetFloat("_Alpha", originalAlpha);
            yield return null;
            transparentMaterial.SetFloat("_Alpha", 0.1f);
            yield return null;
            transparentMaterial.SetFloat("_Alpha", originalAlpha);
        }
    }

    IEnumerator appearCorutine(float appearTime){
        this.isAppearing = true;
        transparentMaterial.SetFloat("_Alpha", 0f);
        center.localScale = Vector3.zero;

        fxController.playClip("laserShooter_appear");

        float timer = 0f;
        while (timer < appearTime) {
            timer += Time.deltaTime;
            transparentMaterial.SetFloat("_Alpha", transparentMaterial.GetFloat("_Alpha") + originalAlpha / appearTime * Time.deltaTime);
            // The center grows from 0 to 1 as alpha climbs from 0 to originalAlpha, both over
            // appearTime.
            center.localScale += Vector3.one * (1 / appearTime * Time.deltaTime);
            yield return null;
        }
        center.localScale = Vector3.one;
        transparentMaterial.SetFloat("_Alpha", originalAlpha);

        this.isAppearing = false;
        // Returns the base state to stop, which ends the relocation.
        base.postMove();
    }

    IEnumerator disappearCorutine(float disappearTime){
        this.isDisappearing = true;
        transparentMaterial.SetFloat("_Alpha", originalAlpha);
        center.localScale = Vector3.one;
        float timer = 0f;
        while (timer < disappearTime) {
            timer += Time.deltaTime;
            transparentMaterial.SetFloat("_Alpha", transparentMaterial.GetFloat("_Alpha") - originalAlpha / disappearTime * Time.deltaTime);
            center.localScale -= Vector3.one * (1 / disappearTime * Time.deltaTime);
            yield return null;
        }
        center.localScale = Vector3.zero;
        transparentMaterial.SetFloat("_Alpha", 0f);
        this.isDisappearing = false;
        base.preMove();
    }

    void playPreShootParticles(){
        preShootParticle1.Play();
        preShootParticle2.Play();
        preShootParticle3.Play();
        preShootParticle4.Play();
    }

    void stopPreShootParticles(){
        preShootParticle1.Stop();
        preShootParticle2.Stop();
        preShootParticle3.Stop();
        preShootParticle4.Stop();
    }

    void shootLasers(){
        LaserBullet laser = laserBulletsPool.getObjectFromPool(PoolableEnum.LaserBullet).GetComponent<LaserBullet>();
        // Each laser starts at a charge particle's position and takes the rotation of that
        // particle's parent.
        laser.fireBullet(preShootParticle1.transform.position, preShootParticle1.transform.parent.transform.rotation, laserBulletsPool);
        // Unparented so the laser no longer follows the guns as they turn.
        laser.transform.SetParent(null);
        laser = laserBulletsPool.getObjectFromPool(PoolableEnum.LaserBullet).GetComponent<LaserBullet>();
        laser.fireBullet(preShootParticle2.transform.position, preShootParticle2.transform.parent.transform.rotation, laserBulletsPool);
        laser.transform.SetParent(null);
        laser = laserBulletsPool.getObjectFromPool(PoolableEnum.LaserBullet).GetComponent<LaserBullet>();
        laser.fireBullet(preShootParticle3.transform.position, preShootParticle3.transform.parent.transform.rotation, laserBulletsPool);
        laser.transform.SetParent(null);
        laser = laserBulletsPool.getObjectFromPool(PoolableEnum.LaserBullet).GetComponent<LaserBullet>();
        laser.fireBullet(preShootParticle4.transform.position, preShootParticle4.transform.parent.transform.rotation, laserBulletsPool);
        laser.transform.SetParent(null);

        fxController.playClip("laserShooter_shoot");
    }

    private void assignTransparentMaterial(Material material)
    {
        // The body and all gun meshes share this one material, so a single SetFloat fades them
        // together.
        skinedMeshRenderer.material = material;
        MeshRenderer[] rList = laserGuns.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < rList.Length; i++)
        {
            rList[i].material = material;
        }
    }

    void enableColliders(bool enable){
        for (int i = 0; i < colliders.Length; i++) {
            colliders[i].enabled = enable;
        }
    }
}
