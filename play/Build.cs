// Helpers for the scene and prefab builders: objects, UI elements, buttons wired as the
// inspector wires them, and the objects that every scene holds.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
    public static GameObject Object(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Add<T>(this GameObject go, Action<T> set = null) where T : Component
    {
        T c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    public static GameObject UI(string name, Transform parent = null, bool active = true)
    {
        GameObject go = Object(name, parent, active);
        go.AddComponent<RectTransform>();
        return go;
    }

    public static Text Text(string name, Transform parent, string text = "", bool active = true)
    {
        return UI(name, parent, active).Add<Text>(t => t.text = text);
    }

    public static Image Image(string name, Transform parent, bool active = true)
    {
        return UI(name, parent, active).Add<Image>();
    }

    /// <summary>A button whose onClick calls the method on the target, as set in the inspector;
    /// the button is named after the method unless a name is given.</summary>
    public static Button Button(Transform parent, UnityEngine.Object target, string method, string name = null, object argument = null)
    {
        Button button = UI(name ?? method, parent).Add<Button>();
        if (argument == null) button.onClick.AddPersistentListener(target, method);
        else button.onClick.AddPersistentListener(target, method, argument);
        return button;
    }

    /// <summary>The persistent saved data, with the gear defaults the inspector held. Unity's
    /// serializer builds GearSavedData without a constructor, as done here.</summary>
    public static SavedDataController SavedData()
    {
        GearSavedData gear = (GearSavedData)RuntimeHelpers.GetUninitializedObject(typeof(GearSavedData));
        gear.defaultEquippedGearWeaponItemID = "IonCannon";
        gear.defaultEquippedGearSkinItemID = "Default";
        return Object("SavedData").Add<SavedDataController>(s => s.gearSavedData = gear);
    }
}
