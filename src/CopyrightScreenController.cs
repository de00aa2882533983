using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;

public class CopyrightScreenController : MonoBehaviour
{
	public Image coverBackground;
	private bool loadingMenu;
	private float timer;
	private Color auxColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	private AsyncOperation asyncOp;

	/// <summary>
	/// Loads the main menu in the background from the start but holds activation until the fade
	/// ends.
	/// </summary>
	private void Start()
	{
		asyncOp = SceneManager.LoadSceneAsync("MainMenu");
		asyncOp.allowSceneActivation = false;
	}

	private void Update()
	{
		// Shows this screen for 3.5 s, and loadingMenu makes the fade start only once.
		if(timer < 3.5f)
		{
			timer += Time.deltaTime;
		} else if(!loadingMenu)
		{
			loadingMenu = true;
			StartCoroutine(loadMenu());

		}
	}

	private IEnumerator loadMenu()
	{
		float counter = 0;
		auxColor.a = 0;
		coverBackground.gameObject.SetActive(true);
		coverBackground.color = auxColor;

		while(asyncOp.progress < 0.9f) yield return null;

		// Fades the cover from transparent to opaque over about 0.8 s of unscaled time.
		while(counter <= 0.8f)
		{
			counter += Time.unscaledDeltaTime * 1 / 1.0f;
			auxColor.a = Mathf.Lerp(0.0f, 1.0f, counter / 0.8f);
			coverBackground.color = auxColor;
			yield return null;
		}

		auxColor.a = 0;
		// The scene switches only once the screen is fully covered.
		asyncOp.allowSceneActivation = true;
	}
}
