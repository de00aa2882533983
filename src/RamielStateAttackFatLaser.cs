/*
 * Runs the fat-laser attack on the shared RamielController: it swaps the idle shell for the laser
 * shell, keeps the laser points active for a fixed shooting time, then swaps the shells back. One
 * counter, currentShootTime, times both the shooting phase and the wind-down, and it is reset
 * before each of them. While the center shield is inactive, the controller cannot be damaged
 * during the shot and becomes damageable again as the laser shell starts to fade.
 */
using UnityEngine;

public class RamielStateAttackFatLaser : IRamielState {
    private readonly RamielController ramielController;
    /// <summary>
    /// Length of the shooting phase in seconds, counted in updateState.
    /// </summary>
    private float shootTime = 6;
    private float currentShootTime = 0;
    public RamielStateAttackFatLaser(RamielController ramielController) {
        this.ramielController = ramielController;
        this.ramielController.initFatLaser();
    }

    public void preBeginState() {
        if (ramielController.exteriorShellIdle.gameObject.activeInHierarchy) {
            ramielController.disableExteriorShellIdle(ramielController.hologramAppearTime);
        }
        currentShootTime = 0;
    }
    public bool beginState() {
        ramielController.updateShellLaserPoints();
        if (ramielController.IsChagingShape) {
            return true;
        }

        // Any shape change finishes first. The laser shell then appears over twice the hologram
        // appear time, and the phase ends only once that shell is active and no change is running.
        if (!ramielController.exteriorShellLaser.gameObject.activeInHierarchy && !ramielController.IsChagingShape) {
            ramielController.enableExteriorShellLaser(ramielController.hologramAppearTime * 2);
            return true;
        }
        if (ramielController.exteriorShellLaser.gameObject.activeInHierarchy && !ramielController.IsChagingShape) {
            return false;
        }
        return true;
    }
    public void preUpdateState() {
        if (!ramielController.centerShield.gameObject.activeInHierarchy) { ramielController.canBeDamaged = false; }
        ramielController.enableShellLaserPoints(true);
        ramielController.fxController.playClip("ramiel_fatShootAttack");
    }
    public bool updateState() {
        currentShootTime += Time.deltaTime;
        ramielController.updateShellLaserPoints();
        if (currentShootTime > shootTime) {
            return false;
        }
        if (!ramielController.centerShield.gameObject.activeInHierarchy) { ramielController.canBeDamaged = false; }
        return true;
    }
    public void preEndState() {
        ramielController.enableShellLaserPoints(false);
        currentShootTime = 0;
    }
    public bool endState() {
        currentShootTime += Time.deltaTime;
        // The counter was reset in preEndState, so it now measures the wind-down.
        if (currentShootTime > 0.8f && ramielController.exteriorShellLaser.gameObject.activeInHierarchy) {
            if (!ramielController.centerShield.gameObject.activeInHierarchy) { ramielController.canBeDamaged = true; }
            ramielController.disableExteriorShellLaser(ramielController.hologramAppearTime);
        }
        // With a hologramAppearTime of 1, the laser shell starts fading at 0.8 s, and the idle
        // shell is enabled after 1.8 s once both shells are inactive.
        if (currentShootTime > ramielController.hologramAppearTime + 0.8F && !ramielController.exteriorShellLaser.gameObject.activeInHierarchy && !ramielController.exteriorShellIdle.gameObject.activeInHierarchy) {
            ramielController.enableExteriorShellIdle(ramielController.hologramAppearTime);
        }
        // Once the idle shell is back, the phase lasts as long as its shape change.
        if (ramielController.exteriorShellIdle.gameObject.activeInHierarchy) { return ramielController.IsChagingShape; }
        return true;
    }
    public void postEndState() {

    }
}
