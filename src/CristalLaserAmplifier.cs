/*
 * Drives a crystal enemy that fades out before it relocates, fades back in afterwards, and tells
 * laser trackers when they enter or leave its range. The base state machine calls preMove and
 * postMove on every physics tick while in those states. The isDispappearing and isAppearing flags
 * therefore keep only one disappear or appear coroutine running. Each coroutine advances the base
 * state only when its animation ends. Death stops every running animation, fades the body out and
 * returns the object to the pool after the death effect.
 */
using UnityEngine;
using System.Collections;

public class CristalLaserAmplifier : EnemySemiStaticController {

	public ParticleSystem appearEffect;
	public ParticleSystem dieEffect;
	public Renderer centerRenderer;
	public GameObject attractRange;
	public ParticleSystem attractRangeParticle;
    public Collider centerCollider;
    private bool isAppearing;
    private bool isDispappearing;
    private Material exteriorMaterial;
    private float originalAlpha;

    private SoundFXController fxController;

    protected override void initStats () {
		base.initStats ();
        fxController = GetComponent<SoundFXController>();
        // A per-instance copy of the material, so alpha changes on this enemy do not affect others
        // that share the original.
        exteriorMaterial = new Material(skinedMeshRenderer.material);
        originalAlpha = 1f;
	}

	protected override void resetStats () {
        base.resetStats();
		alive=true;
		// Reassigned each time the object is reused from the pool. Alpha starts at 0 and the
		// center at zero scale so that appear can grow them from nothing.
		skinedMeshRenderer.material = exteriorMaterial;
        exteriorMaterial.SetFloat("_Alpha", 0f);
        centerRenderer.transform.localScale = Vector3.zero;
        // Re-enabled here because dieCorutine disables it.
        centerCollider.enabled = true;
		skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex,0f);
        isAppearing = false;
        isDispappearing = false;
        StartCoroutine(appear(0.4f));
	}

	protected override void collisionWithOther(GameObject other){
		base.collisionWithOther (other);
		// Exact type match, so a subclass of LaserTracker is not picked up.
		if (other.GetComponent<EnemyController>() != null && other.GetComponent<EnemyController>().GetType() == typeof(LaserTracker)) {
			other.GetComponent<EnemyController>().GetComponent<LaserTracker>().enterCristalRange(transform);
		}
	}

    protected override void doDamage(AmmoController ammoInfo){
        base.doDamage(ammoInfo);

        // base.doDamage may already have called die and cleared alive, so the killing hit skips
        // the hit sound and the flicker.
        if (ammoInfo.getTotalDamage() > 0 && alive) {
            fxController.playClip("enemyHit1", Random.Range(0.8f, 1.1f));
            StartCoroutine(flickerCorutine());
        }
    }

	void OnTriggerExit(Collider other){
		if (other.GetComponent<EnemyController>() != null && other.GetComponent<EnemyController>().GetType() == typeof(LaserTracker)) {
			other.GetComponent<EnemyController>().GetComponent<LaserTracker>().exitCristalRange();
		}
	}
    
    protected override void preMove(){
        // Runs every tick while the state is preMove. disappear sets isDispappearing before its
        // first yield, so later ticks start nothing until it finishes and calls base.preMove.
        if (!isDispappearing) {
            StartCoroutine(disappear(0.4f));
        }
    }

    protected override void postMove(){
        if (!isAppearing) {
            StartCoroutine(appear(0.4f));
        }
    }

    protected override void die(){
        if (alive) {
            base.die();
            fxController.playClip("laserAmplifier_die");
            // Stops appear, disappear and flicker so that none of them writes alpha or scale
            // during the death fade.
            StopAllCoroutines();
            StartCoroutine(dieCorutine(2f));
        }
    }

    IEnumerator appear(float appearTime){
        // Waits for a running disappear to finish so the two do not fight over alpha and the
        // center's scale.
        while (isDispappearing) {
            yield return null;
        }

        fxController.playClip("laserAmplifier_appear");

        isAppearing = true;
        attractRange.transform.localScale = Vector3.zero;
        appearEffect.playbackSpeed = 1f;
        appearEffect.Play();
        // The two frames let the effect emit before its particle count is read. The loop then
        // waits until the count drops to 16 or fewer.
        yield return null;
        yield return null;
        while (appearEffect.particleCount > 16) {
            yield return null;
        }
        centerRenderer.transform.localScale = Vector3.zero;
        centerRenderer.enabled = true;
        float timer = 0f;
        Vector3 aux;
        while (timer < 0.2f) {
            timer += Time.deltaTime;
            // The center grows at 5 units per second for 0.2 s, reaching roughly 1, and is then
            // set to exactly one.
            aux = centerRenderer.transform.localScale + Vector3.one * 5f * Time.deltaTime;
            centerRenderer.transform.localScale = aux;
            yield return null;
        }
        centerRenderer.transform.localScale = Vector3.one;

        timer = 0f;
        while (timer < appearTime) {
            timer += Time.deltaTime;
            // Alpha climbs at originalAlpha / appearTime per second. With 1 and 0.4 that is 2.5
            // per second, reaching 1 after 0.4 s.
            exteriorMaterial.SetFloat("_Alpha", exteriorMaterial.GetFloat("_Alpha") + (originalAlpha / appearTime) * Time.deltaTime);
            yield return null;
        }
        exteriorMaterial.SetFloat("_Alpha", originalAlpha);

        attractRangeParticle.Play();
        attractRange.transform.localScale = Vector3.one;

        isAppearing = false;
        base.postMove();
    }

    IEnumerator disappear(float disappearTime){
        isDispappearing = true;

        // The range is shrunk away first. The exterior then fades over half the time, and the
        // center shrinks over the other half.
        attractRange.transform.localScale = Vector3.zero;
        float timer = 0f;
        while (timer < disappearTime/2f) {
            timer += Time.deltaTime;
            exteriorMaterial.SetFloat("_Alpha", exteriorMaterial.GetFloat("_Alpha") - (originalAlpha / (disappearTime/2f)) * Time.deltaTime);
            yield return null;
        }
        exteriorMaterial.SetFloat("_Alpha", 0f);
        timer = 0f;
        Vector3 aux = Vector3.one;
        while (timer < disappearTime/2f) {
            timer += Time.deltaTime;
            // The center shrinks at 1 / (disappearTime / 2) per second. With 0.4 that is 5 per
            // second, taking a scale of 1 to 0 in 0.2 s.
            aux = centerRenderer.transform.localScale - Vector3.one * (1f/(disappearTime/2f)) * Time.deltaTime;
            centerRenderer.transform.localScale = aux;
            yield return null;
        }
        centerRenderer.enabled = false;
        centerRenderer.transform.localScale = Vector3.zero;

        isDispappearing = false;
        base.preMove();
    }

    IEnumerator flickerCorutine(){
        // Skipped during appear or disappear, whose ramps build on the current alpha and would be
        // thrown off by it.
        if (!isDispappearing && !isAppearing) {
            exteriorMaterial.SetFloat("_Alpha", 0.1f);
            yield return new WaitForSeconds(0.05f);
            exteriorMaterial.SetFloat("_Alpha", originalAlpha);
            yield return null;
            exteriorMaterial.SetFloat("_Alpha", 0.1f);
            yield return null;
            exteriorMaterial.SetFloat("_Alpha", originalAlpha);
        }
    }

    IEnumerator dieCorutine(float dieTime){
        centerRenderer.enabled = false;
        centerCollider.enabled = false;
        attractRange.transform.localScale = Vector3.zero;
        attractRangeParticle.Stop();
        dieEffect.Play();
        skinedMeshRenderer.SetBlendShapeWeight(blendShapeDamageIndex, 100f);
        exteriorMaterial.SetFloat("_Alpha", originalAlpha);
        float timer = 0f;
        while (timer < dieTime) {
            timer += Time.deltaTime;
            exteriorMaterial.SetFloat("_Alpha", exteriorMaterial.GetFloat("_Alpha") - (originalAlpha / dieTime) * Time.deltaTime);
            yield return null;
        }
        exteriorMaterial.SetFloat("_Alpha", 0f);
        // Waits out the rest of the death effect. With a 3 s effect and a dieTime of 2, it waits
        // one more second before returning to the pool.
        yield return new WaitForSeconds(dieEffect.duration-dieTime);
        PoolsController.getInstance().putIntoPool(GetComponent<Poolable>());
    }
}
