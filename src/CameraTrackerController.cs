/*
 * Controls a tracker enemy that morphs into view and dies with an animation, built on
 * EnemyTrakerController's movement. resetStats restores speed, collider and renderer and starts
 * the appear coroutine. die stops the body and runs the death morph, then returns the object to
 * the pool.
 */
using UnityEngine;
using System.Collections;

public class CameraTrackerController : EnemyTrakerController {

	public float appearTime, dieTime;
	public Collider cameraCollider;
	public ParticleSystem deathParticle;

	private float originalSpeed;

	protected override void initStats() {
		damageOnCollision = true;
		// Saved once, so that changes to speed made during play are undone by resetStats.
		originalSpeed = speed;
		base.initStats ();
	}

	protected override void resetStats() {
		base.resetStats ();
		alive = true;
		cameraCollider.enabled = true;
		skinedMeshRenderer.enabled = true;
		skinedMeshRenderer.SetBlendShapeWeight (blendShapeDamageIndex, 0);
		speed = originalSpeed;
		StartCoroutine (appearCorutine(appearTime));
	}

	protected override void die() {
		if (alive) {
			base.die ();
			rigidBody.velocity = Vector3.zero;
			cameraCollider.enabled = false;
			StartCoroutine (dieCorutine (dieTime));
		}
	}

	private IEnumerator dieCorutine(float dieTime) {
		// When the renderer is off-screen, the morph and particles are skipped and the object goes
		// straight back to the pool.
		if (skinedMeshRenderer.isVisible) {
			rigidBody.velocity = dieSpeed.normalized * 2;
			float timer = 0;
			while (timer < dieTime) {
				timer += Time.deltaTime;
				// Shape 0 grows from 0 to 100 over dieTime, and the particle starts once it passes
				// halfway.
				skinedMeshRenderer.SetBlendShapeWeight (0, 100f * (timer / dieTime));
				if (skinedMeshRenderer.GetBlendShapeWeight (0) > 50f && !deathParticle.isPlaying) {
					deathParticle.Play ();
				}
				yield return null;
			}
			while (deathParticle.IsAlive ()) {;
				yield return null;
			}
			skinedMeshRenderer.enabled = false;
		}
		PoolsController.getInstance ().putIntoPool (GetComponent<Poolable> ());
	}

	private IEnumerator appearCorutine(float appearTime) {
		cameraCollider.enabled = false;
		skinedMeshRenderer.SetBlendShapeWeight (0, 100f);
		skinedMeshRenderer.SetBlendShapeWeight (1, 100f);
		// Example: appearTime 2 starts shape 0 at 80 and takes it down to 0 over 0.8 s. After a
		// 0.2 s hold, shape 1 goes from 100 to 0 over 1 s, and only then is the collider switched
		// back on.
		float timer = appearTime / 2 - 0.2f;
		while (timer > 0) {
			timer -= Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (0, 100f * (timer / (appearTime * 0.5f)));
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (0, 0);
		yield return new WaitForSeconds (0.2f);
		timer = appearTime / 2f;
		while (timer > 0) {
			timer -= Time.deltaTime;
			skinedMeshRenderer.SetBlendShapeWeight (1, 100f * (timer / (appearTime / 2)));
			yield return null;
		}
		skinedMeshRenderer.SetBlendShapeWeight (1, 0);
		cameraCollider.enabled = true;
	}
}
