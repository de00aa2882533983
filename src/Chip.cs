/*
 * A pickup that adds its value to the collected chips.
 */
using UnityEngine;

public class Chip : Collectable {

	public int value;

	protected override void useItem(GameObject player){
		GameInfoController.instance.collectChips(value);
	}
}
