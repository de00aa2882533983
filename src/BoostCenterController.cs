/*
 * Persistent singleton that collects one Boost from each child object and looks boosts up by id or
 * by a weighted random roll. On each "GameStarted" notification it shows and applies the boost
 * whose id is stored in saved gear data, then clears that id.
 */
using UnityEngine;
using System.Collections;
using System;

public class BoostCenterController : MonoBehaviour
{
    public static BoostCenterController instance;
    private Boost[] boosts;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
            boosts = new Boost[transform.childCount];
            for (int i = 0; i < transform.childCount; i++)
            {
                boosts[i] = transform.GetChild(i).GetComponent<Boost>();
            }
            NotificationCenter.DefaultCenter.AddObserver(this, "GameStarted");
        } else
        {
            // A duplicate hands its "GameStarted" registration to the surviving instance and
            // removes only its own component.
            NotificationCenter.DefaultCenter.AddObserver(instance, "GameStarted");
            Destroy(this);
        }
    }

    public Sprite[] getAllBoostIcons()
    {
        Sprite[] sprites = new Sprite[boosts.Length];
        for (int i = 0; i < boosts.Length; i++)
        {
            sprites[i] = boosts[i].icon;
        }
        return sprites;
    }

    public Boost getBoostById(string id)
    {
        for (int i = 0; i < boosts.Length; i++)
        {
            if (boosts[i].id.Equals(id))
            {
                return boosts[i];
            }
        }
        return null;
    }

    public Boost getBoostByProb()
    {
        float roll = UnityEngine.Random.value;
        float end = 0;
        Boost idResult = null;
        for (int i = 0; i < boosts.Length; i++)
        {
            // Walks cumulative ranges: with probabilities 0.5, 0.3 and 0.2, a roll of 0.6 misses
            // [0, 0.5] and lands in [0.5, 0.8], which picks the second boost.
            if (roll >= end && roll <= boosts[i].probabilty + end)
            {
                idResult = boosts[i];
                break;
            }
            end += boosts[i].probabilty;
        }

        // Reached when the probabilities sum to less than the roll; then any boost is picked
        // uniformly.
        if (idResult == null)
        {
            Debug.LogWarning("Boost aleatorio calculado sin tener en cuenta las probabilidades!");
            idResult = boosts[UnityEngine.Random.Range(0, boosts.Length)];
        }

        return idResult;
    }

    private IEnumerator useBoost()
    {
        string id = SavedDataController.instance.gearSavedData.BoostID;
        if (id != null)
        {
            PopUpNotificationController.instance.postNotification(getBoostById(id).descriptionUse);
            // The description shows for 1.5 seconds of scaled time before the effect applies.
            yield return new WaitForSeconds(1.5f);
            getBoostById(id).useBoost();
        }
        // The saved id is cleared and saved even when none was set, so a stored boost is consumed
        // by the game that starts with it.
        SavedDataController.instance.gearSavedData.BoostID = null;
        SavedDataController.instance.saveGearSavedData();
    }

    private void GameStarted()
    {
        StartCoroutine(useBoost());
    }
}
