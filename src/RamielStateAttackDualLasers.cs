/// <summary>
/// Runs the dual-laser attack through the shared RamielController: it switches to the idle shell if
/// needed, stops movement and opens the idle shield, fires one dual laser once the shield is open,
/// then closes the shield. Each bool phase method reports true while its transition is still
/// running.
/// </summary>
public class RamielStateAttackDualLasers : IRamielState {
    private readonly RamielController ramielController;

    public RamielStateAttackDualLasers(RamielController ramielController) {
        this.ramielController = ramielController;
    }

    public void preBeginState() {
        ramielController.fxController.playClip("ramiel_dualLaser");
        if (!ramielController.exteriorShellIdle.gameObject.activeInHierarchy) {
            if (ramielController.exteriorShellLaser.gameObject.activeInHierarchy) {
                ramielController.disableExteriorShellLaser(ramielController.hologramAppearTime / 2);
            }
            ramielController.enableExteriorShellIdle(ramielController.hologramAppearTime);
        }
        ramielController.doMove = false;
        ramielController.openExteriorIdleShield(ramielController.hologramAppearTime);
    }
    public bool beginState() {
        // Stays true until blend shape 1 of the idle shell reaches weight 100.
        return ramielController.exteriorShellIdle.GetBlendShapeWeight(1) < 100;
    }
    public void preUpdateState() {
        ramielController.doMove = true;
        ramielController.spawnDualLaser();
    }
    public bool updateState() {
        return false;
    }
    public void preEndState() {
        ramielController.closeExteriorIdleShield(ramielController.hologramAppearTime / 3);
    }
    public bool endState() {
        // The shield closes three times as fast as it opened, and this stays true until the weight
        // falls back to 0.
        return ramielController.exteriorShellIdle.GetBlendShapeWeight(1) > 0;
    }
    public void postEndState() {

    }
}
