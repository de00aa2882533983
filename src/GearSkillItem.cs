/*
 * Shows one active skill in the gear list. Start reads the max level from the prefab's
 * ActiveSkill, then loads the saved unlock for the "skill_" id. It shows the owned level with
 * prices[level] as the next upgrade cost, "(Max. Level)" at the top level, or "Not Owned" with
 * prices[0]. The price text is red while saved money is below that price, checked on enable, at
 * load, and on "moneyValueChanged". Equipping clears the previous item's icon, marks this item in
 * the parent GearSkillList, and saves its id, resource path and level to the gear data.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearSkillItem : MonoBehaviour
{
    public GameObject skillPrefab;
    public string prefabName;

    public string id;
    public string skillName;
    /// <summary>
    /// 0 means not owned; otherwise it is the owned level. It indexes prices, which needs an entry
    /// for each level below SkillMaxLevel.
    /// </summary>
    public int level;
    public int[] prices;
    public string description;
    public string[] updateDescriptions;

    public Image skillImage;

    public Text skillNameText;
    public Text levelText;
    public Text currentPriceText;

    public GameObject blackPanel;
    public GameObject equippedIcon;

    public SkillModalWindow skillModalView;

    private int skillMaxLevel;

    private Color basePriceColor;

    public int SkillMaxLevel
    {
        get
        {
            return skillMaxLevel;
        }

        set
        {
            skillMaxLevel = value;
        }
    }

    private void Awake()
    {
        // Applied once in Awake, so every lookup and save uses "skill_" followed by the inspector
        // value.
        id = "skill_" + id;

        // The colour from the scene, restored whenever money covers the price.
        basePriceColor = currentPriceText.color;

        NotificationCenter.DefaultCenter.AddObserver(this, "moneyValueChanged");
    }

    // Use this for initialization
    void Start()
    {
        // Needed before loadSkillItemData, which compares level against it.
        SkillMaxLevel = skillPrefab.GetComponent<ActiveSkill>().levelMax;
        loadSkillItemData();
    }

    void OnEnable()
    {
        // At max level there is no next price, so the base color is kept.
        if (SavedDataController.instance != null && level < SkillMaxLevel && SavedDataController.instance.ScoreSavedData.Money < prices[level])
        {
            currentPriceText.color = new Color(1, 0, 0);
        }
        else
        {
            currentPriceText.color = basePriceColor;
        }
    }

    public void loadSkillItemData()
    {
        if(checkValidArguments())
        {
            // set item values
            skillNameText.text = skillName;

            UnlockedSkill unlockedSkill = SavedDataController.instance.UnlockedItemsSavedData.getUnlockedSkill(id);

            if (unlockedSkill != null)
            {
                //Item already unlocked
                blackPanel.SetActive(false);
                level = unlockedSkill.level;
                levelText.text = "LEVEL: " + unlockedSkill.level;

                // Example with levelMax 3 and prices {50, 120, 300}: owned at level 2 shows 300;
                // owned at level 3 shows "(Max. Level)" and reads no price.
                if (level < SkillMaxLevel)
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
                // Level 0 lets prices[0] act as the unlock price, using the same index as the
                // owned case.
                level = 0;
                levelText.text = "Not Owned";
                currentPriceText.text = prices[0].ToString();

                if (SavedDataController.instance.ScoreSavedData.Money < prices[level])
                {
                    currentPriceText.color = new Color(1, 0, 0);
                }
            }

            // A matching saved id re-equips this item, restoring the list's equipped reference and
            // saving the gear data again.
            if (SavedDataController.instance.GearSavedData.EquippedGearSkillItemID == id)
            {
                equipSkill();
            }
            else
            {
                equippedIcon.SetActive(false);
            }

            // Only reached when validation passes, so invalid items stay out of the list.
            GetComponentInParent<GearSkillList>().SkillItemsList.Add(this);
        }

    }

    /// <summary>
    /// Stops at the first problem (empty id, empty name, or no prices), logs it, and leaves the
    /// item unloaded.
    /// </summary>
    private bool checkValidArguments()
    {
        if (id == null || id.Equals(string.Empty))
        {
            Debug.Log("ERROR: El item de tienda " + gameObject.name + " no tiene ninguna ID asignada");
            return false;
        }
        if (skillName == null || skillName.Equals(string.Empty))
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

    public void openSkillModalWindow()
    {
        GetComponent<SoundFXController>().playClip("buttonClick");

        skillModalView.createSkillModalWindow(this, id, skillImage.sprite, skillName, level, prices, description, updateDescriptions);
    }

    public void equipSkill()
    {
        // Requires a GearSkillList on this object or a parent; it holds the one equipped skill.
        GearSkillList skillsList = GetComponentInParent<GearSkillList>();
        if (skillsList.EquippedGearSkillItem != null)
        {
            skillsList.EquippedGearSkillItem.equippedIcon.SetActive(false);
        }

        equippedIcon.SetActive(true);

        skillsList.EquippedGearSkillItem = this;

        SavedDataController.instance.GearSavedData.EquippedGearSkillItemID = id;
        // Resources path for the skill prefab. The level saved with it is the level at equip time.
        SavedDataController.instance.GearSavedData.EquippedSkill = "Prefabs/Skills/ActiveSkills/" + prefabName;
        SavedDataController.instance.GearSavedData.SkillLevel = level;
        SavedDataController.instance.saveGearSavedData();
    }

    /*METODOS RECEPCIÓN NOTIFICACIONES*/
    private void moneyValueChanged()
    {
        // Above or at max level there is no price to compare, so the base colour is used.
        if (level < SkillMaxLevel)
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
