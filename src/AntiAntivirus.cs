/*
 * A one-hit shield that pushes enemies with a purple ring and then recharges after a level-based
 * cooldown. useShield switches it off and sets nextTimeActive. While the player is enabled,
 * FixedUpdate runs checkCooldown, which starts the appear effects timeToActive seconds early and
 * reactivates the shield at nextTimeActive. While animating is set, the material's _Strength fades
 * between 0 and maxVisualEffectStrength, and the fade clears animating when it reaches either end.
 */
using UnityEngine;

public class AntiAntivirus : Shield {
	private float nextTimeActive;
	private bool activating;
	private float[] shieldCooldownPerLevel;

	public float shieldCooldown = 5;
	private float timeToActive = 1;
	private float maxVisualEffectStrength = 1.3f;
	private float durationAnimation = 0.6f;
	
	public Material shieldMaterial;
	public ParticleSystem appearFX;
	public ParticleSystem disappearFX;

	private bool animating;
	
	private FXClipController fxController;
	
	// Use this for initialization
	void Awake () {
		shieldActive = true;
		shieldMaterial.SetFloat("_Strength", maxVisualEffectStrength);
		fxController = GetComponent<FXClipController>();
		
		// Cooldowns in seconds for levels 1 to 5; setLevelParameters reads index level-1.
		shieldCooldownPerLevel = new float[] {15, 12.5f, 10, 7.5f, 5};
	}

	void FixedUpdate () {
		if (playerController != null)
		{
			if (playerController.playerEnabled)
			{
				checkCooldown();
			}

			if (animating)
			{
				doAnimation();
			}
		}
	}

	private void checkCooldown()
	{
		// Shield Cooldown
		if (!shieldActive)
		{
			if (Time.time >= nextTimeActive)
			{
				activeShield(true);
			}

			if (!activating)
			{
				// With a 10 second cooldown and a hit at time 100, nextTimeActive is 110, so the
				// appear effects start at 109. The activating flag keeps them from restarting on
				// every step until the fade-in completes.
				if (Time.time >= nextTimeActive - timeToActive)
				{
					activating = true;
					appearFX.Play();
					fxController.playClip(FXClipController.fxClipIndex.AntiAntivirus_start);
				}
			}
		}
	}

	private void activeShield(bool active)
	{
		if (active)
		{
			shieldActive = true;
			animating = true;
			nextTimeActive = 0;
		}
		else
		{
			shieldActive = false;
			animating = true;
			nextTimeActive = Time.time + shieldCooldown;
			fxController.playClip(FXClipController.fxClipIndex.AntiAntivirus_restore);
			disappearFX.Play();
		}
	}

	public override bool useShield()
	{
		if (shieldActive)
		{
			pushEnemies(new Color(141f / 255f, 0f / 255f, 143f / 255f, 255f / 255f), true);
			activeShield(false);
			return true;
		}
		return false;
	}
	
	// ANIMACION
	
	private void doAnimation()
	{
		if (shieldActive)
		{
			// Adds 1/0.6 strength per second, so a full fade from 0 to 1.3 takes about 0.78
			// seconds.
			changeVisualEffect(Time.deltaTime * 1/durationAnimation);
		}
		else
		{
			changeVisualEffect(-Time.deltaTime * 1/durationAnimation);
		}
	}

	private void changeVisualEffect(float value)
	{
		shieldMaterial.SetFloat("_Strength", shieldMaterial.GetFloat("_Strength") + value);

		if (shieldMaterial.GetFloat("_Strength") <= 0)
		{
			shieldMaterial.SetFloat("_Strength", 0);
			animating = false;
			disappearFX.Stop();
		} else if (shieldMaterial.GetFloat("_Strength") >= maxVisualEffectStrength)
		{
			shieldMaterial.SetFloat("_Strength", maxVisualEffectStrength);
			animating = false;
			activating = false;
			appearFX.Stop();
		}
	}

	protected override void setLevelParameters(int level)
	{
		// A level outside 1..levelMax leaves the current cooldown unchanged.
		if (level > 0 && level <= levelMax)
		{
			shieldCooldown = shieldCooldownPerLevel[level-1];
		}
	}
}
