/*
 * Applying it sets the game's boost money multiplier to amountPercent.
 */
using UnityEngine;

public class BoostBits : Boost {
    public float amountPercent;

    public override void useBoost()
    {
        GameInfoController.instance.BoostMoneyMultiplier = amountPercent;
    }
}
