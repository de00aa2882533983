/*
 * Forwards each trigger hit by a PlayerAmmo-tagged object to the linked controller's fake-part
 * pulse.
 */
using UnityEngine;
using System;

public class CheatTrackerFakePart : MonoBehaviour
{
	public CheatTrackerController cheatTracker;

    private void OnTriggerEnter(Collider other) 
	{
		if (other.gameObject.tag.Equals("PlayerAmmo"))
		{
			cheatTracker.fakePartCollision();
		}
    }
}
