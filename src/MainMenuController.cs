/*
 * Main menu scene logic. Start freezes the menu button animation and sends a player who has not
 * done the tutorial to the Tutorial scene, unless AlphaExpired is set. It also shows a one-time
 * Gear hint and shows or hides the equipped boost icon. StartGame runs a timed sequence through
 * Invoke: the start animation at 0.3 s, the black fade 1.5 s after that, and the GameScene load at
 * 3.3 s, while the music stops.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour
{
    public CameraMenuController cameraMenu;
    public GearMenuController gearMenuController;
    public VirusSADMiniatureController virusController;

    public Animator buttonsAnimator;

    public Animator blackBackground;
    float backgroundDuration = 1.5f;

    public FXClipController pedestalFXClip;

    public Animator[] floorAnimators;

    public Image boostIcon;

    // Use this for initialization
    void Start ()
    {

        // Speed zero holds the buttons' animator still until startGameAnimation sets it to 1, so
        // the buttons animate only when a game starts.
        buttonsAnimator.speed = 0f;


        if (!SavedDataController.instance.SettingsSavedData.AlphaExpired)
        {

            if (!SavedDataController.instance.SettingsSavedData.TutorialDone)
            {
                SceneManager.LoadScene("Tutorial");
            }
            else
            {
                if (!SavedDataController.instance.SettingsSavedData.MenuTutorialDone)
                {
                    // The flag is saved right after the hint is shown, so the hint appears at most
                    // once.
                    MenuGeneralCanvasController.instance.createInfoModalWindow("Gear", "Take a look to the Gear menu to buy and improve new stuff for a better harassment!");
                    SavedDataController.instance.SettingsSavedData.MenuTutorialDone = true;
                    SavedDataController.instance.saveSettingsSavedData();
                }
            }

        }

        // The icon is hidden when no boost ID is saved, or when the boost center returns null for
        // the saved ID.
        if (SavedDataController.instance.gearSavedData.BoostID != null && SavedDataController.instance.gearSavedData.BoostID != string.Empty)
        {
            Boost aux = BoostCenterController.instance.getBoostById(SavedDataController.instance.gearSavedData.BoostID);
            if(aux != null)
            {
                boostIcon.sprite = aux.icon;
            }
            else
            {
                boostIcon.gameObject.SetActive(false);
            }
        }
        else
        {
            boostIcon.gameObject.SetActive(false);
        }
    }

    public void StartGame()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");
        // Invoke calls methods by name, so renaming the private helpers below silently breaks
        // these timers. The 3.3 s load leaves time for the 0.3 s start, the 1.5 s wait and the 1.5
        // s fade.
        Invoke("startGameAnimation", 0.3f);
        MusicCenterController.instance.stopMusic(2);
        Invoke("loadGameLevel", 3.3f);
    }


    public void setSettingsMenu()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");
        cameraMenu.moveToSettingsMenu();
    }

    public void setAchievementsMenu()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");
        cameraMenu.moveToAchievementsMenu();
    }

    public void setGearMenu()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");
        gearMenuController.restartGearMenu();
        cameraMenu.moveToGearMenu();
    }

    public void ExitGame()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");
        Invoke("quitApplication", 0.5f);
    }

    void startGameAnimation()
    {

        for (int i = 0; i < floorAnimators.Length; i++)
        {
            floorAnimators[i].SetTrigger("StartAnimation");
        }

        virusController.playStartAnimation();

        buttonsAnimator.speed = 1f;
        // The camera start animation is launched here, together with the floor, miniature and
        // button animations, 0.3 s after the click.
        cameraMenu.doStartAnimation(1.5f, 8f, -2f);
        pedestalFXClip.stopClip(2f);
        Invoke("bBackgroundFadeIn", 1.5f);
    }

    void bBackgroundFadeIn()
    {
        blackBackground.SetTrigger("FadeIn");
        // A speed of 1/1.5 stretches the fade clip; for example, a one-second clip lasts 1.5 s.
        blackBackground.speed = 1f/backgroundDuration;
    }

    void loadGameLevel()
    {
        SceneManager.LoadScene("GameScene");
    }

    void quitApplication()
    {
        Application.Quit();

    }
}
