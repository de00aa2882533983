/*
 * Scrolls the material's texture horizontally by animationSpeed per step, keeping the offset
 * within 0 to 1.
 */
using UnityEngine;

/**
* controlls the image of the wall and his animation
*/
public class WallImageController : MonoBehaviour 
{
	public float animationSpeed = 0.3f;
	private Vector2 auxVec;
	
	private float auxCounter;
	
	private Material mat;


	void Awake()
	{
		auxVec = new Vector2();

		mat = GetComponent<MeshRenderer>().material;
	}

	void FixedUpdate () 
	{
		// A step runs only when the counter is zero. The counter then resets once it passes 0.03
		// s, so steps are paced by time rather than by every tick.
		if(auxCounter == 0)
		{
			auxVec.Set((mat.mainTextureOffset.x+animationSpeed)%1, 0);
			mat.mainTextureOffset = auxVec;
			auxCounter += Time.deltaTime;
		}
		else
		{
			auxCounter += Time.deltaTime;
			if(auxCounter > 0.03f)
			{
				auxCounter = 0;
			}
		}
	}
}
