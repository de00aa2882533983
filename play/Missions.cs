// The missions: the AchievementCenter object with one mission a child (the same object in each
// scene where progress is counted), the missions list with its row prefab, the new-missions badge
// and the free-chips button.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The AchievementCenter object: one Achievement a child, in list order, with its
    /// per-level names, descriptions, objectives and rewards; a mission not always unlocked carries
    /// its condition on the same child.</summary>
    static GameObject MissionCenter()
    {
        GameObject center = Build.Object("AchievementCenter");
        center.Add<AchievementCenterController>();
        PlayGameAchievement games = Mission<PlayGameAchievement>(center, "PlayGames", true, new[] { 1, 5, 15 }, new[] { 100, 250, 500 }, new[] { 0, 1, 2 },
            new[] { "Rookie", "Regular", "Addict" },
            new[] { "Play a game of over 20 seconds", "Play 5 games of over 20 seconds", "Play 15 games of over 20 seconds" });
        KillEnemyAchievement trackers = Mission<KillEnemyAchievement>(center, "killThreatTrackers", false, new[] { 10, 50, 200 }, new[] { 100, 300, 600 }, new[] { 0, 0, 1 },
            new[] { "Tracker Hunter", "Tracker Slayer", "Tracker Nightmare" },
            new[] { "Destroy 10 Threat Trackers", "Destroy 50 Threat Trackers", "Destroy 200 Threat Trackers" });
        trackers.type = Spawner.SpawnerType.EnemyThreatTracker;
        trackers.gameObject.Add<AchievementConditionDiscoverEnemy>(c => c.enemyType = Spawner.SpawnerType.EnemyThreatTracker);
        Mission<ReachLevelAchievement>(center, "reachLevel", true, new[] { 5, 10, 20 }, new[] { 150, 300, 600 }, new[] { 0, 1, 1 },
            new[] { "Intruder", "Infiltrator", "Deep Access" },
            new[] { "Reach level 5", "Reach level 10", "Reach level 20" });
        BuyGearAchievement weapons = Mission<BuyGearAchievement>(center, "buyWeapons", true, new[] { 2, 4 }, new[] { 200, 400 }, new[] { 0, 1 },
            new[] { "Armed", "Arsenal" },
            new[] { "Own 2 weapons", "Own 4 weapons" });
        weapons.type = BuyGearAchievement.BuyGearType.Weapon;
        KillEnemyAchievement boss = Mission<KillEnemyAchievement>(center, "killCubeBoss", false, new[] { 1 }, new[] { 500 }, new[] { 2 },
            new[] { "Cube Breaker" },
            new[] { "Destroy the Cube boss" });
        boss.type = Spawner.SpawnerType.BossCube;
        boss.gameObject.Add<AchievementConditionDiscoverEnemy>(c => c.enemyType = Spawner.SpawnerType.BossCube);
        Mission<EndGameAchievement>(center, "finishGames", false, new[] { 1, 3 }, new[] { 1000, 2000 }, new[] { 3, 5 },
            new[] { "System Down", "Total Control" },
            new[] { "Finish the game", "Finish the game 3 times" })
            .gameObject.Add<AchievementConditionAchievementComplete>(c => { c.achievementToComplete = games; c.levelToComplete = 0; });
        UpgradeGearAchievement upgrade = Mission<UpgradeGearAchievement>(center, "upgradeWeapons", false, new[] { 1, 2 }, new[] { 300, 600 }, new[] { 1, 2 },
            new[] { "Tuned", "Overtuned" },
            new[] { "Upgrade a weapon to level 3", "Upgrade 2 weapons to level 3" });
        upgrade.type = UpgradeGearAchievement.BuyGearType.Weapon;
        upgrade.levelToReach = 3;
        upgrade.gameObject.Add<AchievementConditionAchievementComplete>(c => { c.achievementToComplete = weapons; c.levelToComplete = 0; });
        return center;
    }

    static T Mission<T>(GameObject center, string id, bool alwaysUnlocked, int[] objectives, int[] bits, int[] chips, string[] names, string[] descriptions) where T : Achievement
    {
        return Build.Object(id, center.transform).Add<T>(a =>
        {
            a.id = id; a.alwaysUnlocked = alwaysUnlocked; a.levelObjectives = objectives;
            a.bitRewardPerLevel = bits; a.chipRewardPerLevel = chips; a.nameAchievement = names; a.description = descriptions;
        });
    }

    /// <summary>The pop-up bar of a scene's canvas, where missions, videos and boosts post.</summary>
    static void PopUpBar(Transform canvas)
    {
        GameObject popUp = Build.UI("PopUpNotification", canvas);
        Placeholders.Sounds(popUp, "notificationPopUp");
        Image frame = Build.Image("Frame", popUp.transform);
        popUp.Add<PopUpNotificationController>(p => { p.notificationTransform = frame.rectTransform; p.notificationText = Build.Text("Text", frame.transform); });
    }

    /// <summary>The missions section's list, the star on the main menu's missions button and the
    /// free-chips button on the main menu.</summary>
    static void MissionsMenu(MainMenuController menu, Transform section)
    {
        MissionsList(section);
        Transform button = menu.buttonsAnimator.transform.FindChild("setAchievementsMenu");
        button.gameObject.Add<AchievementsButtonController>(b => b.newAchievementsPending = Build.Image("NewMissions", button));

        GameObject chips = Build.UI("showChipAdReward", menu.transform);
        chips.Add<Button>();
        chips.Add<Animator>();
        Build.Text("Time", chips.transform);
        Build.Image("Chip", chips.transform);
        chips.Add<ChipRewardTimeCounter>();
    }

    /// <summary>A missions list: rows of the row prefab under its content, stacked downward (the
    /// heights are negative).</summary>
    static AchievementsListUI MissionsList(Transform parent)
    {
        GameObject list = Build.UI("MissionsList", parent);
        RectTransform content = Build.UI("Content", list.transform).GetComponent<RectTransform>();
        return list.Add<AchievementsListUI>(l =>
        {
            l.achievementGameObject = Host.Prefab("MissionRow", MissionRow);
            l.contentTransform = content;
            l.closedElementHeight = -60f; l.openedElementHeight = -150f; l.spaceBetweenElements = 5f;
        });
    }

    /// <summary>A row: the frame (pressed to expand), name, description, icon, rewards, the new
    /// star, the progress bar and the collect button.</summary>
    static GameObject MissionRow()
    {
        GameObject row = Build.UI("MissionRow");
        row.Add<Animator>();
        Placeholders.Sounds(row, "buttonClick", "achievementComplete");
        AchievementUI ui = row.Add<AchievementUI>();
        Button frame = Build.Button(row.transform, ui, "framePressed");
        frame.gameObject.Add<Image>();
        ui.frameRectTransform = frame.GetComponent<RectTransform>();
        ui.achievementNameText = Build.Text("Name", row.transform);
        ui.achievementDescriptionText = Build.Text("Description", row.transform);
        ui.icon = Build.Image("Icon", row.transform);
        ui.bitIcon = Build.Image("BitIcon", row.transform);
        ui.achievementBitRewardText = Build.Text("BitReward", row.transform);
        ui.chipIcon = Build.Image("ChipIcon", row.transform);
        ui.achievementChipRewardText = Build.Text("ChipReward", row.transform);
        ui.newAchievementIcon = Build.Image("NewIcon", row.transform);
        GameObject bar = Build.UI("ProgressBar", row.transform);
        ui.progressBar = bar.Add<ProgressBar>(p => { p.progressText = Build.Text("Progress", bar.transform); p.maskTransform = Build.UI("Mask", bar.transform).GetComponent<RectTransform>(); });
        ui.getPaidButton = Build.Button(row.transform, ui, "getPaidButtonPressed");
        ui.getPaidButton.gameObject.SetActive(false);
        return row;
    }
}
