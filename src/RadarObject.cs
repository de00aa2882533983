using UnityEngine;

public class RadarObject : Collectable {

	public float duration;

	/// <summary>
	/// Turns on the player's radar for duration.
	/// </summary>
	protected override void useItem(GameObject player){
		player.GetComponent<PlayerController>().activateRadar(duration);
	}
}
