using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : PlayTest
{
    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so the GetComponent call then
    /// fails.
    /// </summary>
    static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    [Fact]
    public void TheCopyrightScreenHoldsThenFadesIntoTheMainMenu()
    {
        Host.Start();
        Image cover = Find<CopyrightScreenController>("CopyrightScreen").coverBackground;
        Run(3.4f);
        Assert.False(cover.gameObject.activeSelf);
        Run(0.5f);
        Assert.Equal("Copyright", Host.activeScene);
        Assert.InRange(cover.color.a, 0.1f, 0.9f);
        Run(0.5f);
        Assert.Equal("MainMenu", Host.activeScene);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheExpiredAlphaShowsItsWindowOkQuitsAndTheFlagIsSaved()
    {
        // Loading MainMenu directly, without Menu, leaves the alpha expired, so its window opens
        // first.
        Load("MainMenu");
        Run(0.5f);
        Assert.True(Shows("Canvas/InfoModalWindow/Title: Alpha Expired"));
        Assert.Equal("MainMenu", Host.activeScene);
        Assert.False(Host.quitRequested);
        // The writer captures ScriptRunner's report that the click was taken by the open window; 4
        // s later the scene still hasn't changed.
        StringWriter taken = new StringWriter();
        ScriptRunner.Click("StartGame", taken);
        Run(4f);
        Assert.Equal("MainMenu", Host.activeScene);
        Assert.Contains("taken by the open window InfoModalWindow", taken.ToString());

        ScriptRunner.Click("okButtonPressed");
        Run(0.1f);
        Assert.True(Host.quitRequested);
        Assert.Contains("Application.Quit", Host.logged);
        Restart("Copyright");
        Assert.True(SavedDataController.instance.SettingsSavedData.AlphaExpired);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void AFirstRunGoesToTheTutorialAndLaterTheGearHintShowsOnce()
    {
        // With the tutorial not done, the menu goes straight to Tutorial.
        Menu(tutorialDone: false);
        Run(0.1f);
        Assert.Equal("Tutorial", Host.activeScene);

        // The second menu shows the gear hint with the boost icon hidden; the third shows no
        // window, so the hint appears once.
        Menu();
        Run(0.1f);
        Assert.True(Shows("Canvas/InfoModalWindow/Title: Gear"));
        Assert.False(Find<MainMenuController>("Main").boostIcon.gameObject.activeSelf);
        Menu();
        Run(0.1f);
        Assert.False(GameObject.Find("Canvas").transform.FindChild("InfoModalWindow").gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void StartGameTiltsTheCameraStopsTheMusicAndLoadsGameSceneAt3_3s()
    {
        // An empty GameScene lets the load be observed without building the real game.
        Host.RegisterScene("GameScene", () => { });
        Menu();
        // Seven seconds lets the music finish its fade-in, and ok dismisses the opening window.
        Run(7f);
        ScriptRunner.Click("okButtonPressed");
        AudioSource music = Find<AudioSource>("MenuTheme");
        Transform camera = GameObject.Find("MenuCamera").transform;
        Assert.True(music.isPlaying);

        ScriptRunner.Click("StartGame");
        // 3.2 s after Play the scene is still MainMenu, the animator has the StartAnimation
        // trigger and the music has stopped.
        Run(3.2f);
        Assert.Equal("MainMenu", Host.activeScene);
        Assert.Contains("StartAnimation", Find<Animator>("VirusSAD").triggers);
        Assert.False(music.isPlaying);
        // -2 degrees over 8 s, of which 1.4 s have run
        Assert.InRange(Mathf.DeltaAngle(0, camera.localEulerAngles.x), -0.45f, -0.25f);
        // A further 0.2 s places the load between 3.2 and 3.4 s after Play.
        Run(0.2f);
        Assert.Equal("GameScene", Host.activeScene);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PlayFadesTheMusicOutAlsoDuringItsFadeInOrWhenTheMusicVolumeGoesTo0()
    {
        Host.RegisterScene("GameScene", () => { });
        Menu();
        Run(0.1f);
        ScriptRunner.Click("okButtonPressed");
        // The click lands at 1 s, inside the music's 5 s fade-in, and 1 s later the music must be
        // stopped.
        Run(0.9f);
        AudioSource music = Find<AudioSource>("MenuTheme");
        ScriptRunner.Click("StartGame");
        Run(1f);
        Assert.False(music.isPlaying);

        Menu();
        // At 6 s the fade-in is over; Play is then followed by ten volume steps down, which take
        // the volume to 0 and stop the music within 0.2 s.
        Run(6f);
        music = Find<AudioSource>("MenuTheme");
        ScriptRunner.Click("StartGame");
        ScriptRunner.Click("setSettingsMenu");
        for (int i = 0; i < 10; i++) ScriptRunner.Click("decreaseMusicVolume");
        Run(0.2f);
        Assert.False(music.isPlaying);
        Assert.Equal(0f, music.volume);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void EachSectionMovesTheCameraAndBackOrEscapeReturnsThenExitQuits()
    {
        Menu();
        Run(0.1f);
        ScriptRunner.Click("okButtonPressed");
        Transform camera = GameObject.Find("MenuCamera").transform;
        // Each tuple gives the opening button, the back button or null for Escape, the camera x
        // the section reaches and the canvas screen whose click sound is checked; Missions appears
        // twice to try both ways back.
        foreach ((string open, string back, float x, string screen) in new[] {
            ("setSettingsMenu", null, -30f, "Settings"), ("setGearMenu", "backMainMenu_Gear", 30f, "Gear"),
            ("setAchievementsMenu", "backMainMenu_Missions", 60f, "Missions"), ("setAchievementsMenu", null, 60f, "Missions") })
        {
            ScriptRunner.Click(open);
            // Exact float equality is awaited for up to 5 s, so the camera must land exactly on
            // the target.
            Host.Run(5f, () => camera.position.x == x);
            Assert.Equal(x, camera.position.x);
            Run(0.5f);
            if (back != null) ScriptRunner.Click(back);
            else Input.SetKey(KeyCode.Escape, true);
            Host.Frame();
            // Escape is released after one frame, also when it was never pressed, so it can't
            // repeat.
            Input.SetKey(KeyCode.Escape, false);
            // the screen's own back answers, once
            AudioSource[] clicks = Find<SoundFXCenter>("SoundFXCenter").GetComponents<AudioSource>().Where(s => s.isPlaying && s.clip.name == "buttonClick").ToArray();
            Assert.Equal(GameObject.Find("Canvas").transform.FindChild(screen).GetComponent<SoundFXController>().soundFXItems[0].clip, Assert.Single(clicks).clip);
            Host.Run(5f, () => camera.position.x == 0);
            Assert.Equal(0f, camera.position.x);
        }

        ScriptRunner.Click("ExitGame");
        // Exit quits between 0.45 and 0.55 s after the click.
        Run(0.45f);
        Assert.False(Host.quitRequested);
        Run(0.1f);
        Assert.True(Host.quitRequested);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void VolumeStepsStopAt0And100FollowInTheSoundsAndAreSavedOnBack()
    {
        Menu();
        Run(0.1f);
        ScriptRunner.Click("okButtonPressed");
        // Music starts at 100%, so one step up stays at 100; of eleven steps down, ten reach 0 and
        // the last has no effect.
        ScriptRunner.Click("increaseMusicVolume");
        Assert.True(Shows("Canvas/Settings/MusicVolume: 100%"));
        for (int i = 0; i < 11; i++) ScriptRunner.Click("decreaseMusicVolume");
        // Three FX steps of 10 give 70%, heard as a pedestal volume of 0.7.
        for (int i = 0; i < 3; i++) ScriptRunner.Click("decreaseFxVolume");
        Run(0.1f);
        Assert.True(Shows("Canvas/Settings/MusicVolume: 0%"));
        Assert.True(Shows("Canvas/Settings/FxVolume: 70%"));
        Assert.Equal(0f, Find<AudioSource>("MenuTheme").volume);
        Assert.Equal(0.7f, Find<AudioSource>("Pedestal").volume, 3);

        // Going back saves the settings, and the rebuilt menu shows the same values.
        ScriptRunner.Click("backMainMenu_Settings");
        Menu();
        Run(0.1f);
        Assert.True(Shows("Canvas/Settings/MusicVolume: 0%"));
        Assert.True(Shows("Canvas/Settings/FxVolume: 70%"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheMenuSoundsStartAtTheSavedVolumesTheMusicFadingInOver5s()
    {
        SettingsSavedData settings = Menu().SettingsSavedData;
        // Volumes set before the first frame runs are the ones the menu starts from: FX 30 gives
        // 0.3 at once.
        settings.MusicVolume = 50;
        settings.FxVolume = 30;
        Run(0.1f);
        Assert.Equal(0.3f, Find<AudioSource>("Pedestal").volume, 3);
        Run(2.4f);
        // At 2.5 s of the 5 s fade, the music is near half of 0.5, between 0.24 and 0.26, and
        // reaches 0.5 by 7.1 s.
        Assert.InRange(Find<AudioSource>("MenuTheme").volume, 0.24f, 0.26f);
        Run(4.6f);
        Assert.Equal(0.5f, Find<AudioSource>("MenuTheme").volume, 3);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void EraseDataAsksTwiceThenResetsTheFilesAndLoadsScene0()
    {
        SavedDataController saved = Menu();
        // Money is added and saved so the reset has a scores file to remove.
        saved.ScoreSavedData.addMoney(500);
        saved.saveScoreSavedData();
        Run(0.1f);
        ScriptRunner.Click("okButtonPressed");

        ScriptRunner.Click("resetGame");
        Assert.True(Shows("Canvas/ModalWindow/Title: Data Reset"));
        ScriptRunner.Click("yesButtonPressed");
        // The first yes only leads to a second warning.
        Assert.Contains(ScreenPrinter.Texts(), line => line.StartsWith("Canvas/ModalWindow/Description: Once deleted"));
        ScriptRunner.Click("yesButtonPressed");
        Assert.True(MenuGeneralCanvasController.instance.modalWindow.gameObject.activeSelf);
        Run(0.1f);
        Assert.Equal("Copyright", Host.activeScene);
        // After the reset the achievement center instance is gone, money and tutorial flag are
        // back to defaults and scores.dat is removed; 5 s later the menu rebuilds the center.
        Assert.Null(AchievementCenterController.instance);
        Assert.Equal(0, SavedDataController.instance.ScoreSavedData.Money);
        Assert.False(SavedDataController.instance.SettingsSavedData.TutorialDone);
        Assert.False(File.Exists(Path.Combine(data, "SavedData", "scores.dat")));
        Run(5f);
        Assert.Equal("MainMenu", Host.activeScene);
        Assert.NotNull(AchievementCenterController.instance);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheGenericWindowRunsItsYesAndNoCallbacksAndTheTutorialReplaysOnYes()
    {
        Menu();
        Run(0.1f);
        ScriptRunner.Click("okButtonPressed");
        GameObject window = GameObject.Find("Canvas").transform.FindChild("ModalWindow").gameObject;
        int yes = 0, no = 0;
        MenuGeneralCanvasController.instance.createModalWindow("Question", "Sure?", () => yes++, () => no++, true);
        // No runs only the no callback and closes the window.
        ScriptRunner.Click("noButtonPressed");
        Assert.Equal((0, 1), (yes, no));
        Assert.False(window.activeSelf);
        // With false as last argument, the first yes runs the callback yet leaves the window open;
        // the second runs it again and closes it.
        MenuGeneralCanvasController.instance.createModalWindow("Question", "Sure?", () => yes++, null, false);
        ScriptRunner.Click("yesButtonPressed");
        Assert.True(window.activeSelf);
        ScriptRunner.Click("yesButtonPressed");
        Assert.Equal((2, 1), (yes, no));
        Assert.False(window.activeSelf);
        // A yes callback that opens another window: the second window replaces the first, and its
        // yes runs the inner callback and closes.
        MenuGeneralCanvasController.instance.createModalWindow("Question", "Sure?", () => MenuGeneralCanvasController.instance.createModalWindow("Again", "Really?", () => yes++, null, true), null, true);
        ScriptRunner.Click("yesButtonPressed");
        Assert.True(Shows("Canvas/ModalWindow/Title: Again"));
        ScriptRunner.Click("yesButtonPressed");
        Assert.Equal((3, 1), (yes, no));
        Assert.False(window.activeSelf);

        ScriptRunner.Click("tutorialButton");
        Assert.True(Shows("Canvas/ModalWindow/Title: Tutorial"));
        ScriptRunner.Click("yesButtonPressed");
        // Yes on the tutorial question starts the fade, and Tutorial loads between 0.9 and 1.1 s
        // later.
        Assert.True(Find<Animator>("BlackBackground").GetBool("FadeIn"));
        Run(0.9f);
        Assert.Equal("MainMenu", Host.activeScene);
        Run(0.2f);
        Assert.Equal("Tutorial", Host.activeScene);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void PopUpsShowOneAfterAnotherFor3_5sEach()
    {
        Menu();
        Run(0.1f);
        // Two posts queue; the first still shows at 3.5 s, and the second has replaced it a second
        // later.
        PopUpNotificationController.instance.postNotification("First");
        PopUpNotificationController.instance.postNotification("Second");
        Run(3.5f);
        Assert.True(Shows("Canvas/PopUpNotification/Frame/Text: First"));
        Run(1f);
        Assert.True(Shows("Canvas/PopUpNotification/Frame/Text: Second"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheMoneyCheatPaysWithRisingClicksAndTheCountersShowTheNewTotals()
    {
        Menu();
        Run(0.1f);
        ScriptRunner.Click("okButtonPressed");
        Run(0.5f);
        Assert.True(Shows("Canvas/Money/Bits: 0"));
        // The cheat asks first; its yes starts the counter rolling, showing a four-digit bits
        // value after 0.1 s and 2500 after 0.4 s.
        ScriptRunner.Click("moneyBitch");
        Assert.True(Shows("Canvas/ModalWindow/Title: Money Bitch"));
        ScriptRunner.Click("yesButtonPressed");
        Run(0.1f);
        Assert.Matches("^Canvas/Money/Bits: [1-9][0-9]{3}$", ScreenPrinter.Texts().First(line => line.StartsWith("Canvas/Money/Bits")));
        Run(0.3f);
        Assert.True(Shows("Canvas/Money/Bits: 2500"));
        float[] pitches = GameObject.Find("SoundFXCenter").GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.pitch).ToArray();
        // After two sources at pitch 1, click sounds play at rising pitches from .85 to 1 in steps
        // of .05; the array keeps the sources' order.
        Assert.Equal(new[] { 1f, 1f, .85f, .9f, .95f, 1f }, pitches);
        Run(0.4f);
        // The chips counter reaches 25 by 0.8 s after the yes.
        Assert.True(Shows("Canvas/Money/Chips: 25"));
        Assert.Empty(Host.errors);
    }
}
