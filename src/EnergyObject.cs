/*
 * A pickup that adds energyRefill to the collecting player's current energy.
 */
using UnityEngine;

public class EnergyObject : Collectable {

	public float energyRefill;

	protected override void useItem(GameObject player){
		player.GetComponent<PlayerController>().EnergyNow += energyRefill;
	}
}
