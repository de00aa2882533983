/*
 * Waits for any touch or a left mouse press, then fades a black cover to opaque over 0.8 seconds
 * of unscaled time and loads the main menu synchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;

public class CreditsSceneUIController : MonoBehaviour
{
	public Image coverBackground;
	private bool loadingMenu;
	private float timer;
	private Color auxColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

	private void Update()
	{
		if(!loadingMenu)
		{
			if(Input.touchCount >= 1 || Input.GetMouseButton(0))
			{
				// The flag is set before the coroutine starts so further presses do not start a
				// second fade.
				loadingMenu = true;
				StartCoroutine("loadMenu");
			}
		}
	}

	private IEnumerator loadMenu()
	{
		float counter = 0;
		auxColor.a = 0;
		coverBackground.gameObject.SetActive(true);
		coverBackground.color = auxColor;

		while(counter<=0.8f)
		{
			counter += Time.unscaledDeltaTime *1/1.0f;
			auxColor.a = Mathf.Lerp(0.0f, 1.0f, counter/0.8f);
			coverBackground.color = auxColor;
			yield return null;
		}

		SceneManager.LoadScene("MainMenu");
	}
}
