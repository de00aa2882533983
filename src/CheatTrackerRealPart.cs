/*
 * Relays each trigger entry by a PlayerAmmo-tagged object, with its AmmoController, to the linked
 * controller's real-part damage handler.
 */
using UnityEngine;
using System;

public class CheatTrackerRealPart : MonoBehaviour
{
	public CheatTrackerController cheatTracker;

    private void OnTriggerEnter(Collider other) 
	{
		if (other.gameObject.tag.Equals("PlayerAmmo"))
		{
			cheatTracker.realPartCollision(other.gameObject.GetComponent<AmmoController>());
		}
    }
}
