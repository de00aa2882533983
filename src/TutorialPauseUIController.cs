using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Reflection;
using System.Collections;

public class TutorialPauseUIController : MonoBehaviour
{
    #region members

    #region public
    public Image blackBG;
    #endregion

    #region private
    private float timeToInvoke;
    private string methodToInvoke;
    private bool startCountToInvoke = false;

    private Color auxColor;
    #endregion

    #endregion

    #region methods

    #region unity
    void Awake()
    {
        auxColor = new Color(0, 0, 0, 0f);
    }
    // Update is called once per frame
    void Update()
    {
        //Si ha pasado el tiempo se invoca el metodo que se quería con una variable, para hacer animaciones
        if (startCountToInvoke && Time.unscaledTime >= timeToInvoke)
        {
            // Cleared before invoking so the method runs exactly once.
            startCountToInvoke = false;

            Type thisType = GetType();
            // GetMethod(string) finds only public methods, so methodToInvoke must name a public
            // parameterless method of this class, such as mainMenuAux.
            MethodInfo theMethod = thisType.GetMethod(methodToInvoke);
            theMethod.Invoke(this, null);
        }
    }
    #endregion

    //Metodo para lanzar los métodos con retardo
    void invokeMenuMethod(string methodName, float delay)
    {
        // Unscaled time lets the delay elapse while the game is paused with timeScale 0.
        timeToInvoke = Time.unscaledTime + delay;
        methodToInvoke = methodName;
        startCountToInvoke = true;
    }

    //Botón de ir al main menu
    public void mainMenu(GameObject button)
    {
        // The guard ignores button presses while a delayed action is pending.
        if (!startCountToInvoke)
        {
            GetComponent<SoundFXController>().playClip("buttonClick");

            TutorialCanvasController.instance.createModalWindow("Exit", "Are you sure you want to exit from tutorial?", goMainMenu, null, true);
        }
    }

    public void goMainMenu()
    {
        // Leaving the tutorial early is recorded as having done it.
        SavedDataController.instance.SettingsSavedData.TutorialDone = true;
        SavedDataController.instance.saveSettingsSavedData();

        StartCoroutine("fadeInBackground");
        // The 1 s delay matches the roughly one-second fade.
        invokeMenuMethod("mainMenuAux", 1f);
    }

    public void restartTutorialButton()
    {
        if(!startCountToInvoke)
        {
            GetComponent<SoundFXController>().playClip("buttonClick");

            TutorialCanvasController.instance.createModalWindow("Restart", "Are you sure you want to restart the tutorial?", restartTutorial, null, true);
        }
    }

    public void restartTutorial()
    {
        StartCoroutine("fadeInBackground");
        invokeMenuMethod("restartTutorialAux", 1f);
    }

    //Boton de contunuar: se contunúa por tanto el juego o se cierra el menú
    public void continueGame()
    {
        if (!startCountToInvoke)
        {
            GetComponent<SoundFXController>().playClip("buttonClick");
            GameStateController.instance.unpauseGame();
        }
    }

    public void restartTutorialAux()
    {
        // timeScale is global and carries into the next scene, so it is set back to 1 before
        // loading.
        Time.timeScale = 1f;
        SceneManager.LoadScene("Tutorial");
    }

    //Se carga la escena del MainMenu
    public void mainMenuAux()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Runs on unscaled time so it animates while paused; it ends after about one second.
    /// </summary>
    IEnumerator fadeInBackground()
    {
        float counter = 0;
        blackBG.gameObject.SetActive(true);
        while (counter < 1)
        {
            auxColor.a = Mathf.Lerp(0, 1, counter);
            blackBG.color = auxColor;
            counter += Time.unscaledDeltaTime * 1 / 1f;
            yield return null;
        }
    }
    #endregion
}
