// MainMenu: the expiry check first, the persistent centres (saved data, missions, boosts, ads),
// sound and music, the menu camera that slides between the main, settings, gear and missions
// sections, the menu character, and one canvas with the sections, the money counters, the pop-up
// bar and, last so that they are in front of the gear windows, the shared windows.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Registers the builder under the scene name "MainMenu" and, in the same step, registers the
    /// skins, so the skins are always set up whenever the main menu scene is.
    /// </summary>
    static partial void RegisterMainMenu() { Host.RegisterScene("MainMenu", MainMenu); RegisterSkins(); }

    /// <summary>
    /// Creation order matters. The centres and the camera come before the sections that reference
    /// them. The main menu controller is made before the gear menu, so its gearMenuController link
    /// is filled in afterwards. The gear menu's info and generic windows are assigned only once
    /// those windows exist near the end.
    /// </summary>
    static void MainMenu()
    {
        Build.Object("BetaCenter").Add<BetaCenterController>();
        Build.SavedData();
        MissionCenter();
        BoostCenter();
        Build.Object("AdCenter").Add<AdCenterController>();
        // The sound centre starts with 10 audio sources and may grow to 20.
        Build.Object("SoundFXCenter").Add<SoundFXCenter>(s => { s.startAudioSources = 10; s.maxAudioSources = 20; });
        MenuMusic();

        GameObject cameraObject = Build.Object("MenuCamera");
        // The glitch effect is added switched off; the camera controller only receives a reference
        // to it through glitchCameraEffect.
        GlitchEffect glitch = cameraObject.Add<GlitchEffect>(g => g.enabled = false);
        CameraMenuController camera = cameraObject.Add<CameraMenuController>(c =>
        {
            // The section positions lie 30 units apart along x: settings at -30, main at 0, gear
            // at 30 and missions at 60. Moving a section means changing its value here.
            c.mainMenuX = 0; c.settingsMenuX = -30; c.gearMenuX = 30; c.achievementsMenuX = 60;
            c.glitchCameraEffect = glitch;
        });

        GameObject pedestal = Build.Object("Pedestal");
        // The hum clip is 10 seconds long, loops and does not start on awake; the FXClipController
        // beside it has playOnStart set.
        pedestal.Add<AudioSource>(s => { s.clip = Placeholders.Clip("pedestalHum", 10f); s.loop = true; s.playOnAwake = false; });
        FXClipController pedestalFX = pedestal.Add<FXClipController>(f => f.playOnStart = true);
        // Two floor Animators are handed to the main menu controller as one array.
        Animator[] floors = { Build.Object("Floor1").Add<Animator>(), Build.Object("Floor2").Add<Animator>() };
        // The character gets the camera controller, so it must be built after the camera.
        VirusSADMiniatureController virus = MenuVirus(camera);

        Transform canvas = Build.UI("Canvas").transform;
        canvas.gameObject.Add<Canvas>();
        // One black background serves two sections: the main menu takes its Animator and the
        // settings menu takes its Image.
        GameObject black = Build.Image("BlackBackground", canvas).gameObject;
        black.Add<Animator>();

        GameObject main = Build.UI("Main", canvas);
        Placeholders.Sounds(main, "buttonClick");
        MainMenuController menu = main.Add<MainMenuController>(m =>
        {
            m.cameraMenu = camera; m.virusController = virus; m.pedestalFXClip = pedestalFX; m.floorAnimators = floors;
            m.blackBackground = black.GetComponent<Animator>();
            // The section buttons are created under this Animator's object. MissionsMenu later
            // finds the missions button here by the name "setAchievementsMenu", so that lookup and
            // the method list below must stay in step.
            m.buttonsAnimator = Build.UI("Buttons", main.transform).Add<Animator>();
            m.boostIcon = Build.Image("BoostIcon", main.transform);
        });
        foreach (string method in new[] { "StartGame", "setSettingsMenu", "setGearMenu", "setAchievementsMenu", "ExitGame" })
            Build.Button(menu.buttonsAnimator.transform, menu, method);
        // Pressing the character's button calls playRandomAnimation on its controller.
        Build.Button(main.transform, virus, "playRandomAnimation");
        GameObject money = Build.UI("Money", canvas);
        // Both counters are built by Counter, so each gets the same drop shadow.
        money.Add<MoneyUIController>(m => { m.bitsCounter = Counter("Bits", money.transform); m.chipsCounter = Counter("Chips", money.transform); });

        GameObject settings = Build.UI("Settings", canvas);
        Placeholders.Sounds(settings, "buttonClick");
        SettingsMenuController settingsMenu = settings.Add<SettingsMenuController>(s =>
        {
            s.cameraMenu = camera; s.blackBG = black.GetComponent<Image>();
            s.musicVolumeText = Build.Text("MusicVolume", settings.transform);
            s.fxVolumeText = Build.Text("FxVolume", settings.transform);
        });
        foreach (string method in new[] { "decreaseMusicVolume", "increaseMusicVolume", "decreaseFxVolume", "increaseFxVolume", "tutorialButton", "resetGame", "moneyBitch" })
            Build.Button(settings.transform, settingsMenu, method);
        // All three back buttons call backMainMenu, so each section passes its own extra string to
        // tell them apart.
        Build.Button(settings.transform, settingsMenu, "backMainMenu", "backMainMenu_Settings");

        GameObject gear = Build.UI("Gear", canvas);
        Placeholders.Sounds(gear, "buttonClick");
        GearMenuController gearMenu = gear.Add<GearMenuController>(g =>
        {
            g.cameraMenu = camera;
            g.weaponsList = Build.UI("WeaponsList", gear.transform).GetComponent<RectTransform>();
            g.shieldsList = Build.UI("ShieldsList", gear.transform).GetComponent<RectTransform>();
            g.skillsList = Build.UI("SkillsList", gear.transform).GetComponent<RectTransform>();
            g.skinsList = Build.UI("SkinsList", gear.transform).GetComponent<RectTransform>();
            // A tab's colour switches between white for default and an amber (1, 0.8, 0) for
            // pressed.
            g.defaultButtonColor = Color.white; g.pressedButtonColor = new Color(1f, 0.8f, 0f);
        });
        // The main menu controller already exists at this point, so the gear menu link is set here
        // rather than inside its initialiser.
        menu.gearMenuController = gearMenu;
        gearMenu.weaponsButton = Tab(gear.transform, gearMenu, "setWeaponsList");
        gearMenu.shieldsButton = Tab(gear.transform, gearMenu, "setShieldsList");
        gearMenu.skillsButton = Tab(gear.transform, gearMenu, "setSkillsList");
        gearMenu.skinsButton = Tab(gear.transform, gearMenu, "setSkinsList");
        Build.Button(gear.transform, gearMenu, "backMainMenu", "backMainMenu_Gear");
        // The weapon window is built hidden and stays under the gear section.
        gearMenu.weaponMW = Build.UI("WeaponModalWindow", gear.transform, false).Add<WeaponModalWindow>();
        GearShop(gearMenu);

        GameObject missions = Build.UI("Missions", canvas);
        Placeholders.Sounds(missions, "buttonClick");
        AchievementsMenuController missionsMenu = missions.Add<AchievementsMenuController>(a => a.cameraMenu = camera);
        Build.Button(missions.transform, missionsMenu, "backMainMenu", "backMainMenu_Missions");
        // MissionsMenu looks up the buttons created above and adds the free-chips button under the
        // main section, so it has to run after those buttons exist.
        MissionsMenu(menu, missions.transform);

        PopUpBar(canvas);
        // The generic window is built hidden and has only a yes button and a no button.
        GameObject modal = Build.UI("ModalWindow", canvas, false);
        Placeholders.Sounds(modal, "buttonClick");
        GenericModalWindow generic = modal.Add<GenericModalWindow>(w => { w.titleText = Build.Text("Title", modal.transform); w.descriptionText = Build.Text("Description", modal.transform); });
        Build.Button(modal.transform, generic, "yesButtonPressed");
        Build.Button(modal.transform, generic, "noButtonPressed");
        // The info window is built hidden with a single ok button. It is the same shape that
        // InfoWindow builds for the game scene.
        GameObject infoModal = Build.UI("InfoModalWindow", canvas, false);
        Placeholders.Sounds(infoModal, "buttonClick");
        InfoModalWindow info = infoModal.Add<InfoModalWindow>(w => { w.titleText = Build.Text("Title", infoModal.transform); w.descriptionText = Build.Text("Description", infoModal.transform); });
        Build.Button(infoModal.transform, info, "okButtonPressed");
        // The gear menu gets both windows only now, because they are created after the gear
        // section.
        gearMenu.infoMW = info; gearMenu.genericMW = generic;
        // The canvas root holds both shared windows for callers outside the sections.
        canvas.gameObject.Add<MenuGeneralCanvasController>(c => { c.modalWindow = generic; c.infoModalWindow = info; });
    }

    /// <summary>The music centre with the menu loop (id 1): one looping layer.</summary>
    static void MenuMusic()
    {
        GameObject center = Build.Object("MusicCenter");
        center.Add<MusicCenterController>();
        center.Add<MenuMusicController>();
        // The hierarchy runs centre, then loop, then theme. The loop's single level holds a single
        // clip.
        GameObject loop = Build.Object("MenuLoop", center.transform);
        GameObject theme = Build.Object("MenuTheme", loop.transform);
        theme.Add<AudioSource>(s => { s.clip = Placeholders.Clip("MenuTheme", 60f); s.loop = true; s.playOnAwake = false; });
        // clipName repeats the clip's name "MenuTheme".
        AudioClipController clip = theme.Add<AudioClipController>(c => c.clipName = "MenuTheme");
        // audioClipsPerLevel holds one entry, so the menu loop has exactly one level, with the
        // theme as its only clip.
        loop.Add<LoopController>(l => { l.loopID = 1; l.loopName = "Menu"; l.audioClipsPerLevel = new[] { new AudioClipsArray { audioClips = new[] { clip } } }; });
    }

    /// <summary>The menu character: its models and lids (blank materials), its weapon anchor;
    /// the gear it shows comes from the saved gear.</summary>
    static VirusSADMiniatureController MenuVirus(CameraMenuController camera)
    {
        GameObject virus = Build.Object("VirusSAD");
        // The Animator is given a new, empty controller.
        virus.Add<Animator>(a => a.runtimeAnimatorController = new RuntimeAnimatorController());
        Placeholders.Sounds(virus, "glitchFX", "virus_takeOff");
        Transform parts = Build.Object("PhysicalParts", virus.transform).transform;
        GameObject gearModel = Build.Object("Gear", parts);
        gearModel.Add<MeshRenderer>(r => r.sharedMaterial = new Material("Gear"));
        GameObject eyeModel = Build.Object("Eye", parts);
        // The eye has two material slots, each with its own "Eye" material.
        eyeModel.Add<MeshRenderer>(r => r.sharedMaterials = new[] { new Material("Eye"), new Material("Eye") });
        Transform lids = Build.Object("Lids", parts).transform;
        Build.Object("Lid1", lids).Add<MeshRenderer>(r => r.sharedMaterial = new Material("Lid"));
        Build.Object("Lid2", lids).Add<MeshRenderer>(r => r.sharedMaterial = new Material("Lid"));
        GameObject anchor = Build.Object("WeaponAnchor", virus.transform);
        return virus.Add<VirusSADMiniatureController>(v =>
        {
            v.gearModel = gearModel; v.eyeModel = eyeModel; v.weaponAnchor = anchor; v.cameraController = camera;
            // The refresh time is 4 and the probability is 0.5, which keeps it within the 0 to 1
            // range.
            v.randomAnimationRefreshTime = 4f; v.randomAnimationProbability = 0.5f;
        });
    }

    /// <summary>
    /// Builds a text and gives it a shadow offset 1.5 to the right and 1.5 down, the y value being
    /// negative.
    /// </summary>
    static Text Counter(string name, Transform parent)
    {
        Text text = Build.Text(name, parent);
        text.gameObject.Add<Shadow>(s => s.effectDistance = new Vector2(1.5f, -1.5f));
        return text;
    }

    /// <summary>
    /// Builds a gear-menu button that calls the named method and adds an Image to it. The returned
    /// button is stored on the gear menu next to its default and pressed colours.
    /// </summary>
    static Button Tab(Transform parent, GearMenuController gearMenu, string method)
    {
        Button button = Build.Button(parent, gearMenu, method);
        button.gameObject.Add<Image>();
        return button;
    }
}
