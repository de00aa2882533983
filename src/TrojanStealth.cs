/*
 * Active skill that toggles invisibility. Turning it on makes the player invisible and clears the
 * AI target; turning it off restores visibility and points the AI back at the player. A sound
 * plays either way. While it is on, Update spends energy each frame and makes the player visible
 * again once consumeEnergy fails. Initialization hands this skill's particle and materials to the
 * player controller.
 */
using UnityEngine;

public class TrojanStealth : ActiveSkill {

    /*
     * Public variables
     */
    public Material materialOjoInvisible;
    public Material materialGearInvisible;
    public ParticleSystem particulaInvisibilidad;
    public float invisibilityDelay;

    private SoundFXController fxController;

    /*
     * Private variables
     */
    private bool active;

    //Skill parameteres
    private float[] energyUsePerLevel;

    public override void initComponents(PlayerController player)
    {
        base.initComponents(player);
        playerController.changeInvisibleParticle(particulaInvisibilidad);
        playerController.changeInvisibleMaterials(materialOjoInvisible, materialGearInvisible);
        fxController = this.GetComponent<SoundFXController>();

        particulaInvisibilidad.transform.rotation = particulaInvisibilidad.transform.rotation*Quaternion.Euler(90, 0, 0);

        active = false;
        // Energy cost for levels 1 to 5; level 2 gives 0.425.
        energyUsePerLevel = new float[] { 0.5f, 0.425f, 0.35f, 0.275f, 0.2f };
    }

    public override float EnergyUse()
    {
        return energyUse;
    }

    public override void useSkill()
    {
        if (Time.fixedTime >= nextTimeAvailable)
        {
            if (active)
            {
                playerController.makeVisible(invisibilityDelay);
                IAGlobalController.changeTargetBackToPlayer();
            }
            else
            { 
                playerController.makeInvisible(invisibilityDelay);
                IAGlobalController.changeTarget(null);
            }

            fxController.playClip("trojanStealth");

            active = !active;
            nextTimeAvailable = Time.fixedTime + internalCooldown;
        }
    }

    private void Update()
    {
        if (active && !consumeEnergy())
        {
            playerController.makeVisible(invisibilityDelay);
            fxController.playClip("trojanStealth");

            active = !active;
        }

        // Recomputed each frame from the gear's rotation plus a 4.5 degree roll about z, so the
        // particle follows the gear.
        particulaInvisibilidad.transform.rotation = playerController.GearTransform.rotation * Quaternion.Euler(0, 0, 4.5f);

    }

    protected override void setLevelParameters(int level)
    {
        if (level > 0 && level <= levelMax)
        {
            energyUse = energyUsePerLevel[level - 1];
        }
    }
}
