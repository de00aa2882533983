/*
 * Stealth-zone trigger handler: each collider tagged Enemy that carries the invisibility interface
 * is told to hide on entering and to reappear on leaving.
 */
using UnityEngine;
using System;

public class StealthStationSZone : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.tag.Equals("Enemy") && other.GetComponent<InvisibilableEnemyInterface>() != null)
			other.GetComponent<InvisibilableEnemyInterface>().makeInvisibleExternal(true);
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag.Equals("Enemy") && other.GetComponent<InvisibilableEnemyInterface>() != null)
			other.GetComponent<InvisibilableEnemyInterface>().makeInvisibleExternal(false);
	}
}
