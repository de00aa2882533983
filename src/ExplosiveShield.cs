/*
 * A shield that, on use, pushes enemies without a visible ring and spawns a pooled explosion at
 * the player that damages enemies within explosionRange. It then stays down for a level-based
 * cooldown. While down, the physical sphere grows to maxSphereSize and the material fades out.
 * When checkCooldown finds the cooldown over, both effects reverse. Cooldown checks run only while
 * the player is enabled, but the fade runs whenever playerController is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveShield : Shield
{
	private float nextTimeActive;
	private bool activating;
	private int explosionDamage;
	private int[] explosionDamagePerLevel;
	private float[] shieldCooldownPerLevel;

	public float shieldCooldown = 5;
	private float timeToActive = 1;
	private float explosionRange = 12;
	private float maxVisualEffectStrength = 1.3f;
	private float durationAnimation = 0.6f;
	private float maxSphereSize = 3;

	public Material shieldMaterial;
	public GameObject physicalParts;
	
	private bool animating;
	private float originalSize;

	private SoundFXController fxController;

	// Use this for initialization
	void Awake ()
	{
		shieldActive = true;
		shieldMaterial.SetFloat("_Strength", maxVisualEffectStrength);
		// Only the x scale is read; the shrink lerp sets all three axes back to this value.
		originalSize = physicalParts.transform.localScale.x;
		fxController = GetComponent<SoundFXController>();
		
		// Per-level tables indexed by level-1: the cooldown drops from 16 to 12 seconds while
		// explosion damage rises from 6 to 18.
		shieldCooldownPerLevel = new float[] {16, 15, 14, 13, 12};
		explosionDamagePerLevel = new int[] {6, 9, 12, 15, 18};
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
				if (Time.time >= nextTimeActive - timeToActive)
				{
					activating = true;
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
			// The resize lasts durationAnimation (0.6 s), while the _Strength fade from 0 to 1.3
			// runs alongside it for about 0.78 s.
			StartCoroutine(changeSizeRoutine(false));
			
			fxController.playClip("explosiveShield_restore");
		}
		else
		{
			shieldActive = false;
			animating = true;
			nextTimeActive = Time.time + shieldCooldown;
			StartCoroutine(changeSizeRoutine(true));
			
			fxController.playClip("explosiveShield_hit");
		}
	}

	public override bool useShield()
	{
		if (shieldActive)
		{
			pushEnemies(new Color(), false);
			// The explosion uses the current damage and range, a 0.3 second duration and the
			// material's colour. explosionDamage stays 0 until setLevel has run with a valid
			// level.
			PoolsController.instance.getFromPool(PoolableEnum.Explosion).GetComponent<ExplosionController>().createExplosion(playerController.transform.position,explosionDamage, explosionRange, 0.3f, shieldMaterial.color, ExplosionController.ExplosionDamageType.Enemies);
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
		} else if (shieldMaterial.GetFloat("_Strength") >= maxVisualEffectStrength)
		{
			shieldMaterial.SetFloat("_Strength", maxVisualEffectStrength);
			animating = false;
			activating = false;
		}
	}

	IEnumerator changeSizeRoutine(bool aumenting)
	{
		float auxTime = 0;
		float auxSize = 0;
		Vector3 auxVec;
		auxVec = new Vector3();
		// The last frame can push auxTime past durationAnimation, but Mathf.Lerp clamps t to 1, so
		// the scale still ends exactly on its target (at 0.62 s of 0.6 the size is the end value).
		while (auxTime < durationAnimation)
		{
			auxTime += Time.deltaTime;
			if (aumenting)
			{
				auxSize = Mathf.Lerp(originalSize, maxSphereSize, auxTime / durationAnimation);
			}
			else
			{
				auxSize = Mathf.Lerp(maxSphereSize, originalSize, auxTime / durationAnimation);
			}
			auxVec.Set(auxSize, auxSize, auxSize);
			physicalParts.transform.localScale = auxVec;
			yield return null;
		}
	}
	
	protected override void setLevelParameters(int level)
	{
		if (level > 0 && level <= levelMax)
		{
			shieldCooldown = shieldCooldownPerLevel[level-1];
			explosionDamage = explosionDamagePerLevel[level-1];
		}
	}
}
