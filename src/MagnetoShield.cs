/*
 * A multi-hit shield. Each use spends one life, pushes enemies with a ring in the shield's current
 * colour, and blends its own material copy from initColor toward endColor as life drops. On the
 * last hit it fades to transparent. Levels set both its life and the scale of the player's
 * pickUpRange object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagnetoShield : Shield
{
	public int shieldMaxLife;
	private int shieldLife;
	private int[] shieldLifePerLevel;
	private float[] itemRangePerLevel;

	public Material shieldMaterial;
	private Material myMaterial;
	public ParticleSystem disappearFX;
	
	public Color initColor;
	public Color endColor;
	private Color actualColor;
	private Color nextColor;

	public ParticleSystem idlePs;
	
	private SoundFXController fxController;
	
	public void setLife(int life)
	{
		shieldMaxLife = life;
		shieldLife = life;	
	}

	private void Awake()
	{
		shieldActive = true;
		// The copy keeps per-hit colour changes off the shared material asset and other renderers
		// that use it.
		myMaterial = new Material(shieldMaterial);
		GetComponentInChildren<Renderer>().material = myMaterial;
		disappearFX.startColor = endColor;
		fxController = GetComponent<SoundFXController>();
		
		shieldLifePerLevel = new int[] {3, 6, 9, 12, 15};
		itemRangePerLevel = new[] {1.8f, 1.9f, 2f, 2.1f, 2.2f};
	}

	public override void initComponents(PlayerController player)
	{
		base.initComponents(player);
		
		// A shield created without a player hides its idle particles.
		if (playerController == null)
		{
			idlePs.gameObject.SetActive(false);
		}
	}

	public override bool useShield()
	{
		if (shieldActive)
		{
			shieldLife--;
			pushEnemies(myMaterial.color, true);
			if (shieldLife <= 0)
			{
				shieldActive = false;
				fxController.playClip("sitm_die");
				disappearFX.Play();
			}
			else
			{
				fxController.playClip("sitm_hit");
			}
			
			changeColor();
			
			return true;
		}

		return false;
	}

	private void changeColor()
	{
		actualColor = myMaterial.color;
		
		if (shieldActive)
		{
			// With a max life of 6 and 3 left, t is 2/5, so the target colour is 40% of the way
			// from endColor to initColor. The final remaining life gives endColor.
			nextColor = Color.Lerp(endColor, initColor,
				(float) (shieldLife - 1) / (float) (shieldMaxLife - 1));
		}
		else
		{
			nextColor = new Color(actualColor.r, actualColor.g, actualColor.b, 0);
		}

		StartCoroutine("changeColorRoutine");
	}

	IEnumerator changeColorRoutine()
	{
		float auxTime = 0;
		
		// Color.Lerp clamps t, so the loop ends once auxTime reaches 1, about one second after the
		// hit.
		while (myMaterial.color != nextColor)
		{
			auxTime += Time.deltaTime * 1f;
			myMaterial.SetColor("_Color",Color.Lerp(actualColor, nextColor, auxTime));
			yield return null;
		}

		if (!shieldActive)
		{
			myMaterial.SetFloat("_Strength", 0);
		}
	}
	protected override void setLevelParameters(int level)
	{
		if (level > 0 && level <= levelMax)
		{
			shieldMaxLife = shieldLifePerLevel[level-1];
			shieldLife = shieldMaxLife;
			// Level 3, for example, sets the pickup range scale to 2 on every axis.
			playerController.pickUpRange.transform.localScale = Vector3.one * itemRangePerLevel[level-1];
		}
	}
	
}
