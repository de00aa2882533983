/*
 * A radar marker that, each time enableDot runs, fades its sprite from transparent up to the alpha
 * it had at Awake over activationTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RadarShieldDot : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;
	private float activationTime = 1f;
	
	private Color dotColor;
	private Color auxColor;
	private float timer;
	
	private void Awake()
	{
		dotColor = spriteRenderer.color;
	}

	public void enableDot()
	{
		StartCoroutine(enableDotCorutine());
	}

	IEnumerator enableDotCorutine()
	{
		auxColor = dotColor;
		auxColor.a = 0;
		spriteRenderer.color = auxColor;
		
		timer = 0;
		while (timer < activationTime)
		{
			timer += Time.deltaTime;
			// At a timer of 0.5 the alpha is half the original; Mathf.Lerp clamps t, so an
			// overshooting last frame still ends at full alpha.
			auxColor.a = Mathf.Lerp(0f, dotColor.a, timer / activationTime);
			spriteRenderer.color = auxColor;
			yield return null;
		}
	}
}
