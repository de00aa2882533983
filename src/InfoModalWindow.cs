/*
 * A one-button info dialog. Create fills the title and description and shows the window; OK plays
 * the click sound and hides the window again, with no callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoModalWindow : MonoBehaviour {

    public Text titleText;
    public Text descriptionText;

    public void createInfoModalWindow(string title, string description)
    {
        titleText.text = title;
        descriptionText.text = description;

    
        this.gameObject.SetActive(true);
    }

    public void closeModalWindow()
    {
        this.gameObject.SetActive(false);
    }

    public void okButtonPressed()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");
        closeModalWindow();
    }

}
