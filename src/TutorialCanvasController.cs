/*
 * Drives the tutorial's screen layers. It switches between the in-game, optional Android and pause
 * panels as game-state notifications arrive, and fades a black overlay out at start. When the
 * tutorial ends it fades the overlay back in before loading the main menu. It also forwards modal
 * dialog requests to its two window components, and exposes itself through a static field so other
 * scripts can reach it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialCanvasController : MonoBehaviour
{

    #region members

    #region public

    public static TutorialCanvasController instance;

    public GameObject inGameUI, androidUI, pauseUI;

    public Image blackBG;

    public GenericModalWindow modalWindow;
    public InfoModalWindow infoModalWindow;
    #endregion

    #region private
    private Color auxColor;
    #endregion

    #endregion

    #region methods
    #region unity
    void Awake()
    {
        //Singleton
        if (instance == null)
        {
            // Only the first instance is stored; later instances are neither destroyed nor stored
            // in the static field.
            instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        //Se subscribe a notificaciones
        NotificationCenter.DefaultCenter.AddObserver(this, "gameStarted");
        NotificationCenter.DefaultCenter.AddObserver(this, "gamePaused");
        NotificationCenter.DefaultCenter.AddObserver(this, "gameUnpaused");

        // Opaque black; both fades change only the alpha of this shared colour and copy it onto
        // blackBG.
        auxColor = new Color(0, 0, 0, 1f);

        //Inicio del juego
        gameStarted();
    }
    #endregion

    public void createModalWindow(string title, string description, System.Action methodYes, System.Action methodNo, bool closeOnYES)
    {
        modalWindow.createGenericModalWindow(title, description, methodYes, methodNo, closeOnYES);
    }

    public void createInfoModalWindow(string title, string description)
    {
        infoModalWindow.createInfoModalWindow(title, description);
    }

    #region notifications
    private void gameStarted()
    {
        pauseUI.SetActive(false);
        inGameUI.SetActive(true);
        // androidUI may be left unassigned, so each panel switch checks it for null before
        // toggling it.
        if (androidUI != null)
        {
            androidUI.SetActive(true);
        }

        StartCoroutine("fadeOutBackground");
    }

    private void gamePaused()
    {
        pauseUI.SetActive(true);
        inGameUI.SetActive(false);

        if (androidUI != null)
        {
            androidUI.SetActive(false);
        }
    }

    public void endTutorial()
    {
        StartCoroutine(endTutorialCoroutine());
    }

    private void gameUnpaused()
    {
        inGameUI.SetActive(true);

        if (androidUI != null)
        {
            androidUI.SetActive(true);
        }

        pauseUI.SetActive(false);
    }

    #endregion
    #endregion

    IEnumerator fadeOutBackground()
    {
        float counter = 0;
        blackBG.gameObject.SetActive(true);
        while (counter <= 1)
        {
            auxColor.a = Mathf.Lerp(1, 0, counter);
            blackBG.color = auxColor;
            // Unscaled time keeps the fade running while the game is paused; the factor 1 / 1f
            // leaves each step equal to the frame time, so the fade lasts about one second.
            counter += Time.unscaledDeltaTime * 1 / 1f;
            yield return null;
        }
        blackBG.gameObject.SetActive(false);
    }

    IEnumerator endTutorialCoroutine()
    {
        float counter = 0;
        auxColor.a = 0f;
        blackBG.gameObject.SetActive(true);
        blackBG.color = auxColor;

        while (counter <= 1)
        {
            auxColor.a = Mathf.Lerp(0, 1, counter);
            blackBG.color = auxColor;
            counter += Time.unscaledDeltaTime * 1 / 1f;
            yield return null;
        }

        // Reached only after the alpha has passed 1, about one second after endTutorial was
        // called.
        SceneManager.LoadScene("MainMenu");
    }
}
