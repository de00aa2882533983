/*
 * Shop dialog for a single weapon. createWeaponModalWindow copies the item's ID, level, price
 * table and upgrade descriptions into fields and fills the UI. The buy button checks money, then
 * opens either a purchase confirmation whose yes action is buyWeapon or an error message.
 * buyWeapon records the unlock or level-up, saves, withdraws the price and posts
 * "moneyValueChanged". It then advances the local level and refreshes both this view and the gear
 * item. Equip passes through to the gear item when the weapon is owned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class WeaponModalWindow : MonoBehaviour
{
    private string weaponID;
    private string weaponNameString;
    private int weaponLevelInt;
    /// <summary>
    /// Prices are indexed by the current level. Index 0 is the purchase price and index n is the
    /// upgrade from level n to n+1, so the table needs at least WeaponMaxLevel entries.
    /// </summary>
    private int[] weaponPrices;
    /// <summary>
    /// Entry level - 1 is shown only for levels 1 through WeaponMaxLevel - 1, so WeaponMaxLevel - 1
    /// entries are needed.
    /// </summary>
    private string[] weaponUpdateDescriptions;
    private GearWeaponItem gearWeaponItem;

    public Image weaponImage;
    public Text weaponName;
    public Text weaponLevel;
    public Text weaponPrice;
    public Text description;
    public Text updateDescription;
    public Text upgradeObjectDescription;
    public Button buyButton;
    public Text buyButtonText;
    public GameObject equippedIcon;

    public Color basePriceColor;

    public void createWeaponModalWindow(GearWeaponItem gearWeaponItem, string weaponID, Sprite weaponImage, string title, int level, int[] prices, string description, string[] updateDescriptions, string upgradeObjectDescription)
    {
        this.weaponID = weaponID;
        this.weaponNameString = title;
        this.weaponLevelInt = level;
        this.weaponPrices = prices;
        this.weaponUpdateDescriptions = updateDescriptions;
        this.gearWeaponItem = gearWeaponItem;

        this.weaponImage.sprite = weaponImage;
        this.weaponName.text = title;
        this.description.text = description;
        this.upgradeObjectDescription.text = upgradeObjectDescription;

        buyButton.gameObject.SetActive(true);

        // Level 0 means not owned. Example: with prices {100, 250, 500}, a max level of 3 and
        // level 1, the button reads "Upgrade" at 250, and the price turns red if money is below
        // 250.
        if (level == 0)
        {
            weaponLevel.text = "Not Owned";

            buyButtonText.text = "Buy";
            weaponPrice.text = prices[level].ToString();

            // Red only marks the price; buyButtonPressed repeats the money check before any
            // purchase goes through.
            if ((SavedDataController.instance.ScoreSavedData.Money - prices[level]) < 0)
            {
                weaponPrice.color = new Color(1f, 0f, 0f);
            }
            else
            {
                weaponPrice.color = basePriceColor;
            }
        }
        else
        {
            weaponLevel.text = "LEVEL: " + level.ToString();

            if (weaponLevelInt < this.gearWeaponItem.WeaponMaxLevel)
            {
                buyButtonText.text = "Upgrade";
                weaponPrice.text = prices[level].ToString();
                if ((SavedDataController.instance.ScoreSavedData.Money - prices[level]) < 0)
                {
                    weaponPrice.color = new Color(1f, 0f, 0f);
                }
                else
                {
                    weaponPrice.color = basePriceColor;
                }
            }
            else
            {
                weaponPrice.text = "Max. Level";
                weaponPrice.color = basePriceColor;
                buyButton.gameObject.SetActive(false);
            }
        }


        string aux;

        // Neither an unowned weapon nor a maxed one shows an upgrade description.
        if (level == 0 || level == this.gearWeaponItem.WeaponMaxLevel)
        {
            aux = string.Empty;
        }
        else
        {
            aux = updateDescriptions[level - 1];
        }

        updateDescription.text = aux;

        // The equipped marker copies the gear item's marker state at the moment the window opens.
        equippedIcon.SetActive(gearWeaponItem.equippedIcon.activeSelf); 

        this.gameObject.SetActive(true);
    }

    public void closeModalWindow()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");
        this.gameObject.SetActive(false);
    }

    public void buyButtonPressed()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");
        // Money exactly equal to the price is enough, since the test allows a difference of zero.
        if ((SavedDataController.instance.ScoreSavedData.Money - weaponPrices[weaponLevelInt]) >= 0)
        {
            string title = "Purchase confirmation";
            string description;
            if (weaponLevelInt == 0)
            {
                description = "Do you want to spend " + weaponPrices[weaponLevelInt] + " Bits to buy " + weaponNameString + "?";
            }
            else
            {
                description = "Do you want to spend " + weaponPrices[weaponLevelInt] + " Bits to upgrade " + weaponNameString + "?";
            }

            // buyWeapon runs only if the player confirms in the generic dialog, and it reads
            // weaponLevelInt again at that point.
            MenuGeneralCanvasController.instance.createModalWindow(title, description, buyWeapon, null, true);
        }
        else
        {
            string title = "Purchase error";
            string description;
            if (weaponLevelInt == 0)
            {
                description = "You don't have enough Bits to purchase " + weaponNameString;
            }
            else
            {
                description = "You don't have enough Bits to upgrade " + weaponNameString;
            }

            MenuGeneralCanvasController.instance.createInfoModalWindow(title, description);
        }
    }

    public void buyWeapon()
    {
        // Level 0 adds a new unlock; otherwise the stored level is set to the current level plus
        // one. Each path sends its own analytics event.
        if (weaponLevelInt == 0)
        {
            SavedDataController.instance.UnlockedItemsSavedData.addUnlockedWeapon(weaponID);

            string eventName = "weaponBought";
            var parameters = new Dictionary<string, object>();
            parameters.Add("weapon", weaponID);
            Analytics.CustomEvent(eventName, parameters);
        }
        else
        {
            SavedDataController.instance.UnlockedItemsSavedData.updateUnlockedWeapon(weaponID, weaponLevelInt + 1);

            string eventName = "weaponUpgrade";
            var parameters = new Dictionary<string, object>();
            parameters.Add("weapon", weaponID);
            parameters.Add("level", weaponLevelInt + 1);
            Analytics.CustomEvent(eventName, parameters);
        }

        SavedDataController.instance.saveUnlockedItemsSavedData();

        // The price is read before weaponLevelInt is incremented, so it is the price of the step
        // just bought.
        SavedDataController.instance.ScoreSavedData.withdrawMoney(weaponPrices[weaponLevelInt]);
        SavedDataController.instance.saveScoreSavedData();

        NotificationCenter.DefaultCenter.PostNotification(this, "moneyValueChanged");

        // After the increment the window shows the new level without being reopened. Example:
        // buying at level 0 with a max of 3 moves to level 1 and shows prices[1] and
        // updateDescriptions[0].
        weaponLevelInt++;

        weaponLevel.text = "LEVEL: " + weaponLevelInt.ToString();

        if (weaponLevelInt < gearWeaponItem.WeaponMaxLevel)
        {
            weaponPrice.text = weaponPrices[weaponLevelInt].ToString();
            updateDescription.text = weaponUpdateDescriptions[weaponLevelInt - 1];

            buyButtonText.text = "Upgrade";

            // Only the unaffordable case is recoloured here; otherwise the price keeps the colour
            // it had before the purchase.
            if ((SavedDataController.instance.ScoreSavedData.Money - weaponPrices[weaponLevelInt]) < 0)
            {
                weaponPrice.color = new Color(1f, 0f, 0f);
            }
        }
        else
        {
            weaponPrice.text = "Max. Level";

            weaponPrice.color = basePriceColor;

            updateDescription.text = string.Empty;

            buyButton.gameObject.SetActive(false);
        }

        // This runs after all the saves above, so anything the gear item reads from saved data
        // already includes the purchase.
        gearWeaponItem.loadWeaponItemData();
    }

    public void equipWeapon()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");
        // Equipping requires ownership, meaning a level above 0; an unowned weapon gets an error
        // message instead.
        if (weaponLevelInt > 0)
        {
            gearWeaponItem.equipWeapon();

            string title = "Weapon equipped";
            string description = weaponNameString + " equipped!";

            equippedIcon.SetActive(true);

            MenuGeneralCanvasController.instance.createInfoModalWindow(title, description);
        }
        else
        {
            string title = "Equip error";
            string description = "You don't own " + weaponNameString;

            MenuGeneralCanvasController.instance.createInfoModalWindow(title, description);
        }
    }
}
