/*
 * Gives the player an external speed increase of amountPercent, passing -1 as the second argument.
 */
using UnityEngine;

public class BoostSpeedUp : Boost
{
    public float amountPercent;

    public override void useBoost()
    {
        IAGlobalController.getPlayerController().addExternalSpeedIncrease(amountPercent, -1f);
    }
}
