/*
 * Quits the application after an expiry notice is closed, when the saved settings already flag
 * expiry or today's date has reached the configured one; reaching that date also sets and saves
 * the flag.
 */
using UnityEngine;
using System.Collections;
using System;

public class BetaCenterController : MonoBehaviour
{
    public int yearExpiration, monthExpiration, dayExpiration;

    void Start()
    {
        // The saved flag short-circuits the date test, so expiry sticks even if the device clock
        // is moved back.
        if (SavedDataController.instance.SettingsSavedData.AlphaExpired || hasAlphaExpired())
        {
            StartCoroutine(exitGame());
        }
    }

    private bool hasAlphaExpired()
    {
        DateTime actualTime = System.DateTime.Now;
        // year*10000 + month*100 + day makes integer order match calendar order.
        int actualDate = actualTime.Year * 10000 + actualTime.Month * 100 + actualTime.Day;
        int expirationDate = yearExpiration * 10000 + monthExpiration * 100 + dayExpiration;
        if (actualDate >= expirationDate)
        {
            SavedDataController.instance.SettingsSavedData.AlphaExpired = true;
            SavedDataController.instance.saveSettingsSavedData();
            return true;
        }
        return false;
    }

    private IEnumerator exitGame()
    {
        string message = "This alpha has expired. Follow us on our Facebook or Twitter page to find out GLITCH news!";
        MenuGeneralCanvasController.instance.createInfoModalWindow("Alpha Expired", message);
        // Checks once per frame until the modal is hidden.
        while (MenuGeneralCanvasController.instance.infoModalWindow.gameObject.activeSelf)
        {
            yield return null;
        }
        Application.Quit();
    }
}
