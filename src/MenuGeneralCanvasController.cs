/*
 * Scene-wide access point for the menu's two dialogs. The first instance to wake becomes the
 * static instance, and its two create methods forward directly to the generic yes/no window and
 * the info window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MenuGeneralCanvasController : MonoBehaviour {

    public static MenuGeneralCanvasController instance;

    public GenericModalWindow modalWindow;
    public InfoModalWindow infoModalWindow;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void createModalWindow(string title, string description, Action methodYes, Action methodNo, bool closeOnYES)
    {
        modalWindow.createGenericModalWindow(title, description, methodYes, methodNo, closeOnYES);
    }

    public void createInfoModalWindow(string title, string description)
    {
        infoModalWindow.createInfoModalWindow(title, description);
    }

}
