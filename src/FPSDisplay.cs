/*
 * Every half second, shows a rate taken from the last frame's duration only.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	float auxCont;

	void Update()
	{
		auxCont += Time.deltaTime;

		if (auxCont >= 0.5f)
		{
			auxCont = 0f;
			GetComponent<UnityEngine.UI.Text>().text = "FPS: " + (int) (1f / Time.deltaTime);
		}
	}
}
