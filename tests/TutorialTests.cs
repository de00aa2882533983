/*
 * Plays the tutorial with simulated keys, mouse and clicks. It passes through the tutorial's info
 * windows in order, checking the starting gear, movement, dash, shooting, skill and upgrade steps,
 * and then the pause menu's continue, restart and exit. Ok waits for each window, checks its title
 * and dismisses it. FightUntilWindow fires at enemies until the next window opens.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : PlayTest
{
    /// <summary>
    /// Looked up through Canvas on every read, so it follows the current scene after reloads.
    /// </summary>
    static GameObject Window { get { return GameObject.Find("Canvas").transform.FindChild("InfoModalWindow").gameObject; } }

    /// <summary>Waits for the next info window, checks its title and presses OK.</summary>
    static void Ok(string title)
    {
        Host.Run(10f, () => Window.activeSelf);
        Assert.Equal("Canvas/InfoModalWindow/Title: " + title, Text("Canvas/InfoModalWindow/Title"));
        ScriptRunner.Click("okButtonPressed");
        // One extra frame lets the click take effect before the next step waits.
        Host.Frame();
    }

    /// <summary>Aims at the nearest live enemy and fires while it is near, until a window opens.</summary>
    static void FightUntilWindow()
    {
        // Uses the same aiming as the pickup tests but fires up to 12 units away, and stops once a
        // window opens.
        Host.Run(40f, () => {
            Vector3 p = Player.transform.position;
            GameObject enemy = GameObject.FindGameObjectsWithTag("Enemy").Where(e => e.GetComponent<EnemyController>().Alive)
                .OrderBy(e => (e.transform.position - p).magnitude).FirstOrDefault();
            if (enemy != null)
            {
                Vector3 d = enemy.transform.position - p;
                Input.mousePosition = new Vector3(960 + d.x * 10, 540 + d.z * 10, 0);
                Input.SetMouseButton(0, d.magnitude < 12);
            }
            return Window.activeSelf;
        });
        Input.SetMouseButton(0, false);
    }

    [Fact]
    public void AFirstRunGoesThroughTheStepsSavesTheTutorialDoneAndReturnsToTheMenu()
    {
        Load("MainMenu");
        GameObject.Find("BetaCenter").SetActive(false);
        // With the tutorial not done, MainMenu moves on to the Tutorial scene within a second.
        Host.Run(1f, () => Host.activeScene == "Tutorial");
        Assert.Equal("Tutorial", Host.activeScene);
        Assert.IsType<IonCannon>(Player.Weapon);
        // The IonCannon's anchor holds 3 children.
        Assert.Equal(3, Player.weaponAnchor.transform.childCount);
        Assert.IsType<SITM>(Player.Shield);
        Assert.Null(Player.ActiveSkill);

        Ok("Tutorial");
        Host.Run(1f, () => Window.activeSelf);
        Input.SetKey(KeyCode.D, true);
        // Holding D while a window is open does not move the player off the origin.
        Run(0.5f);
        Assert.Equal(Vector3.zero, Player.transform.position);
        Ok("Movement");
        Host.Run(20f, () => Window.activeSelf);
        Input.SetKey(KeyCode.D, false);
        // After Movement is dismissed, the held D carries the player at least 40 units right
        // before the next window opens.
        Assert.True(Player.transform.position.x >= 40, "moved to " + Player.transform.position);

        Ok("Dash");
        Press(KeyCode.Space);
        // Dashes are spaced 2.5 s apart. Two dashes open no window, and the third opens one within
        // 3 s.
        Run(2.5f);
        Press(KeyCode.Space);
        Run(2.5f);
        Assert.False(Window.activeSelf);
        Press(KeyCode.Space);
        Host.Run(3f, () => Window.activeSelf);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));

        Ok("Shooting");
        FightUntilWindow();
        // The shooting step ends after exactly 3 kills.
        Assert.Equal(3, GameInfoController.instance.KilledEnemies);

        Ok("Skills");
        Ok("Skill");
        Assert.IsType<LogicBomb>(Player.ActiveSkill);
        for (int i = 0; i < 3; i++)
        {
            // A right-button press uses the skill. After three uses spaced 2.5 s apart, energy is
            // 1.
            Input.SetMouseButton(1, true);
            Host.Frame();
            Input.SetMouseButton(1, false);
            Run(2.5f);
        }
        Assert.Equal(1f, Player.EnergyNow);

        Ok("Skill");
        Ok("Weapon Upgrade Item");
        FightUntilWindow();
        Assert.Equal(2, Player.Weapon.UpgradeLevel);
        // The upgrade step raises the weapon to level 2 and brings total kills to at least 6.
        Assert.True(GameInfoController.instance.KilledEnemies >= 6);

        Ok("Skill");
        Assert.True(SavedDataController.instance.SettingsSavedData.TutorialDone);
        // The last window saves TutorialDone at once. The scene is still Tutorial 0.9 s later and
        // becomes MainMenu within the next 0.5 s, which then shows the Gear window.
        Run(0.9f);
        Assert.Equal("Tutorial", Host.activeScene);
        Host.Run(0.5f, () => Host.activeScene == "MainMenu");
        Assert.Equal("MainMenu", Host.activeScene);
        GameObject.Find("BetaCenter").SetActive(false);
        Run(0.1f);
        Assert.Equal("Canvas/InfoModalWindow/Title: Gear", Text("Canvas/InfoModalWindow/Title"));
        Assert.Empty(Host.errors);

        Restart("Copyright");
        Assert.True(SavedDataController.instance.SettingsSavedData.TutorialDone);
    }

    [Fact]
    public void TheAndroidTutorialsFirstStepsRaiseNothing()
    {
        Load("Copyright");
        Host.Frame();
        Host.platform = RuntimePlatform.Android;
        // as in a fresh start; the first frame holds a physics step
        AndroidInputController.touchI = null;
        Load("Tutorial");
        Run(0.5f);
        Assert.IsType<AndroidInputController>(InputController.getInstance());
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void EscapeOrTheButtonPausesContinueResumesAndRestartReloadsTheTutorial()
    {
        Load("Tutorial");
        Run(1f);
        Press(KeyCode.Escape);
        // Escape sets timeScale to 0. The first window then stays closed through a whole second of
        // frames and opens only after Continue restores timeScale to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Canvas/PauseUI/Title: Pause", Text("Canvas/PauseUI/Title"));
        Run(1f);
        Assert.False(Window.activeSelf);
        ScriptRunner.Click("continueGame");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Text("Canvas/PauseUI/Title"));
        Run(0.5f);
        Assert.True(Window.activeSelf);

        ScriptRunner.Click("okButtonPressed");
        ScriptRunner.Click("pauseGame");
        Assert.Equal(GameStateController.GameState.GamePaused, GameStateController.instance.CurrentGameState);
        TutorialController first = GameObject.Find("Tutorial").GetComponent<TutorialController>();
        // Restart asks for confirmation. The old TutorialController still exists 0.9 s after yes
        // and is destroyed by 1.1 s. The reloaded tutorial runs at full speed, has TutorialDone
        // unset, and opens its first window again.
        ScriptRunner.Click("restartTutorialButton");
        Assert.Equal("Canvas/ModalWindow/Title: Restart", Text("Canvas/ModalWindow/Title"));
        ScriptRunner.Click("yesButtonPressed");
        Run(0.9f);
        Assert.True(first != null);
        Run(0.2f);
        Assert.True(first == null);
        Assert.Equal("Tutorial", Host.activeScene);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(SavedDataController.instance.SettingsSavedData.TutorialDone);
        Host.Run(2f, () => Window.activeSelf);
        Assert.Equal("Canvas/InfoModalWindow/Title: Tutorial", Text("Canvas/InfoModalWindow/Title"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ExitFromThePauseMenuOverAStepWindowSavesTheTutorialDoneAndLoadsTheMainMenu()
    {
        Load("Tutorial");
        Host.Run(10f, () => Window.activeSelf);
        Press(KeyCode.Escape);
        ScriptRunner.Click("mainMenu");
        Assert.Equal("Canvas/ModalWindow/Title: Exit", Text("Canvas/ModalWindow/Title"));
        // Declining the exit saves nothing, while accepting it saves TutorialDone at once.
        ScriptRunner.Click("noButtonPressed");
        Assert.False(SavedDataController.instance.SettingsSavedData.TutorialDone);

        ScriptRunner.Click("mainMenu");
        ScriptRunner.Click("yesButtonPressed");
        Assert.True(SavedDataController.instance.SettingsSavedData.TutorialDone);
        Image fade = GameObject.Find("Canvas").transform.FindChild("PauseUI").FindChild("BlackBG").GetComponent<Image>();
        Run(0.5f);
        // Halfway through the fade its alpha lies between 0.3 and 0.7. MainMenu is loaded by 1.1
        // s, with timeScale back at 1.
        Assert.InRange(fade.color.a, 0.3f, 0.7f);
        Run(0.6f);
        Assert.Equal("MainMenu", Host.activeScene);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Host.errors);

        Restart("Copyright");
        Assert.True(SavedDataController.instance.SettingsSavedData.TutorialDone);
    }
}
