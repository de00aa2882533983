/*
 * A pickup that calls setUpgradeUp on the collecting player's weapon.
 */
using UnityEngine;

public class UpgradeObject : Collectable {

	protected override void useItem(GameObject player){
		player.GetComponent<PlayerController>().Weapon.setUpgradeUp();
	}
}
