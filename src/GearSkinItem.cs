/*
 * Shows one skin in the gear list. A skin is bought once with chips rather than upgraded. An
 * unlocked skin shows "Owned" in the base colour; otherwise the item shows its price, red while
 * saved chips are below it. Start loads this state, while OnEnable and the "chipsValueChanged"
 * notification refresh only the colour. Equipping marks this item in the parent GearSkinList,
 * stores the id and the gear and eye resource paths in the gear save, saves, and posts
 * "skinChanged".
 */
using UnityEngine;
using UnityEngine.UI;

public class GearSkinItem : MonoBehaviour
{
    /// <summary>
    /// Names of the two resources a skin combines, looked up under Skins/Gear and Skins/Eye.
    /// </summary>
    public string GearPrefabName;
    public string EyePrefabName;

    public string id;
    public string skinName;
    /// <summary>
    /// Single purchase price in chips, with no levels.
    /// </summary>
    public int price;
    public string description;

    public Image skinImage;

    public Text skinNameText;
    public Text currentPriceText;

    public GameObject blackPanel;
    public GameObject equippedIcon;

    public SkinModalWindow skinModalView;

    private Color basePriceColor;

    private void Awake()
    {
        // Prefixed once, so saves and lookups use "skin_" followed by the inspector value.
        id = "skin_" + id;

        basePriceColor = currentPriceText.color;

        NotificationCenter.DefaultCenter.AddObserver(this, "chipsValueChanged");
    }

    // Use this for initialization
    void Start()
    {
        loadSkinItemData();
    }

    void OnEnable()
    {
        // An owned skin is never shown in red, whatever the chip count.
        if (SavedDataController.instance != null && SavedDataController.instance.UnlockedItemsSavedData.getUnlockedSkin(id) == null && SavedDataController.instance.ScoreSavedData.Chips < price)
        {
            currentPriceText.color = new Color(1, 0, 0);
        }
        else
        {
            currentPriceText.color = basePriceColor;
        }
    }

    public void loadSkinItemData()
    {
        if(checkValidArguments())
        {
            // set item values
            skinNameText.text = skinName;

            UnlockedSkin unlockedSkin = SavedDataController.instance.UnlockedItemsSavedData.getUnlockedSkin(id);

            if (unlockedSkin != null)
            {
                //Item already unlocked
                blackPanel.SetActive(false);
                // Owned skins always show the base colour, even if the text was red before.
                currentPriceText.color = basePriceColor;
                currentPriceText.text = "Owned";
            }
            else
            {
                currentPriceText.text = price.ToString();

                if (SavedDataController.instance.ScoreSavedData.Chips < price)
                {
                    currentPriceText.color = new Color(1, 0, 0);
                }
            }

            // A matching saved id re-equips the skin on load, restoring the list's equipped
            // reference.
            if (SavedDataController.instance.GearSavedData.EquippedGearSkinItemID == id)
            {
                equipSkin();
            }
            else
            {
                equippedIcon.SetActive(false);
            }

            GetComponentInParent<GearSkinList>().SkinItemsList.Add(this);
        }

    }

    /// <summary>
    /// Only the id and name are checked here; price is not.
    /// </summary>
    private bool checkValidArguments()
    {
        if (id == null || id.Equals(string.Empty))
        {
            Debug.Log("ERROR: El item de tienda " + gameObject.name + " no tiene ninguna ID asignada");
            return false;
        }
        if (skinName == null || skinName.Equals(string.Empty))
        {
            Debug.Log("ERROR: El item de tienda " + gameObject.name + " no tiene ningún nombre asignado");
            return false;
        }
        return true;
    }

    public void openSkinModalWindow()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        skinModalView.createSkinModalWindow(this, id, skinImage.sprite, skinName, price, description);
    }

    public void equipSkin()
    {
        // Requires a GearSkinList on this object or a parent; it tracks the single equipped skin.
        GearSkinList skinsList = GetComponentInParent<GearSkinList>();
        if (skinsList.EquippedGearSkinItem != null)
        {
            skinsList.EquippedGearSkinItem.equippedIcon.SetActive(false);
        }

        equippedIcon.SetActive(true);

        skinsList.EquippedGearSkinItem = this;

        SavedDataController.instance.GearSavedData.EquippedGearSkinItemID = id;
        SavedDataController.instance.GearSavedData.EquippedSkinGear = "Skins/Gear/" + GearPrefabName;
        SavedDataController.instance.GearSavedData.EquippedSkinEye = "Skins/Eye/" + EyePrefabName;
        // Both paths and the id are saved together before "skinChanged" is posted.
        SavedDataController.instance.saveGearSavedData();

        NotificationCenter.DefaultCenter.PostNotification(this, "skinChanged");
    }

    /*METODOS RECEPCIÓN NOTIFICACIONES*/
    private void chipsValueChanged()
    {
        // Red only while the skin is still locked and the chips fall short of price.
        if (SavedDataController.instance.UnlockedItemsSavedData.getUnlockedSkin(id) == null && SavedDataController.instance.ScoreSavedData.Chips < price)
        {
            currentPriceText.color = new Color(1, 0, 0);
        }
        else
        {
            currentPriceText.color = basePriceColor;
        }
    }
}
