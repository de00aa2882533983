/*
 * Removes player ammo that touches walls. Solid collisions always kill it, while trigger contacts
 * spare persistent and damage-over-time ammo.
 */
using UnityEngine;

public class WallController : MonoBehaviour {

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag.Equals ("PlayerAmmo")) {
			collision.gameObject.GetComponent<AmmoController> ().kill ();
		}
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag.Equals("PlayerAmmo") && !collider.gameObject.GetComponent<AmmoController>().isPersistent && !collider.gameObject.GetComponent<AmmoController>().doDamageOverTime)
        {
            collider.gameObject.GetComponent<AmmoController>().kill();
        }
    }
}
