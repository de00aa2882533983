/*
 * Destroys player ammo that hits the boss shield. Solid collisions kill every piece of player
 * ammo, while trigger contacts spare persistent and damage-over-time ammo. Each kill plays an
 * impact clip from the SoundFXController on this object or a parent.
 */
using UnityEngine;

public class FinalBossShield : MonoBehaviour
{
	SoundFXController fxController;

	private void Awake(){
		fxController = GetComponentInParent<SoundFXController>();
	}
	private void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.tag.Equals ("PlayerAmmo")) {
			collision.gameObject.GetComponent<AmmoController> ().kill ();
			fxController.playClip ("shellTracker_impactClosed", Random.Range (0.9f, 1.1f));
		}
	}

	private void OnTriggerEnter (Collider collider)
	{
		if (collider.gameObject.tag.Equals ("PlayerAmmo") && !collider.gameObject.GetComponent<AmmoController> ().isPersistent && !collider.gameObject.GetComponent<AmmoController>().doDamageOverTime) {
			collider.gameObject.GetComponent<AmmoController> ().kill ();
			fxController.playClip ("shellTracker_impactClosed", Random.Range (0.9f, 1.1f));
		}
	}
}
