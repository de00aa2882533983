/*
 * Pause menu buttons for restarting, returning to the main menu and resuming. Restart and main
 * menu first ask for confirmation through the game canvas dialog. The confirmed action saves
 * money, chips and achievements, posts "gameExit", fades to black and schedules the scene load.
 * Scheduling uses Time.unscaledTime instead of Invoke, so the timer still runs while the game is
 * paused at time scale zero. While a load is pending, startCountToInvoke blocks the buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseMenuController : MonoBehaviour
{
    float timeToInvoke;
    string methodToInvoke;
    bool startCountToInvoke;

    public Image blackBG;
    Color auxColor;

    private void Awake()
    {
        auxColor = new Color(0,0,0,0);
    }

    // Update is called once per frame
    void Update ()
    {
		// The flag is cleared before the call, so the scheduled method runs once even if it takes
		// more than a frame to finish.
		if(startCountToInvoke && Time.unscaledTime >= timeToInvoke)
        {
            startCountToInvoke = false;
            Type aux = this.GetType();
            // GetMethod finds only public methods, so a scheduled name must be a public method of
            // this class, as restartGameAux and mainMenuAux are.
            aux.GetMethod(methodToInvoke).Invoke(this, null);
        }
	}

    void invokeMenuMethod(string methodName, float delay)
    {
        timeToInvoke = Time.unscaledTime + delay;
        methodToInvoke = methodName;
        startCountToInvoke = true;
    }

    public void restartGameButton()
    {
        if (!startCountToInvoke)
        {
            GetComponent<SoundFXController>().playClip("buttonClick");
            GameCanvasController.instance.createModalWindow("Restart Game", "Are you sure you want to restart the game?", restartGame, null, true);
        }

    }

    public void restartGame()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        GameInfoController.instance.updateTotalMoney();
        GameInfoController.instance.updateTotalChips();
        GameInfoController.instance.saveGameInfoData();

        NotificationCenter.DefaultCenter.PostNotification(this, "gameExit");
        AchievementCenterController.instance.updateAchievements();
        AchievementCenterController.instance.saveData();

        StartCoroutine("fadeInBackground");

        invokeMenuMethod("restartGameAux", 1f);
    }

    public void mainMenuButton()
    {
        if (!startCountToInvoke){
            GetComponent<SoundFXController>().playClip("buttonClick");
            GameCanvasController.instance.createModalWindow("Exit Game", "Are you sure you want to return to main menu?", mainMenu, null, true);
        }

    }

    public void mainMenu()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        GameInfoController.instance.updateTotalMoney();
        GameInfoController.instance.updateTotalChips();
        GameInfoController.instance.saveGameInfoData();

        NotificationCenter.DefaultCenter.PostNotification(this, "gameExit");
        AchievementCenterController.instance.updateAchievements();
        AchievementCenterController.instance.saveData();

        StartCoroutine("fadeInBackground");

        invokeMenuMethod("mainMenuAux", 1f);
    }

    public void continueGame()
    {
        if (!startCountToInvoke)
        {
            GetComponent<SoundFXController>().playClip("buttonClick");
            GameStateController.instance.unpauseGame();
        }
    }

    public void restartGameAux()
    {
        // Time scale persists across scene loads, so it is reset to 1 here; otherwise the new
        // scene would start paused.
        Time.timeScale = 1;
        SceneManager.LoadScene("GameScene");
    }

    public void mainMenuAux()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("MainMenu");
    }

    IEnumerator fadeInBackground()
    {
        float counter = 0;
        blackBG.gameObject.SetActive(true);

        while (counter < 1)
        {
            // The alpha rises linearly over about one real second, unaffected by the pause. The
            // loop ends before the alpha reaches 1, just as the scheduled load fires.
            auxColor.a = Mathf.Lerp(0, 1, counter);
            blackBG.color = auxColor;
            counter += Time.unscaledDeltaTime * 1 / 1f;
            yield return null;
        }
    }
}
