/*
 * Shows one shield in the gear list. Start reads the max level from the prefab's Shield component,
 * then looks up the saved unlock for the prefixed id. It shows either the owned level and next
 * upgrade price, or "Not Owned" with the unlock price. prices[level] is the price of the next step
 * in both cases. The price turns red while saved money is below it, checked on load, on enable,
 * and on the "moneyValueChanged" notification. When the saved equipped id matches, the item equips
 * itself: it moves the icon within its parent GearShieldList, writes its id, resource path and
 * level to the gear save, and posts "shieldChanged".
 */
using UnityEngine;
using UnityEngine.UI;

public class GearShieldItem : MonoBehaviour
{
    public GameObject shieldPrefab;
    public string prefabName;

    public string id;
    public string shieldName;
    /// <summary>
    /// Owned level, with 0 meaning not owned. It indexes prices, so prices needs an entry for every
    /// level below ShieldMaxLevel.
    /// </summary>
    public int level;
    public int[] prices;
    public string description;
    public string[] updateDescriptions;

    public Image shieldImage;

    public Text shieldNameText;
    public Text levelText;
    public Text currentPriceText;

    public GameObject blackPanel;
    public GameObject equippedIcon;

    public ShieldModalWindow shieldModalView;

    /// <summary>
    /// Read from the prefab in Start. At this level or above there is no next price to show or
    /// compare.
    /// </summary>
    private int shieldMaxLevel;

    private Color basePriceColor;

    public int ShieldMaxLevel
    {
        get
        {
            return shieldMaxLevel;
        }

        set
        {
            shieldMaxLevel = value;
        }
    }

    private void Awake()
    {
        // Prefixed once per instance. The saved unlock lookup, the equip id and the modal window
        // all see "shield_" followed by the inspector value.
        id = "shield_" + id;

        // Captured before anything recolours the text. This is the colour restored when money is
        // enough.
        basePriceColor = currentPriceText.color;

        NotificationCenter.DefaultCenter.AddObserver(this, "moneyValueChanged");
    }

    // Use this for initialization
    void Start()
    {
        // Must be set before loading, because loadShieldItemData compares level with it.
        ShieldMaxLevel = shieldPrefab.GetComponent<Shield>().levelMax;
        loadShieldItemData();
    }

    void OnEnable()
    {
        // Can run before Start has loaded the level; at max level there is no next price and the
        // base color is kept.
        if (SavedDataController.instance != null && level < ShieldMaxLevel && SavedDataController.instance.ScoreSavedData.Money < prices[level])
        {
            currentPriceText.color = new Color(1, 0, 0);
        }
        else
        {
            currentPriceText.color = basePriceColor;
        }
    }

    public void loadShieldItemData()
    {
        if(checkValidArguments())
        {
            // set item values
            shieldNameText.text = shieldName;

            UnlockedShield unlockedShield = SavedDataController.instance.UnlockedItemsSavedData.getUnlockedShield(id);

            if (unlockedShield != null)
            {
                //Item already unlocked
                blackPanel.SetActive(false);
                level = unlockedShield.level;
                levelText.text = "LEVEL: " + unlockedShield.level;
                // Example with prices {100, 250, 500} and max level 3: owned at level 1 shows 250
                // from prices[1]; owned at level 3 shows "(Max. Level)" and reads no price.
                if (level < ShieldMaxLevel)
                {
                    currentPriceText.text = prices[level].ToString();

                    if (SavedDataController.instance.ScoreSavedData.Money < prices[level])
                    {
                        currentPriceText.color = new Color(1, 0, 0);
                    }
                }
                else
                {
                    currentPriceText.text = "(Max. Level)";
                }
            }
            else
            {
                // Not owned is stored as level 0, so prices[0] serves as the unlock price through
                // the same index used everywhere else.
                level = 0;
                levelText.text = "Not Owned";
                currentPriceText.text = prices[0].ToString();

                if (SavedDataController.instance.ScoreSavedData.Money < prices[level])
                {
                    currentPriceText.color = new Color(1, 0, 0);
                }
            }

            // Equipping from saved data rebuilds the parent list's equipped reference after each
            // load. It also writes and saves the gear data again.
            if (SavedDataController.instance.GearSavedData.EquippedGearShieldItemID == id)
            {
                equipShield();
            }
            else
            {
                equippedIcon.SetActive(false);
            }

            // Only items that pass validation are added to the parent list.
            GetComponentInParent<GearShieldList>().ShieldsItemsList.Add(this);
        }

    }

    /// <summary>
    /// Logs and returns false at the first missing value: empty id, empty name, or no prices. The
    /// item is then left with its inspector values.
    /// </summary>
    private bool checkValidArguments()
    {
        if (id == null || id.Equals(string.Empty))
        {
            Debug.Log("ERROR: El item de tienda " + gameObject.name + " no tiene ninguna ID asignada");
            return false;
        }
        if (shieldName == null || shieldName.Equals(string.Empty))
        {
            Debug.Log("ERROR: El item de tienda " + gameObject.name + " no tiene ningún nombre asignado");
            return false;
        }
        if (prices.Length == 0)
        {
            Debug.Log("ERROR: El item de tienda " + gameObject.name + " no tiene ningun precio asignado");
            return false;
        }
        return true;
    }

    public void openShieldModalWindow()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        shieldModalView.createShieldModalWindow(this, id, shieldImage.sprite, shieldName, level, prices, description, updateDescriptions);
    }

    public void equipShield()
    {
        // Requires a GearShieldList on this object or a parent; that list tracks the single
        // equipped shield.
        GearShieldList shieldsList = GetComponentInParent<GearShieldList>();
        if (shieldsList.EquippedGearShieldItem != null)
        {
            shieldsList.EquippedGearShieldItem.equippedIcon.SetActive(false);
        }

        equippedIcon.SetActive(true);

        shieldsList.EquippedGearShieldItem = this;

        SavedDataController.instance.GearSavedData.EquippedGearShieldItemID = id;
        SavedDataController.instance.GearSavedData.EquippedShield = "Prefabs/Shields/" + prefabName;
        // The level is stored as it is at equip time, next to the Resources path built from
        // prefabName.
        SavedDataController.instance.GearSavedData.ShieldLevel = level;
        SavedDataController.instance.saveGearSavedData();

        // Posted only after the gear data is saved.
        NotificationCenter.DefaultCenter.PostNotification(this, "shieldChanged");
    }

    /*METODOS RECEPCIÓN NOTIFICACIONES*/
    private void moneyValueChanged()
    {
        // At max level there is nothing to buy, so the base colour is used.
        if(level < ShieldMaxLevel)
        {
            if (SavedDataController.instance.ScoreSavedData.Money < prices[level])
            {
                currentPriceText.color = new Color(1, 0, 0);
            }
            else
            {
                currentPriceText.color = basePriceColor;
            }
        }
        else
        {
            currentPriceText.color = basePriceColor;
        }
        

    }
}
