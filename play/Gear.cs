// The gear shop in MainMenu's gear section: the four lists with one item for each weapon, shield,
// skill and skin (the items hold the Resources prefabs, as the inspector referenced them), the
// unequip items, the four item windows, and the skins' textures.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The three skin ids; RegisterSkins makes two textures for each, and GearShop calls SkinItem
    /// with the same ids.
    /// </summary>
    static readonly string[] SkinNames = { "Default", "Neon", "Toxic" };

    /// <summary>The skins' textures, blank placeholders at "Skins/Gear/NAME" and "Skins/Eye/NAME".</summary>
    static void RegisterSkins()
    {
        // foreach gives each pass its own skin variable, so each factory keeps its own name; three
        // skins make six registered paths.
        foreach (string skin in SkinNames)
        {
            Host.RegisterResource("Skins/Gear/" + skin, () => new Texture(skin));
            Host.RegisterResource("Skins/Eye/" + skin, () => new Texture(skin));
        }
    }

    /// <summary>Fills the gear section: every list shows its items in hierarchy order; prices have
    /// levelMax + 1 entries (the first buys, the next ones upgrade).</summary>
    static void GearShop(GearMenuController gear)
    {
        // The weapon window already exists as gear.weaponMW and is only filled in here; the other
        // three windows are new inactive children of the gear section.
        WeaponModalWindow weaponWindow = WeaponWindow(gear.weaponMW);
        ShieldModalWindow shieldWindow = ShieldWindow(gear.transform);
        SkillModalWindow skillWindow = SkillWindow(gear.transform);
        SkinModalWindow skinWindow = SkinWindow(gear.transform);

        // Each list gets a content area, then its list component, then its items in the order they
        // appear in the hierarchy.
        RectTransform weapons = ListContent(gear.weaponsList);
        // maxHeight grows by 85 per list: 340 for weapons, 425 for shields, 510 for skills.
        gear.weaponsList.gameObject.Add<GearWeaponList>(l => { l.content = weapons; l.maxHeight = 340; });
        // Ion Cannon costs 0 to buy, then 150, 300, 600, 1200 and 2400 for the five upgrade steps,
        // each double the one before.
        WeaponItem(weapons, weaponWindow, "IonCannon", "Ion Cannon", new[] { 0, 150, 300, 600, 1200, 2400 },
            "Fires fast ion shots.", "One more cannon");
        // Here the buy price sits outside the doubling: Ion Blaster costs 400, and its upgrades
        // start lower at 250.
        WeaponItem(weapons, weaponWindow, "IonBlaster", "Ion Blaster", new[] { 400, 250, 500, 1000, 2000, 4000 },
            "Hold to charge a ball of ions, release to fire it.", "A bigger, faster ball");
        // From Laser Cannon on, the first upgrade is half the buy price and each later one
        // doubles: 600, then 300, 600, 1200, 2400, 4800.
        WeaponItem(weapons, weaponWindow, "LaserCannon", "Laser Cannon", new[] { 600, 300, 600, 1200, 2400, 4800 },
            "Fires bursts of laser beams.", "Longer bursts");
        WeaponItem(weapons, weaponWindow, "FlameThrower", "Flame Thrower", new[] { 800, 400, 800, 1600, 3200, 6400 },
            "A stream of flames that burn over time.", "Longer flames and more nozzles");
        WeaponItem(weapons, weaponWindow, "GrenadeLauncher", "Grenade Launcher", new[] { 1000, 500, 1000, 2000, 4000, 8000 },
            "Grenades that explode among the enemies.", "Bigger explosions and split grenades");

        RectTransform shields = ListContent(gear.shieldsList);
        gear.shieldsList.gameObject.Add<GearShieldList>(l => { l.content = shields; l.maxHeight = 425; });
        // Added before the shields so it is the first item of the list in hierarchy order; it
        // calls unequipShield on its own component.
        UnequipItem<UnequipShieldItem>(shields, "unequipShield");
        ShieldItem(shields, shieldWindow, "SITM", "SITM", new[] { 300, 200, 400, 800, 1600, 3200 },
            "Absorbs several hits.", "More hits");
        ShieldItem(shields, shieldWindow, "MagnetoShield", "Magneto Shield", new[] { 500, 250, 500, 1000, 2000, 4000 },
            "Absorbs hits and draws pick-ups from further away.", "More hits and a larger range");
        ShieldItem(shields, shieldWindow, "RadarShield", "Radar Shield", new[] { 600, 300, 600, 1200, 2400, 4800 },
            "Absorbs hits and points at the enemies on screen.", "More hits");
        ShieldItem(shields, shieldWindow, "AntiAntivirus", "Anti-Antivirus", new[] { 800, 400, 800, 1600, 3200, 6400 },
            "Absorbs one hit and comes back after a while.", "A shorter cooldown");
        ShieldItem(shields, shieldWindow, "ExplosiveShield", "Explosive Shield", new[] { 1000, 500, 1000, 2000, 4000, 8000 },
            "Absorbs one hit with an explosion and comes back after a while.", "A shorter cooldown");

        RectTransform skills = ListContent(gear.skillsList);
        gear.skillsList.gameObject.Add<GearSkillList>(l => { l.content = skills; l.maxHeight = 510; });
        UnequipItem<UnequipSkillItem>(skills, "unequipSkill");
        SkillItem(skills, skillWindow, "LogicBomb", "Logic Bomb", new[] { 300, 200, 400, 800, 1600, 3200 },
            "Throw a bomb that explodes on the enemies.", "A bigger explosion");
        // Greedy Virus shares its upgrade costs with Logic Bomb, 200 to 3200, but costs 400 to buy
        // instead of 300.
        SkillItem(skills, skillWindow, "GreedyVirus", "Greedy Virus", new[] { 400, 200, 400, 800, 1600, 3200 },
            "Multiplies the Bits you collect while on.", "A bigger multiplier");
        SkillItem(skills, skillWindow, "Overclock", "Overclock", new[] { 500, 250, 500, 1000, 2000, 4000 },
            "Runs faster while on.", "Less energy spent");
        SkillItem(skills, skillWindow, "ShakeWave", "Shake Wave", new[] { 600, 300, 600, 1200, 2400, 4800 },
            "Pushes the enemies away.", "A wider wave");
        SkillItem(skills, skillWindow, "TrojanStealth", "Trojan Stealth", new[] { 800, 400, 800, 1600, 3200, 6400 },
            "Invisible to the enemies while on.", "Less energy spent");
        SkillItem(skills, skillWindow, "TrojanSustitute", "Trojan Substitute", new[] { 1000, 500, 1000, 2000, 4000, 8000 },
            "Leaves a decoy for the enemies to chase.", "More decoys");

        RectTransform skins = ListContent(gear.skinsList);
        // The skin list gets only its content and no maxHeight.
        gear.skinsList.gameObject.Add<GearSkinList>(l => l.content = skins);
        // Skins have a single chip price and no levels: Default costs 0, Neon 5, Toxic 10.
        SkinItem(skins, skinWindow, "Default", 0, "The virus as it was written.");
        SkinItem(skins, skinWindow, "Neon", 5, "A bright neon shell.");
        SkinItem(skins, skinWindow, "Toxic", 10, "A toxic green shell.");
    }

    /// <summary>A list's scrolled content, under its viewport (the skin list counts its items
    /// through that path).</summary>
    static RectTransform ListContent(RectTransform list)
    {
        // Builds Viewport under the list and Content under Viewport, then returns Content's
        // RectTransform, where every item is added.
        return Build.UI("Content", Build.UI("Viewport", list).transform).GetComponent<RectTransform>();
    }

    /// <summary>An item in a list: its object named by the id, the click sound and the button that
    /// opens its window.</summary>
    static T GearItem<T>(Transform content, string id, string open) where T : MonoBehaviour
    {
        GameObject item = Build.UI(id, content);
        Placeholders.Sounds(item, "buttonClick");
        // The component is added before the button so the button can target it.
        T t = item.Add<T>();
        // The opening button is named after the method and the id, for instance
        // openWeaponModalWindow_IonCannon, and calls that method on the new item component.
        Build.Button(item.transform, t, open, open + "_" + id);
        return t;
    }

    static void UnequipItem<T>(Transform content, string method) where T : MonoBehaviour
    {
        // Every unequip item's object is named Unequip, unlike gear items, which are named by id;
        // its button calls method on the T it adds.
        GameObject item = Build.UI("Unequip", content);
        Placeholders.Sounds(item, "buttonClick");
        Build.Button(item.transform, item.Add<T>(), method);
    }

    static string[] UpgradeTexts(string upgrade)
    {
        // Always four texts, one each for levels 2 to 5, with the same upgrade line after each
        // prefix.
        return new[] { "Level 2: " + upgrade, "Level 3: " + upgrade, "Level 4: " + upgrade, "Level 5: " + upgrade };
    }

    static void WeaponItem(Transform content, WeaponModalWindow window, string id, string name, int[] prices, string description, string upgrade)
    {
        GearWeaponItem item = GearItem<GearWeaponItem>(content, id, "openWeaponModalWindow");
        Transform t = item.transform;
        // Resources.Load returns null for a missing path, and the as cast gives null for anything
        // that is not a GameObject, so weaponPrefab may be null.
        item.weaponPrefab = Resources.Load("Prefabs/Weapons/" + id) as GameObject;
        // The id serves as prefabName, as id, as the object's name and as the last segment of the
        // path.
        item.prefabName = id; item.id = id; item.weaponName = name; item.prices = prices;
        item.description = description; item.updateDescriptions = UpgradeTexts(upgrade);
        // Only weapon items get this pick-up text; shield and skill items have no such field set.
        item.upgradeObjectDescription = "Upgrade pick-ups raise it up to its level during a run.";
        item.weaponImage = Build.Image("Image", t);
        item.weaponNameText = Build.Text("Name", t);
        item.levelText = Build.Text("Level", t);
        item.currentPriceText = Build.Text("Price", t);
        // The black panel and the equipped icon are kept as GameObjects, not Images, so only their
        // objects are referenced.
        item.blackPanel = Build.Image("BlackPanel", t).gameObject;
        item.equippedIcon = Build.Image("EquippedIcon", t).gameObject;
        item.weaponModalView = window;
    }

    static void ShieldItem(Transform content, ShieldModalWindow window, string id, string name, int[] prices, string description, string upgrade)
    {
        GearShieldItem item = GearItem<GearShieldItem>(content, id, "openShieldModalWindow");
        Transform t = item.transform;
        // Shields load from Prefabs/Shields, with the same null result for a missing path or a
        // non-GameObject.
        item.shieldPrefab = Resources.Load("Prefabs/Shields/" + id) as GameObject;
        item.prefabName = id; item.id = id; item.shieldName = name; item.prices = prices;
        item.description = description; item.updateDescriptions = UpgradeTexts(upgrade);
        item.shieldImage = Build.Image("Image", t);
        item.shieldNameText = Build.Text("Name", t);
        item.levelText = Build.Text("Level", t);
        item.currentPriceText = Build.Text("Price", t);
        item.blackPanel = Build.Image("BlackPanel", t).gameObject;
        item.equippedIcon = Build.Image("EquippedIcon", t).gameObject;
        item.shieldModalView = window;
    }

    static void SkillItem(Transform content, SkillModalWindow window, string id, string name, int[] prices, string description, string upgrade)
    {
        GearSkillItem item = GearItem<GearSkillItem>(content, id, "openSkillModalWindow");
        Transform t = item.transform;
        // Skills load from the ActiveSkills folder under Prefabs/Skills.
        item.skillPrefab = Resources.Load("Prefabs/Skills/ActiveSkills/" + id) as GameObject;
        item.prefabName = id; item.id = id; item.skillName = name; item.prices = prices;
        item.description = description; item.updateDescriptions = UpgradeTexts(upgrade);
        item.skillImage = Build.Image("Image", t);
        item.skillNameText = Build.Text("Name", t);
        item.levelText = Build.Text("Level", t);
        item.currentPriceText = Build.Text("Price", t);
        item.blackPanel = Build.Image("BlackPanel", t).gameObject;
        item.equippedIcon = Build.Image("EquippedIcon", t).gameObject;
        item.skillModalView = window;
    }

    static void SkinItem(Transform content, SkinModalWindow window, string id, int chips, string description)
    {
        GearSkinItem item = GearItem<GearSkinItem>(content, id, "openSkinModalWindow");
        Transform t = item.transform;
        // The gear and eye names both equal the id, the same names RegisterSkins used under
        // Skins/Gear and Skins/Eye; the price is in chips, with no level or upgrade list.
        item.GearPrefabName = id; item.EyePrefabName = id; item.id = id; item.skinName = id; item.price = chips;
        item.description = description;
        item.skinImage = Build.Image("Image", t);
        item.skinNameText = Build.Text("Name", t);
        item.currentPriceText = Build.Text("Price", t);
        item.blackPanel = Build.Image("BlackPanel", t).gameObject;
        item.equippedIcon = Build.Image("EquippedIcon", t).gameObject;
        item.skinModalView = window;
    }

    /// <summary>An item window (inactive): its click sound, the close button and the texts every
    /// window shows; the buy and close buttons are named after the window's gear.</summary>
    static Transform ItemWindow(MonoBehaviour window, string gear)
    {
        Placeholders.Sounds(window.gameObject, "buttonClick");
        // The close button is named closeModalWindow_ plus the gear, such as
        // closeModalWindow_Shield, and calls closeModalWindow on the window.
        Build.Button(window.transform, window, "closeModalWindow", "closeModalWindow_" + gear);
        return window.transform;
    }

    static WeaponModalWindow WeaponWindow(WeaponModalWindow w)
    {
        Transform t = ItemWindow(w, "Weapon");
        w.weaponImage = Build.Image("Image", t);
        w.weaponName = Build.Text("Name", t);
        w.weaponLevel = Build.Text("Level", t);
        w.weaponPrice = Build.Text("Price", t);
        w.description = Build.Text("Description", t);
        w.updateDescription = Build.Text("UpdateDescription", t);
        // Only the weapon window has an UpgradeObjectDescription text, matching the field that
        // only weapon items set.
        w.upgradeObjectDescription = Build.Text("UpgradeObjectDescription", t);
        // The buy button is named buyButtonPressed_Weapon and calls buyButtonPressed on the
        // window; the returned button is kept as buyButton.
        w.buyButton = Build.Button(t, w, "buyButtonPressed", "buyButtonPressed_Weapon");
        // The buy label is a child of the buy button and is kept in buyButtonText.
        w.buyButtonText = Build.Text("Text", w.buyButton.transform);
        // The equip button calls equipWeapon on the window; its return value is not kept.
        Build.Button(t, w, "equipWeapon");
        w.equippedIcon = Build.Image("EquippedIcon", t).gameObject;
        w.basePriceColor = Color.white;
        return w;
    }

    static ShieldModalWindow ShieldWindow(Transform gear)
    {
        // Created inactive under the gear section, then filled like the weapon window but without
        // the pick-up text.
        ShieldModalWindow w = Build.UI("ShieldModalWindow", gear, false).Add<ShieldModalWindow>();
        Transform t = ItemWindow(w, "Shield");
        w.shieldImage = Build.Image("Image", t);
        w.shieldName = Build.Text("Name", t);
        w.shieldLevel = Build.Text("Level", t);
        w.shieldPrice = Build.Text("Price", t);
        w.description = Build.Text("Description", t);
        w.updateDescription = Build.Text("UpdateDescription", t);
        w.buyButton = Build.Button(t, w, "buyButtonPressed", "buyButtonPressed_Shield");
        w.buyButtonText = Build.Text("Text", w.buyButton.transform);
        Build.Button(t, w, "equipShield");
        w.equippedIcon = Build.Image("EquippedIcon", t).gameObject;
        w.basePriceColor = Color.white;
        return w;
    }

    static SkillModalWindow SkillWindow(Transform gear)
    {
        SkillModalWindow w = Build.UI("SkillModalWindow", gear, false).Add<SkillModalWindow>();
        Transform t = ItemWindow(w, "Skill");
        w.skillImage = Build.Image("Image", t);
        w.skillName = Build.Text("Name", t);
        w.skillLevel = Build.Text("Level", t);
        w.skillPrice = Build.Text("Price", t);
        w.description = Build.Text("Description", t);
        w.updateDescription = Build.Text("UpdateDescription", t);
        // As in the other windows, buyButton is set before its label child is built under it.
        w.buyButton = Build.Button(t, w, "buyButtonPressed", "buyButtonPressed_Skill");
        w.buyButtonText = Build.Text("Text", w.buyButton.transform);
        Build.Button(t, w, "equipSkill");
        w.equippedIcon = Build.Image("EquippedIcon", t).gameObject;
        w.basePriceColor = Color.white;
        return w;
    }

    static SkinModalWindow SkinWindow(Transform gear)
    {
        SkinModalWindow w = Build.UI("SkinModalWindow", gear, false).Add<SkinModalWindow>();
        Transform t = ItemWindow(w, "Skin");
        w.skinImage = Build.Image("Image", t);
        w.skinName = Build.Text("Name", t);
        w.skinPrice = Build.Text("Price", t);
        w.description = Build.Text("Description", t);
        w.buyButton = Build.Button(t, w, "buyButtonPressed", "buyButtonPressed_Skin");
        // The skin window has no level or update-description text, and its buy label is fixed to
        // Buy instead of being kept in a field.
        Build.Text("Text", w.buyButton.transform, "Buy");
        Build.Button(t, w, "equipSkin");
        w.equippedIcon = Build.Image("EquippedIcon", t).gameObject;
        w.basePriceColor = Color.white;
        return w;
    }
}
