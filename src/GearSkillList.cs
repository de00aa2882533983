using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Skill list: same fixed layout and scroll clamping as the shield list.
/// </summary>
public class GearSkillList : MonoBehaviour
{
    private GearSkillItem equippedGearSkillItem;
    public RectTransform content;
    public float maxHeight;
    public float minHegith;
    private Vector3 auxVec;

    /// <summary>
    /// Items are placed at y = 105 - 85*i.
    /// </summary>
    private float firstElementPos = 105.0f;
    private float distanceBetweenElements = 85.0f;

    private List<GearSkillItem> skillItemsList = new List<GearSkillItem>();

    public GearSkillItem EquippedGearSkillItem
    {
        get
        {
            return equippedGearSkillItem;
        }

        set
        {
            equippedGearSkillItem = value;
        }
    }

    public List<GearSkillItem> SkillItemsList
    {
        get
        {
            return skillItemsList;
        }

        set
        {
            skillItemsList = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        auxVec = new Vector3();

        sortElements();
    }

    private void sortElements()
    {
        float elementPos = firstElementPos;

        for (int i = 0; i < content.transform.childCount; i++)
        {
            auxVec.Set(0, elementPos, 0);
            content.transform.GetChild(i).GetComponent<RectTransform>().anchoredPosition = auxVec;

            elementPos -= distanceBetweenElements;

        }
    }

    /// <summary>
    /// The argument is unused; the content is clamped to the range from minHegith to maxHeight.
    /// </summary>
    public void listMooved(Vector2 vec)
    {
        if (content.localPosition.y > maxHeight)
        {
            auxVec.Set(content.localPosition.x, maxHeight, content.localPosition.z);
            content.localPosition = auxVec;
        }
        else if (content.localPosition.y < minHegith)
        {
            auxVec.Set(content.localPosition.x, minHegith, content.localPosition.z);
            content.localPosition = auxVec;
        }
    }
}
