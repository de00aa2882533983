/*
 * A multi-hit shield whose life grows with level from 7 to 35. Each use spends one life, pushes
 * enemies with a ring in the current colour, and starts a one-second blend of the private material
 * copy toward a colour between initColor and endColor. At zero life it goes inactive, plays its
 * death clip and particles, fades to transparent, and sets _Strength to 0 once the fade ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SITM : Shield
{
	public int shieldMaxLife;
	private int shieldLife;
	private int[] shieldLifePerLevel;

	public Material shieldMaterial;
	private Material myMaterial;
	public ParticleSystem disappearFX;
	
	public Color initColor;
	public Color endColor;
	private Color actualColor;
	private Color nextColor;
	
	private SoundFXController fxController;
	
	public void setLife(int life)
	{
		shieldMaxLife = life;
		shieldLife = life;	
	}

	private void Awake()
	{
		shieldActive = true;
		myMaterial = new Material(shieldMaterial);
		GetComponentInChildren<Renderer>().material = myMaterial;
		disappearFX.startColor = endColor;
		fxController = GetComponent<SoundFXController>();
		
		shieldLifePerLevel = new int[] {7, 14, 21, 28, 35};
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
			// The first hit from full life maps to initColor and the last remaining life to
			// endColor. For example, a max of 7 with 4 left gives t = 3/6, the midpoint.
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
		}
	}

	/// <summary>
	/// Clearing both end colours keeps every later hit's target colour transparent as well.
	/// </summary>
	public void setTransparentColor()
	{
		initColor = new Color(0,0,0,0);
		endColor = new Color(0, 0, 0, 0);
		myMaterial.SetColor("_Color",initColor);
	}
 }
