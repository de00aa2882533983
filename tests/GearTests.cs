using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

public class GearTests : PlayTest
{
    /// <summary>
    /// Path prefixes for entries in the weapons list and for fields of the weapon detail window.
    /// </summary>
    const string Weapons = "Canvas/Gear/WeaponsList/Viewport/Content/";
    const string WeaponWindow = "Canvas/Gear/WeaponModalWindow/";

    /// <summary>MainMenu behind the expiry check, the tutorial and the gear hint done, the saved
    /// data set before the first frame; then the gear section.</summary>
    static SavedDataController Shop(Action<SavedDataController> before = null)
    {
        Restart("MainMenu");
        GameObject.Find("BetaCenter").SetActive(false);
        SavedDataController saved = SavedDataController.instance;
        saved.SettingsSavedData.TutorialDone = true;
        saved.SettingsSavedData.MenuTutorialDone = true;
        // The hook runs before the first frame, so the menu is built from the seeded money, chips
        // and unlocked items.
        before?.Invoke(saved);
        Run(0.1f);
        ScriptRunner.Click("setGearMenu");
        return saved;
    }

    /// <summary>
    /// GameObject.Find returns null when no active object has the name, so this throws instead of
    /// returning null.
    /// </summary>
    static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    static void Buy(string gear)
    {
        // The handler name is built from the item kind, such as "buyButtonPressed_Weapon". The
        // purchase is then confirmed in the modal window.
        ScriptRunner.Click("buyButtonPressed_" + gear);
        ScriptRunner.Click("yesButtonPressed");
    }

    static void Info(string title, string description)
    {
        // Both texts are checked, and the info window is then dismissed with its OK handler.
        Assert.True(Shows("Canvas/InfoModalWindow/Title: " + title));
        Assert.True(Shows("Canvas/InfoModalWindow/Description: " + description));
        ScriptRunner.Click("okButtonPressed");
    }

    [Fact]
    public void EachTabShowsItsListInThePressedColourEscapeClosesTheWindowsAndTheMenuReopensOnWeapons()
    {
        Shop();
        GearMenuController gear = Find<MainMenuController>("Main").gearMenuController;
        // The lists are read in the order weapons, shields, skills, skins, and exactly one of them
        // is active at a time.
        Func<bool[]> lists = () => new[] { gear.weaponsList, gear.shieldsList, gear.skillsList, gear.skinsList }.Select(l => l.gameObject.activeSelf).ToArray();
        Assert.Equal(new[] { true, false, false, false }, lists());
        ScriptRunner.Click("setShieldsList");
        Assert.Equal(new[] { false, true, false, false }, lists());
        ScriptRunner.Click("setSkinsList");
        Assert.Equal(new[] { false, false, false, true }, lists());
        Assert.Equal(gear.pressedButtonColor, gear.skinsButton.GetComponent<Image>().color);
        Assert.Equal(gear.defaultButtonColor, gear.shieldsButton.GetComponent<Image>().color);
        Assert.Equal(gear.defaultButtonColor, gear.weaponsButton.GetComponent<Image>().color);

        ScriptRunner.Click("openSkinModalWindow_Neon");
        ScriptRunner.Click("equipSkin");
        Assert.True(Shows("Canvas/InfoModalWindow/Title: Equip error"));
        // Escape is held for one frame while the info window is open. It must close that window,
        // and the menu camera must report the MainMenu location.
        Input.SetKey(KeyCode.Escape, true);
        Host.Frame();
        Input.SetKey(KeyCode.Escape, false);
        Assert.False(MenuGeneralCanvasController.instance.infoModalWindow.gameObject.activeSelf);
        Assert.Equal(CameraMenuController.CameraMenuLocation.MainMenu, gear.cameraMenu.CameraLocation);
        ScriptRunner.Click("closeModalWindow_Skin");

        ScriptRunner.Click("setGearMenu");
        ScriptRunner.Click("openWeaponModalWindow_IonCannon");
        ScriptRunner.Click("closeModalWindow_Weapon");
        ScriptRunner.Click("backMainMenu_Gear");
        ScriptRunner.Click("setGearMenu");
        // Reopening the gear menu after going back resets to the weapons tab with its pressed
        // colour, and the weapon window stays closed.
        Assert.Equal(new[] { true, false, false, false }, lists());
        Assert.Equal(gear.pressedButtonColor, gear.weaponsButton.GetComponent<Image>().color);
        Assert.False(gear.weaponMW.gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AfterEscapeFromAnOpenItemWindowTheMainMenuStartsARun()
    {
        Shop();
        ScriptRunner.Click("setShieldsList");
        ScriptRunner.Click("openShieldModalWindow_SITM");
        Press(KeyCode.Escape);
        ScriptRunner.Click("StartGame");
        Host.Run(5f, () => Host.activeScene == "GameScene");
        Assert.Equal("GameScene", Host.activeScene);
    }

    [Fact]
    public void BuyingAWeaponWithEnoughBitsUnlocksItTakesThePriceAndSaves()
    {
        // With 1000 Bits, the 400-Bit Ion Blaster leaves 600. The window then shows level 1, an
        // upgrade price of 250 and an Upgrade button.
        Shop(s => s.ScoreSavedData.addMoney(1000));
        ScriptRunner.Click("openWeaponModalWindow_IonBlaster");
        Assert.True(Shows(WeaponWindow + "Level: Not Owned"));
        ScriptRunner.Click("buyButtonPressed_Weapon");
        Assert.True(Shows("Canvas/ModalWindow/Title: Purchase confirmation"));
        Assert.True(Shows("Canvas/ModalWindow/Description: Do you want to spend 400 Bits to buy Ion Blaster?"));
        ScriptRunner.Click("yesButtonPressed");
        Run(0.5f);

        Assert.True(Shows(WeaponWindow + "Level: LEVEL: 1"));
        Assert.True(Shows(WeaponWindow + "Price: 250"));
        Assert.True(Shows(WeaponWindow + "buyButtonPressed_Weapon/Text: Upgrade"));
        Assert.True(Shows(Weapons + "IonBlaster/Level: LEVEL: 1"));
        Assert.False(GameObject.Find("IonBlaster").transform.FindChild("BlackPanel").gameObject.activeSelf);
        Assert.True(Shows("Canvas/Money/Bits: 600"));
        Assert.True(Shows("Canvas/PopUpNotification/Frame/Text: Mission \"Armed\" completed!"));
        Assert.Contains("weaponBought", Analytics.events);
        Assert.Empty(Host.errors);
        // The reload confirms that both the money and the unlocked weapon were saved.
        Restart("Copyright");
        Assert.Equal(600, SavedDataController.instance.ScoreSavedData.Money);
        Assert.Equal(1, SavedDataController.instance.UnlockedItemsSavedData.getUnlockedWeapon("weapon_IonBlaster").level);
    }

    [Fact]
    public void WithoutEnoughBitsThePurchaseSaysSoAndChangesNothing()
    {
        // 399 Bits is one short of the 400 price, so the list price is red. The purchase shows an
        // error instead of opening the confirmation window.
        SavedDataController saved = Shop(s => s.ScoreSavedData.addMoney(399));
        Assert.Equal(new Color(1, 0, 0), GameObject.Find("IonBlaster").transform.FindChild("Price").GetComponent<Text>().color);
        ScriptRunner.Click("openWeaponModalWindow_IonBlaster");
        ScriptRunner.Click("buyButtonPressed_Weapon");
        Info("Purchase error", "You don't have enough Bits to purchase Ion Blaster");
        Assert.False(MenuGeneralCanvasController.instance.modalWindow.gameObject.activeSelf);
        Assert.Equal(399, saved.ScoreSavedData.Money);
        Assert.Null(saved.UnlockedItemsSavedData.getUnlockedWeapon("weapon_IonBlaster"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void UpgradesRaiseTheLevelUpToTheTopWhichShowsMaxLevelAndNoBuy()
    {
        // The Ion Cannon starts owned at level 1 with an upgrade price of 150. The four upgrades
        // to level 5 cost exactly 2250 in total, since the money ends at 0.
        SavedDataController saved = Shop(s => s.ScoreSavedData.addMoney(2250));
        ScriptRunner.Click("openWeaponModalWindow_IonCannon");
        Assert.True(Shows(WeaponWindow + "Price: 150"));
        for (int level = 2; level <= 5; level++)
        {
            Buy("Weapon");
            Assert.True(Shows(WeaponWindow + "Level: LEVEL: " + level));
            Assert.Equal(level, saved.UnlockedItemsSavedData.getUnlockedWeapon("weapon_IonCannon").level);
        }
        // At the top level the price reads Max. Level and the buy button is hidden.
        Assert.True(Shows(WeaponWindow + "Price: Max. Level"));
        Assert.False(GameObject.Find("WeaponModalWindow").transform.FindChild("buyButtonPressed_Weapon").gameObject.activeSelf);
        Assert.True(Shows(Weapons + "IonCannon/Price: (Max. Level)"));
        Assert.Equal(0, saved.ScoreSavedData.Money);
        Assert.Equal(4, Analytics.events.Count(e => e == "weaponUpgrade"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AMaxedItemsListShowsAgainWithoutErrorAndWithoutARedPrice()
    {
        Shop(s =>
        {
            // Each kind of item is saved at level 5. Starting on the skins tab makes each later
            // tab click show its list again.
            s.UnlockedItemsSavedData.updateUnlockedWeapon("weapon_IonCannon", 5);
            s.UnlockedItemsSavedData.addUnlockedShield("shield_SITM");
            s.UnlockedItemsSavedData.updateUnlockedShield("shield_SITM", 5);
            s.UnlockedItemsSavedData.addUnlockedSkill("skill_LogicBomb");
            s.UnlockedItemsSavedData.updateUnlockedSkill("skill_LogicBomb", 5);
        });
        ScriptRunner.Click("setSkinsList");
        foreach ((string tab, string item) in new[] { ("setWeaponsList", "IonCannon"), ("setShieldsList", "SITM"), ("setSkillsList", "LogicBomb") })
        {
            ScriptRunner.Click(tab);
            Text price = GameObject.Find(item).transform.FindChild("Price").GetComponent<Text>();
            Assert.Equal("(Max. Level)", price.text);
            Assert.Equal(Color.white, price.color);
        }
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void EquippingSetsThePathGameSceneLoadsAndTheNextRunCarriesTheWeapon()
    {
        // The default equipped weapon is the Ion Cannon. Trying to equip the Ion Blaster before
        // buying it fails, and the 400 Bits then cover its price exactly.
        SavedDataController saved = Shop(s => s.ScoreSavedData.addMoney(400));
        Assert.Equal("Prefabs/Weapons/IonCannon", saved.GearSavedData.EquippedWeapon);
        ScriptRunner.Click("openWeaponModalWindow_IonBlaster");
        ScriptRunner.Click("equipWeapon");
        Info("Equip error", "You don't own Ion Blaster");
        Buy("Weapon");
        ScriptRunner.Click("equipWeapon");
        Info("Weapon equipped", "Ion Blaster equipped!");
        // One frame lets the menu character swap its weapon. The anchor then holds a single,
        // disabled Ion Blaster.
        Host.Frame();

        Assert.Equal("weapon_IonBlaster", saved.GearSavedData.EquippedGearWeaponItemID);
        Assert.Equal("Prefabs/Weapons/IonBlaster", saved.GearSavedData.EquippedWeapon);
        Assert.Equal(1, saved.GearSavedData.WeaponLevel);
        Assert.False(GameObject.Find("IonCannon").transform.FindChild("EquippedIcon").gameObject.activeSelf);
        Transform anchor = GameObject.Find("VirusSAD").transform.FindChild("WeaponAnchor");
        Assert.Equal(1, anchor.childCount);
        Assert.False(anchor.GetChild(0).GetComponent<IonBlaster>().enabled);

        ScriptRunner.Click("closeModalWindow_Weapon");
        // Starting a run 3.5 s later must give the player the same weapon.
        ScriptRunner.Click("StartGame");
        Run(3.5f);
        Assert.Equal("GameScene", Host.activeScene);
        Assert.IsType<IonBlaster>(GameObject.FindWithTag("Player").GetComponent<PlayerController>().Weapon);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AShieldAndASkillAreBoughtEquippedAndUnequipped()
    {
        // The 600 Bits are spent in full on the shield and the skill, as the saved money of 0
        // shows.
        SavedDataController saved = Shop(s => s.ScoreSavedData.addMoney(600));
        Transform virus = GameObject.Find("VirusSAD").transform;
        ScriptRunner.Click("setShieldsList");
        // Unequipping with no shield gives a different message from unequipping one that is
        // equipped.
        ScriptRunner.Click("unequipShield");
        Info("Shield unequipped", "You have no shield equipped!");
        ScriptRunner.Click("openShieldModalWindow_SITM");
        Buy("Shield");
        ScriptRunner.Click("equipShield");
        Info("Shield equipped", "SITM equipped!");
        Assert.Equal("Prefabs/Shields/SITM", saved.GearSavedData.EquippedShield);
        Assert.Equal(1, saved.GearSavedData.ShieldLevel);
        Assert.NotNull(virus.GetComponentInChildren<SITM>());
        ScriptRunner.Click("closeModalWindow_Shield");
        ScriptRunner.Click("unequipShield");
        Info("Shield unequipped", "Your shield has been unequipped.");
        // Removing the shield from the menu character takes a frame.
        Host.Frame();
        Assert.Null(virus.GetComponentInChildren<SITM>());

        ScriptRunner.Click("setSkillsList");
        ScriptRunner.Click("openSkillModalWindow_LogicBomb");
        Buy("Skill");
        ScriptRunner.Click("equipSkill");
        Info("Skill equipped", "Logic Bomb equipped!");
        Assert.Equal("Prefabs/Skills/ActiveSkills/LogicBomb", saved.GearSavedData.EquippedSkill);
        Assert.Equal(1, saved.GearSavedData.SkillLevel);
        ScriptRunner.Click("closeModalWindow_Skill");
        ScriptRunner.Click("unequipSkill");
        Info("Skill unequipped", "Your skill has been unequipped.");
        Assert.Empty(Host.errors);

        Restart("Copyright");
        GearSavedData gear = SavedDataController.instance.GearSavedData;
        // After unequipping, the saved shield and skill paths are null and their levels are -1.
        Assert.Equal((null, -1, null, -1), (gear.EquippedShield, gear.ShieldLevel, gear.EquippedSkill, gear.SkillLevel));
        Assert.Equal(0, SavedDataController.instance.ScoreSavedData.Money);
    }

    [Fact]
    public void ASkinCostsChipsThenShowsOwnedAndEquippingRetexturesTheCharacter()
    {
        // Toxic costs more than the 7 Chips. Neon costs 5 Chips, which leaves 2, and the money
        // stays at 100.
        SavedDataController saved = Shop(s => { s.ScoreSavedData.addChips(7); s.ScoreSavedData.addMoney(100); });
        ScriptRunner.Click("setSkinsList");
        ScriptRunner.Click("openSkinModalWindow_Toxic");
        ScriptRunner.Click("buyButtonPressed_Skin");
        Info("Purchase error", "You don't have enough Chips to purchase Toxic");
        ScriptRunner.Click("closeModalWindow_Skin");
        ScriptRunner.Click("openSkinModalWindow_Neon");
        ScriptRunner.Click("buyButtonPressed_Skin");
        Assert.True(Shows("Canvas/ModalWindow/Description: Do you want to spend 5 Chips to buy Neon?"));
        ScriptRunner.Click("yesButtonPressed");
        Assert.Equal((2, 100), (saved.ScoreSavedData.Chips, saved.ScoreSavedData.Money));
        Assert.True(Shows("Canvas/Gear/SkinModalWindow/Price: Owned"));
        Assert.True(Shows("Canvas/Gear/SkinsList/Viewport/Content/Neon/Price: Owned"));
        Assert.Contains("skinBought", Analytics.events);

        ScriptRunner.Click("equipSkin");
        Info("Skin equipped", "Neon equipped!");
        // Equipping a skin sets separate gear and eye texture paths. The gear, both lids and every
        // eye material must use the Neon texture.
        Assert.Equal(("Skins/Gear/Neon", "Skins/Eye/Neon"), (saved.GearSavedData.EquippedSkinGear, saved.GearSavedData.EquippedSkinEye));
        Transform parts = GameObject.Find("VirusSAD").transform.FindChild("PhysicalParts");
        Transform lids = parts.FindChild("Lids");
        foreach (Transform part in new[] { parts.FindChild("Gear"), lids.FindChild("Lid1"), lids.FindChild("Lid2") })
            Assert.Equal("Neon", part.GetComponent<Renderer>().material.mainTexture.name);
        Assert.All(parts.FindChild("Eye").GetComponent<Renderer>().materials, m => Assert.Equal("Neon", m.mainTexture.name));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheMenuCharacterShowsTheEquippedGearAndATapPlaysAnAnimationAndTheGlitch()
    {
        Shop();
        Transform virus = GameObject.Find("VirusSAD").transform;
        // The menu character carries the equipped weapon with the component disabled, and the
        // default skin texture on its gear.
        Weapon weapon = virus.FindChild("WeaponAnchor").GetComponentInChildren<IonCannon>();
        Assert.False(weapon.enabled);
        Assert.Equal("Default", virus.FindChild("PhysicalParts").FindChild("Gear").GetComponent<Renderer>().material.mainTexture.name);

        // A tap sets the "Touched" animator trigger and turns on the glitch effect, which is off
        // again 0.5 s later.
        ScriptRunner.Click("playRandomAnimation");
        Assert.Contains("Touched", virus.GetComponent<Animator>().triggers);
        Assert.True(Find<GlitchEffect>("MenuCamera").enabled);
        Run(0.5f);
        Assert.False(Find<GlitchEffect>("MenuCamera").enabled);
        Assert.Empty(Host.errors);
    }
}
