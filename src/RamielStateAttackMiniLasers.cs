/*
 * Runs the mini-laser attack on the shared RamielController: it hides the idle shell, shows the
 * laser guns while movement is stopped, and fires a random number of mini lasers. When they
 * finish, it restores the idle shell and hides the guns, then deactivates them in postEndState.
 */
using System;

using UnityEngine;
public class RamielStateAttackMiniLasers : IRamielState {
    private readonly RamielController ramielController;
    private bool isAppearing;
    private bool isDisappearing;

    public RamielStateAttackMiniLasers(RamielController ramielController) {
        this.ramielController = ramielController;

        this.ramielController.initMiniAttackLaser();
    }

    public void preBeginState() {
        if (ramielController.exteriorShellIdle.gameObject.activeInHierarchy) {
            ramielController.disableExteriorShellIdle(ramielController.hologramAppearTime);
        }
    }


    public bool beginState() {

        if (!ramielController.laserGuns.activeInHierarchy && !ramielController.IsChagingShape) {
            ramielController.laserGuns.SetActive(true);
            ramielController.doMove = false;
            ramielController.makeGunsVisble(0.5F);
        }

        // This also waits while the idle shell is still active, so firing cannot start before the
        // shell is gone.
        return ramielController.IsInMaterialCorutine || ramielController.exteriorShellIdle.gameObject.activeInHierarchy;
    }

    public void preUpdateState() {
        // For example, with miniLaserShootCount (2.4, 4.6), rounding gives 2 and 5. The +1 makes 5
        // reachable, because the int overload of Random.Range excludes its upper bound.
        ramielController.fireLasers(UnityEngine.Random.Range(Mathf.RoundToInt(ramielController.miniLaserShootCount.x), Mathf.RoundToInt(ramielController.miniLaserShootCount.y)+1), 1.0F, 0.5F);

    }
    public bool updateState() {
        return ramielController.IsFiringMiniLasers;

    }
    public void preEndState() {
        ramielController.doMove = true;
        ramielController.enableExteriorShellIdle(ramielController.hologramAppearTime);
        ramielController.makeGunsInvisble(0.5F);
    }

    public bool endState() {
        // Holds until the guns' material change ends and the idle shell has finished reshaping.
        return ramielController.IsInMaterialCorutine || (ramielController.exteriorShellIdle.gameObject.activeInHierarchy && ramielController.IsChagingShape);
    }

    public void postEndState() {
        ramielController.laserGuns.SetActive(false);
    }


}
