/*
 * Active skill that toggles a speed boost with particles and sounds, gated by the cooldown on
 * fixed time. While the boost is on, Update spends energy each frame and switches the boost off
 * once consumeEnergy fails.
 */
using UnityEngine;

public class Overclock : ActiveSkill {

    /*
     * Public variables
     */
    public float speedIncreasement;

    public ParticleSystem psSpeedUp;

    /*
     * Private variables
     */
    private SoundFXController fxController;

    private bool active;

    /*
     * End private variables
     */

    //Skill parameters
    private float[] energyUsePerLevel;

    public override void initComponents(PlayerController player)
    {
        base.initComponents(player);
        fxController = GetComponent<SoundFXController>();

        psSpeedUp.Stop();
        active = false;
        // Energy cost for skill levels 1 to 5, read by setLevelParameters.
        energyUsePerLevel = new float[] { 0.4f, 0.28f, 0.22f, 0.1818f, 0.1538f };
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
                playerController.setInternalSpeedIncrease(0);
                psSpeedUp.Stop();
                fxController.playClip("overclock_deactivate");
            }
            else
            {
                playerController.setInternalSpeedIncrease(speedIncreasement);
                psSpeedUp.Play();
                fxController.playClip("overclock_activate");
            }
            // The flag flips after the branch, so the branch above acts on the previous state.
            active = !active;
            nextTimeAvailable = Time.fixedTime + internalCooldown;
        }
    }

    private void Update()
    {
        if (active && !consumeEnergy())
        {
            playerController.setInternalSpeedIncrease(0);
            psSpeedUp.Stop();
            fxController.playClip("overclock_deactivate");
            active = !active;
        }
    }

    protected override void setLevelParameters(int level)
    {
        // Levels outside 1..levelMax leave energyUse unchanged; level 3 gives 0.22.
        if (level > 0 && level <= levelMax)
        {
            energyUse = energyUsePerLevel[level - 1];
        }
    }
}
