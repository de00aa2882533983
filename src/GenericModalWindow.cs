using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reusable yes/no dialog. The callbacks are held until a button is pressed.
/// </summary>
public class GenericModalWindow : MonoBehaviour {

    public Text titleText;
    public Text descriptionText;

    bool closeOnYes;

    Action methodYes;
    Action methodNo;


    public void createGenericModalWindow(string title, string description, Action methodYes, Action methodNo, bool closeOnYES)
    {
        titleText.text = title;
        descriptionText.text = description;
        this.closeOnYes = closeOnYES;

        this.methodYes = methodYes;
        this.methodNo = methodNo;

        this.gameObject.SetActive(true);
    }


    public void closeModalWindow()
    {
        this.gameObject.SetActive(false);
    }

    public void yesButtonPressed()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        // The yes callback may open another dialog on this same window, so it runs last, with the
        // action taken before this press clears it.
        Action pressedYes = methodYes;

        // When closeOnYes is false the window stays open, e.g. for a callback that reuses it. The
        // flag resets to true before the callback, so the rule applies to one press only.
        if (closeOnYes)
        {
            methodYes = null;
            closeModalWindow();
        }
       
        closeOnYes = true;

        if (pressedYes != null)
        {
            pressedYes();
        }
    }

    public void noButtonPressed()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        // The callback is cleared so a later dialog without a no action does not rerun it.
        if (methodNo != null)
        {
            methodNo();
            methodNo = null;
        }
        closeModalWindow();
    }
}
