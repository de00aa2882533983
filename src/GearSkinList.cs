/*
 * Places the skin items on start and clamps content's vertical scroll between minHegith and
 * maxHeight. Start also overwrites maxHeight from the number of items. The class holds the
 * currently equipped GearSkinItem and the list that skin items add themselves to when loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GearSkinList : MonoBehaviour
{
    /// <summary>
    /// Not read by any script.
    /// </summary>
    public string defaultSkinID;

    private GearSkinItem equippedGearSkinItem;
    public RectTransform content;

    public float maxHeight;
    public float minHegith;

    private Vector3 auxVec;

    /// <summary>
    /// Children go from y = 105 downward, 85 units apart: 105, 20, -65, and so on.
    /// </summary>
    private float firstElementPos = 105.0f;
    private float distanceBetweenElements = 85.0f;

    private List<GearSkinItem> skinItemsList = new List<GearSkinItem>();

    public GearSkinItem EquippedGearSkinItem
    {
        get
        {
            return equippedGearSkinItem;
        }

        set
        {
            equippedGearSkinItem = value;
        }
    }

    public List<GearSkinItem> SkinItemsList
    {
        get
        {
            return skinItemsList;
        }

        set
        {
            skinItemsList = value;
        }
    }

    // Use this for initialization
    void Start()
    {
        auxVec = new Vector3();

        sortElements();

        // For n children under the first child's first child, the result is 65*n + (5*n - 1),
        // because the - 1 binds to 5*n. With n = 4 that is 260 + 19 = 279. It replaces any
        // inspector value before the first clamp.
        maxHeight = 65 * transform.GetChild(0).GetChild(0).childCount + (5 * transform.GetChild(0).GetChild(0).childCount - 1);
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
    /// The Vector2 is not read. Content's local y is pulled back to maxHeight or minHegith when it
    /// passes either bound.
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
