/*
 * A pickup that gives the player a speed increase lasting duration.
 */
using UnityEngine;

public class SpeedObject : Collectable {

	public float speedIncrease;
	public float duration;

	protected override void useItem(GameObject player){
		player.GetComponent<PlayerController>().addExternalSpeedIncrease(speedIncrease, duration);
	}
}
