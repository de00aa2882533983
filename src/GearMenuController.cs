/*
 * Drives the gear menu's four tabs: weapons, shields, skills and skins. Each tab method plays a
 * click, shows its own list, hides the other three, and moves the highlight to its button.
 * changePressedButtonColor keeps lastPressedButton as the single highlighted button. Every frame,
 * pressing Escape while the camera sits at the gear menu closes any open generic or info window
 * and returns to the main menu. restartGearMenu resets the menu to the weapons tab and closes the
 * weapon window.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearMenuController : MonoBehaviour
{
    public CameraMenuController cameraMenu;

    public RectTransform weaponsList;
    public RectTransform shieldsList;
    public RectTransform skillsList;
    public RectTransform skinsList;

    public Button weaponsButton;
    public Button shieldsButton;
    public Button skillsButton;
    public Button skinsButton;

    /// <summary>
    /// Null until the first tab is highlighted. On the next highlight, this button's colour is
    /// restored to defaultButtonColor.
    /// </summary>
    private Button lastPressedButton;

    public Color defaultButtonColor;
    public Color pressedButtonColor;

    public InfoModalWindow infoMW;
    public GenericModalWindow genericMW;
    public WeaponModalWindow weaponMW;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        checkBackButton();
    }

    /// <summary>
    /// Resets the menu without a click sound. It only shows the weapons list and highlights the
    /// weapons button.
    /// </summary>
    public void restartGearMenu()
    {
        weaponsList.gameObject.SetActive(true);
        shieldsList.gameObject.SetActive(false);
        skillsList.gameObject.SetActive(false);
        skinsList.gameObject.SetActive(false);

        changePressedButtonColor(weaponsButton);

        // Only the weapon window is closed here; the generic and info windows are left as they
        // are.
        if(weaponMW.gameObject.activeSelf)
        {
            weaponMW.closeModalWindow();
        }
    }

    public void setWeaponsList()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        weaponsList.gameObject.SetActive(true);
        shieldsList.gameObject.SetActive(false);
        skillsList.gameObject.SetActive(false);
        skinsList.gameObject.SetActive(false);

        changePressedButtonColor(weaponsButton);
    }

    public void setShieldsList()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        weaponsList.gameObject.SetActive(false);
        shieldsList.gameObject.SetActive(true);
        skillsList.gameObject.SetActive(false);
        skinsList.gameObject.SetActive(false);

        changePressedButtonColor(shieldsButton);
    }

    public void setSkillsList()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        weaponsList.gameObject.SetActive(false);
        shieldsList.gameObject.SetActive(false);
        skillsList.gameObject.SetActive(true);
        skinsList.gameObject.SetActive(false);

        changePressedButtonColor(skillsButton);
    }

    public void setSkinsList()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        weaponsList.gameObject.SetActive(false);
        shieldsList.gameObject.SetActive(false);
        skillsList.gameObject.SetActive(false);
        skinsList.gameObject.SetActive(true);

        changePressedButtonColor(skinsButton);
    }

    private void changePressedButtonColor(Button pressedButton)
    {
        // Null on the first call, when no button has been highlighted yet.
        if(lastPressedButton != null)
        {
            lastPressedButton.GetComponent<Image>().color = defaultButtonColor;
        }

        pressedButton.GetComponent<Image>().color = pressedButtonColor;

        lastPressedButton = pressedButton;
    }

    public void backMainMenu()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        cameraMenu.moveToMainMenu();
    }

    private void checkBackButton()
    {
        // Update runs whenever this object is active. The camera-location check keeps Escape from
        // acting while another menu is on screen.
        if (Input.GetKeyDown(KeyCode.Escape) && cameraMenu.CameraLocation == CameraMenuController.CameraMenuLocation.GearMenu)
        {
            if(genericMW.gameObject.activeSelf)
            {
                genericMW.closeModalWindow();
            } 
            if(infoMW.gameObject.activeSelf)
            {
                infoMW.closeModalWindow();
            }
            
            // Runs even when a window was just closed, so a single Escape both closes the window
            // and leaves the menu.
            backMainMenu();
        }
    }
}
