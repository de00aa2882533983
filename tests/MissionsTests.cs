/*
 * Checks the missions list and the progress that feeds it: rows shown and expanded, rewards
 * collected, the new-missions badge, the chip video reward and missions advanced by real runs.
 * Rows are found among live objects by their AchievementUI and pressed by invoking a named
 * button's onClick. They are read back through printed texts under Row and through saved data. The
 * run tests chain Play, Leave and BackInMenu to move between the menu and GameScene, and
 * TrackersKilled reads this run's kills from the achievement center.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

public class MissionsTests : PlayTest
{
    /// <summary>
    /// Every row is a clone with the same name, so a text under this prefix isn't tied to one row.
    /// </summary>
    const string Row = "Canvas/Missions/MissionsList/Content/MissionRow(Clone)/";

    /// <summary>The rows on screen, in list order.</summary>
    static AchievementUI[] Rows()
    {
        return Host.Live().Select(go => go.GetComponent<AchievementUI>()).Where(ui => ui != null && ui.gameObject.activeInHierarchy).ToArray();
    }

    /// <summary>
    /// Single throws unless exactly one visible row has that id.
    /// </summary>
    static AchievementUI Mission(string id) { return Rows().Single(ui => ui.Achievement.id == id); }

    /// <summary>A player's click on a row's active button (every row has one of each).</summary>
    static void Press(AchievementUI row, string button)
    {
        // Invokes the listeners directly, without pointer events; Single fails unless the row has
        // exactly one button of that name.
        row.GetComponentsInChildren<Button>().Single(b => b.name == button).onClick.Invoke();
    }

    /// <summary>
    /// The local y gives the row's place in the list; rows below move when one expands or leaves.
    /// </summary>
    static float Y(AchievementUI row) { return row.transform.localPosition.y; }

    /// <summary>Play pressed in the menu; the equipped weapon's path is set as the gear item in
    /// the menu sets it.</summary>
    static void Play()
    {
        ScriptRunner.Click("StartGame");
        // Waits up to 5 s for the scene to switch.
        Host.Run(5f, () => Host.activeScene == "GameScene");
    }

    /// <summary>Escape, then a pause-menu button and yes.</summary>
    static void Leave(string button)
    {
        // Escape is pressed for one frame and released the next, so the pause menu opens once
        // before its buttons are clicked.
        Input.SetKey(KeyCode.Escape, true);
        Host.Frame();
        Input.SetKey(KeyCode.Escape, false);
        Host.Frame();
        ScriptRunner.Click(button);
        ScriptRunner.Click("yesButtonPressed");
    }

    /// <summary>Runs until MainMenu is built, and stops there behind the expiry check.</summary>
    static void BackInMenu()
    {
        // The check hides BetaCenter as soon as it exists and ends the wait on that frame, up to 3
        // s.
        Host.Run(3f, () => { GameObject beta = GameObject.Find("BetaCenter"); if (beta != null) beta.SetActive(false); return beta != null; });
    }

    /// <summary>The Threat Trackers killed in this run.</summary>
    static int TrackersKilled()
    {
        int kills;
        // With no tracker killed the key is missing, and TryGetValue leaves kills at 0.
        AchievementCenterController.instance.EnemiesKilledThisGame.TryGetValue(Spawner.SpawnerType.EnemyThreatTracker, out kills);
        return kills;
    }

    [Fact]
    public void TheListShowsTheMissionsInProgressAndARowExpandsAndClosesMovingTheRowsBelow()
    {
        Menu();
        Run(0.5f);
        // A fresh save lists three missions in progress, the first at Rookie with progress 1/2 and
        // no chip reward.
        Assert.Equal(new[] { "PlayGames", "reachLevel", "buyWeapons" }, Rows().Select(ui => ui.Achievement.id));
        Assert.True(Shows(Row + "Name: Rookie"));
        Assert.True(Shows(Row + "Description: Play a game of over 20 seconds"));
        Assert.True(Shows(Row + "BitReward: 100"));
        Assert.True(Shows(Row + "ProgressBar/Progress: 1/2"));
        Assert.DoesNotContain(ScreenPrinter.Texts(), line => line.Contains("ChipReward"));
        AchievementUI first = Mission("PlayGames"), second = Mission("reachLevel");
        // The second row sits at -70 until the first expands.
        Assert.Equal(-70f, Y(second));

        Press(first, "framePressed");
        // A second press during the expand adds no trigger; 0.3 s later the row below is at -160,
        // and another press closes it back to -70.
        Press(first, "framePressed");
        Assert.Equal(new[] { "expand" }, first.GetComponent<Animator>().triggers);
        Run(0.3f);
        Assert.Equal(-160f, Y(second), 3);
        Press(first, "framePressed");
        Run(0.3f);
        Assert.Equal("close", first.GetComponent<Animator>().triggers.Last());
        Assert.Equal(-70f, Y(second), 3);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ACollectPaysTheLevelsRewardsMovesOnAndTheLastLevelLeavesTheListAllSaved()
    {
        SavedDataController saved = Menu();
        // Fifteen games finish all three levels of the games mission, so Rookie is announced at
        // once.
        saved.AchievementsSavedData.GamesPlayed = 15;
        Run(0.5f);
        Assert.True(Shows("Canvas/PopUpNotification/Frame/Text: Mission \"Rookie\" completed!"));
        AchievementUI games = Mission("PlayGames"), next = Mission("reachLevel");
        Press(games, "framePressed");
        Run(0.3f);
        // Each collect pays the current level and moves on: the first pays 100 bits and no chips,
        // shows Regular with a chip reward of 1, and adds finishGames to the list's end.
        Press(games, "getPaidButtonPressed");
        Assert.Equal((100, 0), (saved.ScoreSavedData.Money, saved.ScoreSavedData.Chips));
        Assert.True(Shows(Row + "Name: Regular"));
        Assert.True(Shows(Row + "ChipReward: 1"));
        Assert.Equal("finishGames", Rows().Last().Achievement.id);
        Press(games, "getPaidButtonPressed");
        Assert.True(Shows(Row + "Name: Addict"));
        Press(games, "getPaidButtonPressed");
        // After the third collect the totals are 850 bits and 3 chips, so Regular and Addict paid
        // 750 and 3 between them; the row leaves and the next slides up to -5.
        Assert.Equal((850, 3), (saved.ScoreSavedData.Money, saved.ScoreSavedData.Chips));
        Assert.False(games.gameObject.activeSelf);
        Run(0.3f);
        Assert.Equal(-5f, Y(next), 3);
        Assert.True(Shows("Canvas/Money/Bits: 850"));
        Assert.True(Shows("Canvas/Money/Chips: 3"));
        // Each collected level sends one missionCompleted event.
        Assert.Equal(3, Analytics.events.Count(e => e == "missionCompleted"));

        // Rebuilding the menu from saved data shows the finished mission gone and the money kept.
        saved = Menu();
        Run(0.5f);
        Assert.Equal(new[] { "reachLevel", "buyWeapons", "finishGames" }, Rows().Select(ui => ui.Achievement.id));
        Assert.Equal(850, saved.ScoreSavedData.Money);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void WithNoMissionOpenOrCompletedTheListLoadsEmptyAndTheBadgeStaysOff()
    {
        // All five missions saved as Finished, before the first frame runs, leave nothing to show.
        Menu().AchievementsSavedData.Achievements = new[] { "PlayGames", "reachLevel", "buyWeapons", "finishGames", "upgradeWeapons" }
            .Select(id => new AchievementSavedData(id, Achievement.AchievementState.Finished, 0, 0, false)).ToList();
        Run(0.5f);
        Assert.Empty(Rows());
        Assert.False(GameObject.Find("setAchievementsMenu").transform.FindChild("NewMissions").gameObject.activeSelf);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheBadgeShowsWhileAMissionIsNewAndAgainForANewlyUnlockedOne()
    {
        Menu();
        Run(0.5f);
        GameObject star = GameObject.Find("setAchievementsMenu").transform.FindChild("NewMissions").gameObject;
        Assert.True(star.activeSelf);
        AchievementUI[] rows = Rows();
        // Opening every row but the first keeps the badge on; it goes off only when the last
        // unseen row is opened.
        foreach (AchievementUI row in rows.Skip(1)) Press(row, "framePressed");
        Assert.True(star.activeSelf);
        Press(rows[0], "framePressed");
        Assert.False(star.activeSelf);

        // One game completes Rookie without lighting the badge; collecting it unlocks new
        // missions, which lights the badge and brings a pop-up within 4.5 s.
        Menu().AchievementsSavedData.GamesPlayed = 1;
        Run(0.5f);
        star = GameObject.Find("setAchievementsMenu").transform.FindChild("NewMissions").gameObject;
        Assert.False(star.activeSelf);
        Press(Mission("PlayGames"), "getPaidButtonPressed");
        Assert.True(star.activeSelf);
        Run(4.5f);
        Assert.True(Shows("Canvas/PopUpNotification/Frame/Text: New missions unlocked!"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ABoughtWeaponCompletesTheBuyMissionWhoseCollectUnlocksTheUpgradeMission()
    {
        SavedDataController saved = Menu();
        Run(0.5f);
        // Unlocking a weapon completes Armed; its collect moves to a level at 0/1.
        saved.UnlockedItemsSavedData.addUnlockedWeapon("weapon_LaserCannon");
        Run(0.5f);
        Assert.True(Shows("Canvas/PopUpNotification/Frame/Text: Mission \"Armed\" completed!"));
        Press(Mission("buyWeapons"), "getPaidButtonPressed");
        Assert.True(Shows(Row + "ProgressBar/Progress: 0/1"));

        // Raising the weapon to level 3 completes the upgrade mission immediately, with no frame
        // run.
        saved.UnlockedItemsSavedData.updateUnlockedWeapon("weapon_LaserCannon", 3);
        Assert.Equal(Achievement.AchievementState.Completed, Mission("upgradeWeapons").Achievement.State);
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void TheChipButtonRefusesWithNoVideoPaysForAFinishedOneThenRefusesUntilItsCooldownEnds()
    {
        SavedDataController saved = Menu();
        Run(0.5f);
        ScriptRunner.Click("okButtonPressed");
        Animator chipButton = GameObject.Find("showChipAdReward").GetComponent<Animator>();
        Assert.True(Shows("Canvas/Main/showChipAdReward/Time: Free Chips!"));
        Assert.True(chipButton.GetBool("available"));
        // With no ad ready the button shows the limit message and sends no analytics.
        ScriptRunner.Click("showChipAdReward");
        Assert.True(Shows("Canvas/InfoModalWindow/Description: You've reached the advertisement limit. Try again later."));
        ScriptRunner.Click("okButtonPressed");
        Assert.Empty(Analytics.events);

        // A finished video pays 1 chip at once, sends chipAdVideoSeen and starts a countdown shown
        // as 01:59:59.
        Advertisement.MakeReadyForTest(ShowResult.Finished);
        ScriptRunner.Click("showChipAdReward");
        Assert.Equal(1, saved.ScoreSavedData.Chips);
        Assert.Contains("chipAdVideoSeen", Analytics.events);
        Run(0.5f);
        Assert.True(Shows("Canvas/PopUpNotification/Frame/Text: You have earned 1 Chips!"));
        Assert.True(Shows("Canvas/Main/showChipAdReward/Time: 01:59:59"));
        Assert.False(chipButton.GetBool("available"));

        saved = Menu();
        Run(0.5f);
        Assert.Equal(1, saved.ScoreSavedData.Chips);
        Advertisement.MakeReadyForTest(ShowResult.Finished);
        ScriptRunner.Click("showChipAdReward");
        Assert.True(Shows("Canvas/InfoModalWindow/Description: Chip reward is not available yet!"));
        ScriptRunner.Click("okButtonPressed");
        // Moving the last-seen time back 7200 s ends the cooldown; a skipped video then pays
        // nothing and sends no event, yet the countdown restarts.
        saved.AdSavedData.LastTimeChipRewardVideoSeen = DateTime.UtcNow.AddSeconds(-7200);
        Advertisement.MakeReadyForTest(ShowResult.Skipped);
        ScriptRunner.Click("showChipAdReward");
        Assert.Equal(1, saved.ScoreSavedData.Chips);
        Assert.Equal(new[] { "chipAdVideoSeen" }, Analytics.events);
        Run(0.1f);
        Assert.True(Shows("Canvas/Main/showChipAdReward/Time: 01:59:59"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void MetTrackersUnlockTheirKillMissionInARunUnder20SecondsThatIsNoGameAndTheNextRunsKillsCompleteItForTheCollect()
    {
        SavedDataController saved = Menu();
        Run(0.5f);
        ScriptRunner.Click("okButtonPressed");
        Assert.DoesNotContain("killThreatTrackers", Rows().Select(ui => ui.Achievement.id));
        // A 5 s run ended by restart meets a tracker, which unlocks its kill mission, but isn't
        // counted as a game.
        Play();
        Run(5f);
        Leave("restartGameButton");
        Run(0.3f);
        Assert.True(Shows("Canvas/PopUpNotification/Frame/Text: New missions unlocked!"));
        Assert.Equal(0, saved.AchievementsSavedData.GamesPlayed);
        Assert.Contains(Spawner.SpawnerType.EnemyThreatTracker, saved.AchievementsSavedData.EnemiesDiscovered);
        // Kills carried from the first run count toward the 10 needed.
        int before = AchievementCenterController.instance.getAchievement("killThreatTrackers").CurrentProgress;
        Assert.True(before < 10);

        Run(1f);
        Input.SetKey(KeyCode.K, true);
        // K is held until saved progress plus this run's tracker kills reach 10, within 30 s.
        Host.Run(30f, () => before + TrackersKilled() >= 10);
        Input.SetKey(KeyCode.K, false);
        Leave("mainMenuButton");
        Run(0.3f);
        Assert.True(Shows("Canvas/PopUpNotification/Frame/Text: Mission \"Tracker Hunter\" completed!"));

        BackInMenu();
        Run(0.5f);
        AchievementUI trackers = Mission("killThreatTrackers");
        Assert.Equal(Achievement.AchievementState.Completed, trackers.Achievement.State);
        Press(trackers, "framePressed");
        Run(0.3f);
        // Collecting pays 100 bits and moves to Tracker Slayer at 0/50.
        Press(trackers, "getPaidButtonPressed");
        Assert.Equal(100, saved.ScoreSavedData.Money);
        Assert.True(Shows(Row + "Name: Tracker Slayer"));
        Assert.True(Shows(Row + "ProgressBar/Progress: 0/50"));
        Assert.Empty(Host.errors);
    }

    [Fact]
    public void ARunOver20SecondsIsAGameAtGameOverAndItsHighestLevelCompletesTheLevelMission()
    {
        SavedDataController saved = Menu();
        Run(0.5f);
        ScriptRunner.Click("okButtonPressed");
        Play();
        Input.SetKey(KeyCode.K, true);
        // K is held until level 5, then the run goes on until game over.
        Host.Run(60f, () => GameInfoController.instance.Level == 5);
        Input.SetKey(KeyCode.K, false);
        Host.Run(60f, () => GameStateController.instance.CurrentGameState == GameStateController.GameState.GameOver);
        // Only a run over 20 s counts as a game, giving GamesPlayed 1 and MaxLevelReached 5.
        Assert.True(GameInfoController.instance.TimePlayed > 20f);
        Run(2f);
        Assert.Equal(1, saved.AchievementsSavedData.GamesPlayed);
        Assert.Equal(5, saved.AchievementsSavedData.MaxLevelReached);
        Assert.True(Shows("Canvas/PopUpNotification/Frame/Text: Mission \"Rookie\" completed!"));
        Assert.Equal(Achievement.AchievementState.Completed, AchievementCenterController.instance.getAchievement("reachLevel").State);
        Assert.Empty(Host.errors);

        // Restarting reloads from saved data, showing the game count, max level and completed
        // level mission were kept.
        Restart("Copyright");
        AchievementCenterSavedData kept = SavedDataController.instance.AchievementsSavedData;
        Assert.Equal((1, 5), (kept.GamesPlayed, kept.MaxLevelReached));
        Assert.Equal(Achievement.AchievementState.Completed, kept.Achievements.Single(a => a.AchievementID == "reachLevel").State);
    }
}
