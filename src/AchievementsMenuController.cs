/*
 * Returns from the achievements menu to the main menu, either from a button calling backMainMenu
 * or from the Escape key, which is checked every frame; it also reads the saved volume settings at
 * start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementsMenuController : MonoBehaviour
{
	public CameraMenuController cameraMenu;
    public Image blackBG;
    public Text musicVolumeText;
    public Text fxVolumeText;
    
    //ATRIBUTES
    private int musicVolume = 50;
    private int fxVolume = 100;

    private void Start()
    {
        musicVolume = SavedDataController.instance.SettingsSavedData.MusicVolume;
        fxVolume = SavedDataController.instance.SettingsSavedData.FxVolume;
    }

    private void Update()
    {
        checkBackButton();
    }

    public void backMainMenu()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");
        cameraMenu.moveToMainMenu();
    }

    private void checkBackButton()
    {
        // Escape acts only while the camera is at the achievements menu; moveToMainMenu sets the
        // location to MainMenu at once, so a second press during the camera move does nothing.
        if (Input.GetKeyDown(KeyCode.Escape) && (cameraMenu.CameraLocation == CameraMenuController.CameraMenuLocation.AchievementsMenu))
        {
            backMainMenu();
        }
    }
}
