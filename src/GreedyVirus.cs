/*
 * A toggle skill that, while on, sets the global money multiplier to a level-based value and plays
 * a money particle effect. It draws energy every frame until the player toggles it off or energy
 * runs out.
 */
using UnityEngine;

public class GreedyVirus : ActiveSkill
{
	private SoundFXController fxController;
	public ParticleSystem moneyParticle;
	
	private bool active;
	private float[] energyUsePerLevel;
	private float[] moneyMultiplierPerLevel;
	private float moneyMultiplier;

	public override void initComponents(PlayerController player)
	{
		base.initComponents(player);
		fxController = GetComponent<SoundFXController>();
		
		moneyParticle.Stop();
		active = false;
		
		// PARAMETROS LEVEL
		
		energyUsePerLevel = new[] {0.15f, 0.15f, 0.15f, 0.15f, 0.15f};
		moneyMultiplierPerLevel = new[] {1.5f, 1.75f, 2f, 2.25f, 2.5f};
	}

	public override float EnergyUse()
	{
		return energyUse;
	}

	public override void useSkill()
	{
		// Toggles are spaced by internalCooldown in fixed time, so presses within that window are
		// ignored.
		if (Time.fixedTime >= nextTimeAvailable)
		{
			if (active)
			{
				moneyParticle.Stop();
				GameInfoController.instance.MoneyMultiplier = 1;
				fxController.playClip("greedyVirus_disable");
			}
			else
			{
				moneyParticle.Play();
				GameInfoController.instance.MoneyMultiplier = moneyMultiplier;
				fxController.playClip("greedyVirus_enable");
			}
				
			active = !active;
			
			nextTimeAvailable = Time.fixedTime + internalCooldown;
		}
	}

	private void Update()
	{
		// Check whether we still have energy (only if active)
		
		if (active)
		{
			// When consumeEnergy fails, the skill shuts down exactly as a manual toggle-off would,
			// restoring a multiplier of 1.
			if (!consumeEnergy())
			{
				moneyParticle.Stop();
				GameInfoController.instance.MoneyMultiplier = 1;
				fxController.playClip("greedyVirus_disable");
				active = false;
			}
		}
	}
	
	protected override void setLevelParameters(int level)
	{
		if (level > 0 && level <= levelMax)
		{
			energyUse = energyUsePerLevel[level-1];
			moneyMultiplier = moneyMultiplierPerLevel[level-1];
		}
	}
}
