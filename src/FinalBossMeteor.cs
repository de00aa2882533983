using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalBossMeteor : MonoBehaviour
{
	public float dropTime;
	public float disappearTime;

	public Transform meteorOriginalPosition;
	public SkinnedMeshRenderer aimPlaneRender;
	public MeshRenderer meteorRender;
	public ParticleSystem impactParticle;

	private Material meteorMaterial;

	private void Awake(){
		// A per-instance copy of the material is made so that changing alpha fades only this
		// meteor.
		meteorMaterial = new Material (meteorRender.material);
		meteorRender.material = meteorMaterial;
	}

	private void OnEnable ()
	{
		meteorRender.transform.position = meteorOriginalPosition.position;
		aimPlaneRender.enabled = true;
		transform.rotation = Quaternion.Euler (0, Random.Range (0, 360), 0);
		meteorRender.transform.rotation = Random.rotation;

		// Alpha starts at 0 so the meteor fades in as it falls.
		meteorMaterial.SetFloat ("_Alpha", 0f);

		StartCoroutine (dropMeteor (dropTime));
	}

	// Falling animation (appear shadow plane growing, and falling metoer which approaches to the shadow).
	private IEnumerator dropMeteor (float dropTime)
	{
		aimPlaneRender.SetBlendShapeWeight (0, 100);
		float timer = 0f;
		while (timer < dropTime) {
			timer += Time.deltaTime;
			meteorMaterial.SetFloat ("_Alpha", timer / dropTime);
			aimPlaneRender.SetBlendShapeWeight (0, 100 * ((dropTime - timer) / dropTime));
			// The meteor moves from its original position to the aim plane during dropTime.
			meteorRender.transform.position = Vector3.Lerp (meteorOriginalPosition.transform.position, aimPlaneRender.transform.position, timer / dropTime); 
			yield return null;
		}

		impactParticle.Play ();
		meteorMaterial.SetFloat ("_Alpha", 1f);
		aimPlaneRender.SetBlendShapeWeight (0, 0);
		aimPlaneRender.enabled = false;

		// This waits one frame before the fade starts.
		yield return null;
		StartCoroutine (disappear (disappearTime));
	}

	// Disappear animation, where the meteor material becomes invisible, and when impact particle is not playing, disable this game object.
	private IEnumerator disappear (float disappearTime)
	{
		float timer = disappearTime;
		while (timer > 0f) {
			timer -= Time.deltaTime; 
			meteorMaterial.SetFloat ("_Alpha", timer / disappearTime);
			yield return null;
		}
		// The object deactivates only after the impact particles finish, since deactivating would
		// cut them off.
		yield return new WaitWhile (() => impactParticle.isPlaying);

		gameObject.SetActive (false);
	}
}
