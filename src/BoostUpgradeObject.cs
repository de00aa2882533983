/*
 * Upgrades the player's current weapon once for each unit of amount.
 */
using UnityEngine;

public class BoostUpgradeObject : Boost
{
    public int amount;

    public override void useBoost()
    {
        for (int i = 0; i < amount; i++)
        {
            IAGlobalController.getPlayerController().Weapon.setUpgradeUp();
        }
    }
}
