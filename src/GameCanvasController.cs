using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/**
* controlls the state of the canvas in the game including UI functionalities
* */
public class GameCanvasController : MonoBehaviour {
	
	public static GameCanvasController instance;

	public GameObject inGameUI;
	public GameObject gameOverUI;
	public GameObject androidUI;
	public GameObject pauseUI;
	public GameObject gameFinishedUI;

	//Background
	public Image blackBG;
	private Color auxColor;

	//window prefab
	public GenericModalWindow modalWindow;

	// Use this for initialization
	void Awake () {
		// Only the first instance is stored; later ones still run but can't be reached through
		// instance.
		if (instance == null) {
			instance = this;
		}
	}

	void Start()
	{
		//add observers to the game controller to know when the game is enabled or when is finished
		NotificationCenter.DefaultCenter.AddObserver(this, "gameStarted");
		NotificationCenter.DefaultCenter.AddObserver(this, "gameOver");
		NotificationCenter.DefaultCenter.AddObserver(this, "gamePaused");
		NotificationCenter.DefaultCenter.AddObserver(this, "gameUnpaused");
		NotificationCenter.DefaultCenter.AddObserver(this, "GameFinished");

		auxColor = new Color(0, 0, 0, 1);
		// Overlay during play; gameOverCorutine switches to ScreenSpaceCamera before it shows the
		// game over UI.
		GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;

		// Called directly so the first session sets up the UI without waiting for a gameStarted
		// notification.
		gameStarted ();//to do the initializacion when the game is started
	}

	//initialize the ui when the game is enabled
	private void gameStarted()
	{
		gameOverUI.SetActive(false);
		pauseUI.SetActive(false);

		inGameUI.SetActive(true);
		gameFinishedUI.SetActive(false);

		// androidUI is optional, so every toggle of it is null-checked.
		if(androidUI != null)
		{
			androidUI.SetActive(true);
		}
		
		StartCoroutine("fadeOutBackground");
	}

	//functionality that will be called when the game is over
	private void gameOver()
	{
		StartCoroutine ("gameOverCorutine");
	}

	//activates the game over UI
	private IEnumerator gameOverCorutine()
	{
		// Counts unscaled time, so the 1.5 s delay still passes when timeScale is 0.
		float timeCounter = 0f;
		while (timeCounter <= 1.5f)
		{
			timeCounter += Time.unscaledDeltaTime;
			yield return null;
		}	
		
		GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		gameOverUI.SetActive(true);
		inGameUI.SetActive(false);
		if (androidUI != null) {
			androidUI.SetActive (false);
		}
	}

	//functionality that will be called when the game is paused
	private void gamePaused()
	{
		pauseUI.SetActive(true);
		inGameUI.SetActive(false);
		if (androidUI != null) {
			androidUI.SetActive(false);		
		}
	}

	//functionality that will be called when the game is unpaused/resumed
	private void gameUnpaused()
	{
		inGameUI.SetActive(true);
		if (androidUI != null) {
			androidUI.SetActive(true);		
		}
		pauseUI.SetActive(false);
	}

	//functionality that will be called when the player has completed the game.
	private void GameFinished()
	{
		// Invoke uses scaled time, so this 1.5 s delay does not pass while timeScale is 0.
		Invoke ("gameFinishedAux", 1.5f);

	}

	private void gameFinishedAux()
	{
		inGameUI.SetActive(false);
		pauseUI.SetActive(false);

		gameFinishedUI.SetActive(true);
	}

	//effect when the ui is shown gradually
	private IEnumerator fadeOutBackground()
	{
		float counter = 0;
		blackBG.gameObject.SetActive(true);
		while (counter <= 1)
		{
			auxColor.a = Mathf.Lerp(1f, 0f, counter);
			blackBG.color = auxColor;
			// Alpha goes from 1 to 0 over about one unscaled second.
			counter += Time.unscaledDeltaTime * 1 / 1f;
			yield return null;
		}
		blackBG.gameObject.SetActive(false);
	}

	public void createModalWindow(string title, string description, System.Action methodYes, System.Action methodNo, bool closeOnYES)
	{
		modalWindow.createGenericModalWindow (title, description, methodYes, methodNo, closeOnYES);
	}

}
