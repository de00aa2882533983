/*
 * Makes an object stop player ammo without taking damage: a collision kills ammo unless it is
 * persistent, and a trigger contact kills any player ammo.
 */
using UnityEngine;

public class InmortalEntity : MonoBehaviour {

	AmmoController ammoInfo;


	// Unity Functions

	void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag.Equals("PlayerAmmo"))
		{
			ammoInfo = collision.gameObject.GetComponent<AmmoController>();
			if (!ammoInfo.isPersistent) {
				ammoInfo.kill ();
			}
		}
	}

	void OnCollisionStay (Collision collision){}

	void OnTriggerEnter (Collider other)
	{
		if (other.gameObject.tag.Equals("PlayerAmmo"))
		{
			other.gameObject.GetComponent<AmmoController>().kill();
		}
	}

	void OnTriggerStay (Collider other){}
}
