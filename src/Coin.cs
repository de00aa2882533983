/*
 * A pickup that adds its value to the collected money.
 */
using UnityEngine;

public class Coin : Collectable {

	public int value;
	private static int valueToDistribute = 100;
	private static int maxCoinsToDistribute = 5;
	
	public ParticleSystem ParticlePickUp{
		get{
			return particlePickUp;
		}
	}

	public int Value{
		get{
			return value;
		}
		set{
			this.value = value;
		}
	}

	protected override void useItem(GameObject player){
		GameInfoController.instance.collectMoney(Value);
	}

	/// <summary>
	/// Runs value/100 + 1 rounds of 1 to 5 coins each and redraws the count in 1..value if it
	/// exceeds value. Every coin except the last gets a random amount that leaves at least 1 for
	/// each later coin, capped at 100, and the last coin takes the rest. For 3, one round might
	/// give 4 coins, which is redrawn to 1..3. Returns null for zero or negative values.
	/// </summary>
	public static int[] getCoinsFromValue(int value){
		if(value > 0){
			int coinsToDistribute = 0;
			int auxValue = value;
			for(int i = 0; i < (value/valueToDistribute)+1; i++){
				coinsToDistribute += Random.Range(1, maxCoinsToDistribute+1);
			}
			if(coinsToDistribute > auxValue){
				coinsToDistribute = Random.Range(1, auxValue+1);
			}
			int[] values = new int[coinsToDistribute];
			for(int i = 0; i < values.Length; i++){
				if(i == values.Length-1){
					values[i] = auxValue;
				}else{
					values[i] = Random.Range(1, auxValue - (values.Length-(i+1)) + 1);
					if(values[i] > valueToDistribute){
						values[i] = valueToDistribute;
					}
					auxValue -= values[i];
				}
			}
			return values;
		}else{
			return null;
		}
	}
}
