/*
 * A pickup that raises the collecting player's maximum energy.
 */
using UnityEngine;

public class MaxEnergyAmplifier : Collectable {

	protected override void useItem(GameObject player){
		player.GetComponent<PlayerController>().increaseEnergyMax();
	}
}
