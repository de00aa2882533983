/*
 * Shows a pyramid shield that grows and then fades in when it wakes. The shield weakens as each of
 * four turrets dies and starts the snake spawner at the first death. Once all four are gone it
 * disables its collider and the spawner, plays the point particles and hides their parents'
 * renderers. It then fades out fully and reports level A complete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinalBossPiramidShield : MonoBehaviour
{
	public float enlargeTime;
	public float appearTime;
	public float dieTime;

	public Transform piramidShield;
	public Renderer piramidShieldRenderer;
	public Collider piramidCollider;
	public ParticleSystem pointParticle1;
	public ParticleSystem pointParticle2;
	public ParticleSystem pointParticle3;
	public ParticleSystem pointParticle4;
	public GameObject snakesSpawner;

	public FinalStage finalStage;

	private readonly string S_STRENGTH = "_Strength";

	private Material piramidShieldMaterial;

	private float originalMaterialStrength;
	private Vector3 originalPiramidSize;
	/// <summary>
	/// Starts at four to match the four turret points; each turretDeath call lowers it by one.
	/// </summary>
	private int turretsAlive = 4;

	private void Awake ()
	{
		snakesSpawner.SetActive (false);
		piramidShieldMaterial = new Material (piramidShieldRenderer.material);
		piramidShieldRenderer.material = piramidShieldMaterial;
		// The strength is read before appearCorutine sets it to zero, so it holds the material's
		// own value rather than the 2 that the appear animation ends at.
		originalMaterialStrength = piramidShieldMaterial.GetFloat (S_STRENGTH);
		originalPiramidSize = piramidShield.localScale;

		appear ();
	}

	public void appear ()
	{
		StartCoroutine (appearCorutine (enlargeTime, appearTime));
	}

	public void disappear(){
		StartCoroutine (disappearCorutine (dieTime));
	}
			
	public void turretDeath ()
	{
		turretsAlive--;

		// The strength scales with the surviving turrets: three left gives 0.875 of the original,
		// zero left gives 0.5.
		piramidShieldMaterial.SetFloat (S_STRENGTH, originalMaterialStrength * (0.5f + turretsAlive / 8f));
		// Any death makes the count drop below four, so the spawner turns on at the first death;
		// the activeSelf check avoids reactivating it.
		if (turretsAlive < 4 && !snakesSpawner.activeSelf) {
			snakesSpawner.SetActive (true);
		}
		if (turretsAlive <= 0) {
			StartCoroutine (disappearCorutine (dieTime));
		}
	}
	// Enlarge Animation
	private IEnumerator appearCorutine (float sizeTime, float appearTime)
	{
		piramidShieldMaterial.SetFloat (S_STRENGTH, 0f);
		float timer = 0f;
		Vector3 aux = Vector3.zero;
		piramidShield.localScale = aux;
		while (timer < sizeTime) {
			timer += Time.deltaTime; 
			aux = originalPiramidSize * (timer / sizeTime);
			piramidShield.localScale = aux;
			yield return null;
		}
		piramidShield.localScale = originalPiramidSize;
		timer = 0f;
		while (timer < appearTime) {
			timer += Time.deltaTime; 
			piramidShieldMaterial.SetFloat (S_STRENGTH, 2*(timer/appearTime));
			yield return null;
		}
		piramidShieldMaterial.SetFloat (S_STRENGTH, 2);
	}

	// Turn off material strength, disable collider and particle turrents' collider.
	// After that, call level A complete.
	private IEnumerator disappearCorutine (float disappearTime)
	{
		float timer = disappearTime;
		// The fade starts from whatever strength the turret deaths left, not from the original
		// value.
		float currentStrength = piramidShieldMaterial.GetFloat (S_STRENGTH); 
		piramidCollider.enabled = false;
		snakesSpawner.SetActive (false);

		// Particles for final stage turret point dying and renderer to false.
		pointParticle1.Play ();
		pointParticle2.Play ();
		pointParticle3.Play ();
		pointParticle4.Play ();
		pointParticle1.transform.parent.gameObject.GetComponent<Renderer>().enabled = false;
		pointParticle2.transform.parent.gameObject.GetComponent<Renderer>().enabled = false;
		pointParticle3.transform.parent.gameObject.GetComponent<Renderer>().enabled = false;
		pointParticle4.transform.parent.gameObject.GetComponent<Renderer>().enabled = false;
		while (timer > 0f) {
			timer -= Time.deltaTime;
			piramidShieldMaterial.SetFloat (S_STRENGTH, currentStrength * (timer / disappearTime));
			yield return null;
		}
		piramidShieldMaterial.SetFloat (S_STRENGTH, 0);

		finalStage.LevelAComplete ();
	}
}
