/*
 * Shrinks the player's dash cooldown by a fraction: an amountPercent of 0.2 turns 1.0 into 0.8.
 */
using UnityEngine;

public class BoostDashCooldwon : Boost
{
    public float amountPercent;
    public override void useBoost()
    {
        IAGlobalController.getPlayerController().dashCoolDown = IAGlobalController.getPlayerController().dashCoolDown - IAGlobalController.getPlayerController().dashCoolDown * amountPercent;
    }
}
