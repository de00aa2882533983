/*
 * Fades the sprite's alpha by the player's distance along a single axis. It is opaque within
 * minDistiance, invisible beyond maxDistance, and linear in between.
 */
using UnityEngine;

/**
* controlls the color and components to show in the wall depending on the distance of the player
*/
public class WallLightController : MonoBehaviour 
{
	public Transform playerTransform;
	public bool horizontalAxis;
	public float maxDistance, minDistiance;

	//to control the visibility of the wall image
	private SpriteRenderer spriteRenderer;
	/// <summary>
	/// Only alpha is ever changed, so the sprite keeps a white tint.
	/// </summary>
	private Color auxColor ;

	private float totalDistance;	


	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer> ();
		auxColor = new Color(1, 1, 1, 1);
		// The span is computed once here, so later edits to the distances won't change the fade
		// slope.
		totalDistance = maxDistance - minDistiance;

	}


	void FixedUpdate () 
	{
		// horizontalAxis true measures the distance along z, and false measures it along x.
		if (horizontalAxis) 
		{
			checkVerticalDistance();
		} 
		else 
		{
			checkHorizontalDistance();
		}
	}

	private void checkHorizontalDistance()
	{
		if(maxDistance < System.Math.Abs(this.gameObject.transform.position.x - playerTransform.position.x))
		{
			auxColor.a = 0;
			spriteRenderer.color = auxColor;
		}
		else if (minDistiance >= System.Math.Abs(this.gameObject.transform.position.x - playerTransform.position.x))
		{
			auxColor.a = 1;
			spriteRenderer.color = auxColor;
		}
		else 
		{
			// For example, with min 2, max 6 and a distance of 3, alpha is 1 - (3 - 2) / 4 = 0.75.
			auxColor.a = 1-((System.Math.Abs(this.gameObject.transform.position.x - playerTransform.position.x) - minDistiance)/totalDistance);
			spriteRenderer.color = auxColor;
		}
	}

	private void checkVerticalDistance()
	{
		if(maxDistance < System.Math.Abs(this.gameObject.transform.position.z - playerTransform.position.z))
		{
			auxColor.a = 0;
			spriteRenderer.color = auxColor;
		}
		else if (minDistiance >= System.Math.Abs(this.gameObject.transform.position.z - playerTransform.position.z))
		{
			auxColor.a = 1;
			spriteRenderer.color = auxColor;
		}
		else 
		{
			// Same fade as the x case, measured along z.
			auxColor.a = 1-((System.Math.Abs(this.gameObject.transform.position.z - playerTransform.position.z) - minDistiance)/totalDistance);
			spriteRenderer.color = auxColor;
		}
	}
}
