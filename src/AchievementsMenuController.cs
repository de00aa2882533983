using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Despite its name and file, the back key here only acts while the camera reports SettingsMenu.
/// </summary>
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
        // Escape is the Android back key, so it returns to the main menu only from this section.
        if (Input.GetKeyDown(KeyCode.Escape) && (cameraMenu.CameraLocation == CameraMenuController.CameraMenuLocation.SettingsMenu))
        {
            backMainMenu();
        }
    }
}
