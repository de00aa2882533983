/*
 * Places the shield items inside content on start and keeps content's vertical scroll between
 * minHegith and maxHeight. It also holds the currently equipped GearShieldItem and the list that
 * items add themselves to when they load.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GearShieldList : MonoBehaviour
{
    private GearShieldItem equippedGearShieldItem;
    public RectTransform content;
    public float maxHeight;
    public float minHegith;
    private Vector3 auxVec;

    /// <summary>
    /// Children are placed from y = 105 downward, 85 units apart: 105, 20, -65, -150 and so on.
    /// </summary>
    private float firstElementPos = 105.0f;
    private float distanceBetweenElements = 85.0f;

    private List<GearShieldItem> shieldsItemsList = new List<GearShieldItem>();

    public GearShieldItem EquippedGearShieldItem
    {
        get
        {
            return equippedGearShieldItem;
        }

        set
        {
            equippedGearShieldItem = value;
        }
    }

    public List<GearShieldItem> ShieldsItemsList
    {
        get
        {
            return shieldsItemsList;
        }

        set
        {
            shieldsItemsList = value;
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
            // Placement follows hierarchy child order, and x is reset to 0 for every child.
            content.transform.GetChild(i).GetComponent<RectTransform>().anchoredPosition = auxVec;

            elementPos -= distanceBetweenElements;

        }
    }

    /// <summary>
    /// The Vector2 argument is not read. After each move, content's local y is snapped back into
    /// minHegith..maxHeight, with x and z kept.
    /// </summary>
    public void listMooved(Vector2 vec)
    {
        if (content.localPosition.y > maxHeight)
        {
            auxVec.Set(content.localPosition.x, maxHeight, content.localPosition.z);
            content.localPosition = auxVec;
        }
        else if(content.localPosition.y < minHegith)
        {
            auxVec.Set(content.localPosition.x, minHegith, content.localPosition.z);
            content.localPosition = auxVec;
        }
    }
}
